namespace Core
{
  public static class Side2DExtensions
  {
    public static Side2D Invert(this Side2D side)
    {
      switch (side)
      {
        case Side2D.Up: return Side2D.Bottom;
        case Side2D.Bottom: return Side2D.Up;
        case Side2D.Left: return Side2D.Right;
        default: return Side2D.Left;
      }
    }

    /// <summary>
    /// A sideways swap gives Y and an upward or downward one X, as MatchStep reads a move.
    /// </summary>
    public static Axis2D ToAxis2D(this Side2D side)
    {
      return side == Side2D.Left || side == Side2D.Right ? Axis2D.Y : Axis2D.X;
    }
  }
}
