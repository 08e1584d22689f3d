using System;

namespace Core.Serialization
{
  /// <summary>
  /// Marks a member for the balance inspector. It does nothing at run time.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public class ShowInInspectorAttribute : Attribute
  {
    public ShowInInspectorAttribute()
    {
    }

    public ShowInInspectorAttribute(bool readOnly)
    {
    }

    public ShowInInspectorAttribute(string label)
    {
    }
  }
}
