/*
 * Declares named get and set access to a value on an object.
 */
namespace Core.Serialization
{
  public interface IAccessor
  {
    object GetValue(object obj);
    void SetValue(object obj, object value);
    string Name { get; }
  }
}
