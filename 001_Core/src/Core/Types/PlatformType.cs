/*
 * Lists platform kinds, with Undefined as the zero default.
 */
namespace Core.Types
{
  public enum PlatformType
  {
    Undefined = 0,
    Facebook,
    Odnoklasniki,
    VKontakte
  }
}
