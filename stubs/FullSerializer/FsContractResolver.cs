// Stand-in for the FullSerializer JSON library: its choice of members, its naming and its way of
// building objects, as Newtonsoft.Json contracts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace FullSerializer
{
  internal sealed class FsContractResolver : DefaultContractResolver
  {
    /// <summary>
    /// The type first, then each base type; on a name clash the first (most derived) member
    /// stays. The key is the member name as written.
    /// </summary>
    protected override List<MemberInfo> GetSerializableMembers(Type objectType)
    {
      var members = new List<MemberInfo>();
      var names = new HashSet<string>();
      for (Type type = objectType; type != null; type = type.BaseType)
      {
        foreach (MemberInfo member in type.GetMembers(BindingFlags.DeclaredOnly | BindingFlags.Instance |
          BindingFlags.Public | BindingFlags.NonPublic))
        {
          if (IsSerialized(member) && names.Add(member.Name))
            members.Add(member);
        }
      }
      return members;
    }

    /// <summary>
    /// Members are read and written by reflection, private ones and readonly fields included.
    /// Lists and arrays are replaced by the JSON ones (not merged into the constructor's items);
    /// objects and dictionaries are filled in place.
    /// </summary>
    protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
    {
      JsonProperty property = base.CreateProperty(member, memberSerialization);
      var propertyInfo = member as PropertyInfo;
      property.ValueProvider = new ReflectionValueProvider(member);
      property.Readable = true;
      property.Writable = propertyInfo == null || propertyInfo.GetSetMethod(true) != null;
      if (property.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(property.PropertyType) &&
        !typeof(IDictionary).IsAssignableFrom(property.PropertyType))
        property.ObjectCreationHandling = ObjectCreationHandling.Replace;
      return property;
    }

    /// <summary>
    /// A class without a parameterless constructor (a private one counts) is made without
    /// running any constructor.
    /// </summary>
    protected override JsonObjectContract CreateObjectContract(Type objectType)
    {
      JsonObjectContract contract = base.CreateObjectContract(objectType);
      if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
        contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
      return contract;
    }

    /// <summary>
    /// [fsProperty] members and public fields and auto-properties (any setter); never [fsIgnore],
    /// [NonSerialized], compiler-made, delegate-typed, indexers, get-only or hand-written
    /// properties.
    /// </summary>
    private static bool IsSerialized(MemberInfo member)
    {
      var field = member as FieldInfo;
      var property = member as PropertyInfo;
      Type type = field != null ? field.FieldType : property != null ? property.PropertyType : null;
      if (type == null || typeof(Delegate).IsAssignableFrom(type) || member.IsDefined(typeof(fsIgnoreAttribute)) ||
        member.IsDefined(typeof(NonSerializedAttribute)) || member.IsDefined(typeof(CompilerGeneratedAttribute)) ||
        (property != null && property.GetIndexParameters().Length > 0))
        return false;
      if (member.IsDefined(typeof(fsPropertyAttribute)))
        return true;
      if (field != null)
        return field.IsPublic;
      MethodInfo getter = property.GetGetMethod();
      return getter != null && property.GetSetMethod(true) != null && getter.IsDefined(typeof(CompilerGeneratedAttribute));
    }
  }
}
