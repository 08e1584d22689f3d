using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Core.Utility
{
  public static class TypeUtility
  {
    /// <summary>
    /// True when some base type of type is built from the open generic genericDefinition.
    /// </summary>
    public static bool IsSubclassOfGeneric(Type type, Type genericDefinition)
    {
      for (Type current = type.BaseType; current != null; current = current.BaseType)
      {
        if (current.IsGenericType && current.GetGenericTypeDefinition() == genericDefinition)
          return true;
      }
      return false;
    }

    public static bool IsThis(this Type type, Type other)
    {
      return other.IsAssignableFrom(type);
    }

    public static bool IsThis(this object obj, Type type)
    {
      return type.IsInstanceOfType(obj);
    }

    /// <summary>
    /// Every type of the loaded assemblies that derives from type, directly or not.
    /// </summary>
    public static IEnumerable<Type> GetChildTypes(this Type type)
    {
      return AppDomain.CurrentDomain.GetAssemblies()
        .SelectMany(GetLoadableTypes)
        .Where(t => t != type && type.IsAssignableFrom(t));
    }

    private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
    {
      try
      {
        return assembly.GetTypes();
      }
      catch (ReflectionTypeLoadException e)
      {
        return e.Types.Where(t => t != null);
      }
    }
  }
}
