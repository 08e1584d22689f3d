/*
 * Names the four sides of a 2D rectangle.
 */
namespace Core
{
  public enum Side2D
  {
    Up,
    Bottom,
    Left,
    Right,
  }
}
