/*
 * Converts objects to and from JSON text with FullSerializer and can also write that text to files
 * or read it from files and streams. Serializing asserts success with no warnings. Deserializing
 * turns any parse error or conversion failure into null or default(T). Each call creates its own
 * fsSerializer, so calls share no serializer state.
 */
using System;
using System.IO;
using FullSerializer;

namespace Core.Serialization
{
  public static class Serializer
  {
    public static void SaveToFile<T>(string fileName, T serializableObject, 
      bool compressed = false)
    {
      // Clearing the read-only flag first lets StreamWriter overwrite a file that was marked
      // read-only.
      SetNormalAttributesForFile(fileName);

      using (var file = new StreamWriter(fileName))
      {
        file.Write(Serialize(serializableObject, compressed));
        file.Close();
      }
    }

    /// <summary>
    /// The out copy is always compact JSON; the file gets compact or pretty text depending on the
    /// flag.
    /// </summary>
    public static void SaveToFileAndGetCompressedCopy<T>(string fileName, 
      T serializableObject, out string compressedCopy,
      bool compressed = false)
    {
      SetNormalAttributesForFile(fileName);

      using (var file = new StreamWriter(fileName))
      {
        file.Write(SerializeAndGetCompressedCopy(serializableObject, 
          out compressedCopy, compressed));
        file.Close();
      }
    }

    public static T LoadFromFile<T>(string fileName)
    {
      var loadedData = File.ReadAllText(fileName);

      return Deserialize<T>(loadedData);
    }

    public static T LoadFromStream<T>(StreamReader stream)
    {
      var loadedData = stream.ReadToEnd();

      return Deserialize<T>(loadedData);
    }

    public static string Serialize<T>(T serializableObject, bool compressed = false)
    {
      var serializer = GetSerializer();

      fsData serializedData;
      // Serializes under the static type T rather than the object's runtime type.
      serializer.TrySerialize(typeof(T), serializableObject, out serializedData).AssertSuccessWithoutWarnings();
      
      return (compressed ? fsJsonPrinter.CompressedJson(serializedData) :
        fsJsonPrinter.PrettyJson(serializedData));
    }

    public static string SerializeAndGetCompressedCopy<T>(T serializableObject,
      out string compressedCopy, bool compressed = false)
    {
      var serializer = GetSerializer();

      fsData serializedData;
      serializer.TrySerialize(typeof(T), serializableObject, out serializedData).AssertSuccessWithoutWarnings();
      compressedCopy = fsJsonPrinter.CompressedJson(serializedData);
      return (compressed ? compressedCopy : fsJsonPrinter.PrettyJson(serializedData));
    }

    public static T Deserialize<T>(string json)
    {
      // A null from the untyped overload becomes default(T), so a value-type T yields, for
      // example, 0 instead of throwing.
      var obj = Deserialize(typeof(T), json);
      if (obj == null)
        return default(T);

      return (T)obj;
    }

    public static object Deserialize(Type objectType, string json)
    {
      var serializer = GetSerializer();

      fsData data = null;

      try
      {
        data = fsJsonParser.Parse(json);
      }
      catch (Exception)
      {
        return null;
      }      

      object deserialized = null;
      fsResult result = serializer.TryDeserialize(data, objectType,
        ref deserialized);

      // Only outright failure is checked here; warnings are accepted, unlike on serialize.
      if (result.Failed)
      {
        return null;
      }

      return deserialized;
    }

    private static void SetNormalAttributesForFile(string fileName)
    {
      if (File.Exists(fileName))
      {
        FileAttributes attr = File.GetAttributes(fileName);
        // Clears only the read-only bit and keeps every other attribute.
        attr &= ~FileAttributes.ReadOnly;
        File.SetAttributes(fileName, attr);
      }
    }

    private static fsSerializer GetSerializer()
    {
      var serializer = new fsSerializer();

      return serializer;
    }
  }
}
