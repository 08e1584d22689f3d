// Stand-in for the FullSerializer JSON library: its "$type" naming, the bare FullName of the type,
// found again by scanning the loaded assemblies.
using System;
using Newtonsoft.Json.Serialization;

namespace FullSerializer
{
  internal sealed class FsTypeBinder : ISerializationBinder
  {
    public void BindToName(Type serializedType, out string assemblyName, out string typeName)
    {
      assemblyName = null;
      typeName = serializedType.FullName;
    }

    /// <summary>
    /// Null for a name no loaded assembly holds; Newtonsoft then fails the read.
    /// </summary>
    public Type BindToType(string assemblyName, string typeName)
    {
      foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        Type type = assembly.GetType(typeName);
        if (type != null)
          return type;
      }
      return null;
    }
  }
}
