/*
 * Names the two planar axes, with O as the zero value.
 */
namespace Core
{
  public enum Axis2D
  {
    O=0,
    X=1,
    Y=2
  }
}
