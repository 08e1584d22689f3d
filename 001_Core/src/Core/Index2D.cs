/*
 * An integer cell coordinate used as a grid key. It gives the four orthogonal neighbours, a
 * neighbour by side, a Manhattan-distance adjacency test and component-wise addition. Its value
 * equality has a matching hash, so it works in dictionaries and sets.
 */
using System.Collections.Generic;

namespace Core
{
  /// <summary>
  /// A cell coordinate: column I and line J. J grows upward, so Up is J + 1.
  /// </summary>
  public struct Index2D
  {
    public int I { get; set; }
    public int J { get; set; }

    public static Index2D Zero
    {
      get { return new Index2D(0, 0); }
    }
    /// <summary>
    /// Stands for "no index"; no grid holds it.
    /// </summary>
    public static Index2D MinValue
    {
      get { return new Index2D(int.MinValue, int.MinValue); }
    }

    public Index2D Up
    {
      get { return new Index2D(I, J + 1); }
    }
    public Index2D Bottom
    {
      get { return new Index2D(I, J - 1); }
    }
    public Index2D Left
    {
      get { return new Index2D(I - 1, J); }
    }
    public Index2D Right
    {
      get { return new Index2D(I + 1, J); }
    }

    /// <summary>
    /// The four orthogonal neighbours, off the grid too.
    /// </summary>
    public IEnumerable<Index2D> Neighdors
    {
      get { return new[] { Up, Bottom, Left, Right }; }
    }

    public Index2D this[Side2D side]
    {
      get
      {
        switch (side)
        {
          case Side2D.Up: return Up;
          case Side2D.Bottom: return Bottom;
          case Side2D.Left: return Left;
          // Right and any other undefined side value both fall to Right.
          default: return Right;
        }
      }
    }

    public Index2D(int i, int j)
    {
      I = i;
      J = j;
    }

    public bool IsNeighbor(Index2D other)
    {
      // Adjacency means a Manhattan distance of exactly one: (2,3) and (2,4) are neighbours, (2,3)
      // and (3,4) are not, and an index is not its own neighbour.
      return System.Math.Abs(I - other.I) + System.Math.Abs(J - other.J) == 1;
    }

    public static bool operator ==(Index2D a, Index2D b)
    {
      return a.I == b.I && a.J == b.J;
    }

    public static bool operator !=(Index2D a, Index2D b)
    {
      return !(a == b);
    }

    public static Index2D operator +(Index2D a, Index2D b)
    {
      return new Index2D(a.I + b.I, a.J + b.J);
    }

    public override bool Equals(object obj)
    {
      return obj is Index2D && this == (Index2D)obj;
    }

    public override int GetHashCode()
    {
      return I * 397 ^ J;
    }

    public override string ToString()
    {
      return string.Format("({0}, {1})", I, J);
    }
  }
}
