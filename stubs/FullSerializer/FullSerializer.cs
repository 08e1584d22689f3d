// Stand-in for the FullSerializer JSON library (not served by NuGet): the members that the
// project calls, doing real JSON work through Newtonsoft.Json.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public sealed class fsPropertyAttribute : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public sealed class fsIgnoreAttribute : Attribute
  {
  }

  /// <summary>
  /// A parsed JSON tree.
  /// </summary>
  public sealed class fsData
  {
    internal JToken Token { get; private set; }

    internal fsData(JToken token)
    {
      Token = token;
    }
  }

  /// <summary>
  /// Success, or a failure with its message. No warnings are ever produced.
  /// </summary>
  public struct fsResult
  {
    private string m_error;

    public bool Failed
    {
      get { return m_error != null; }
    }

    internal static fsResult Fail(string error)
    {
      return new fsResult { m_error = error };
    }

    public fsResult AssertSuccessWithoutWarnings()
    {
      if (Failed)
        throw new Exception(m_error);
      return this;
    }
  }

  public static class fsJsonParser
  {
    /// <summary>
    /// Throws on text that is not exactly one JSON value (empty text included). Strings stay
    /// strings: dates are parsed only when read into a DateTime member.
    /// </summary>
    public static fsData Parse(string input)
    {
      var reader = new JsonTextReader(new StringReader(input)) { DateParseHandling = DateParseHandling.None };
      JToken token = JToken.ReadFrom(reader);
      if (reader.Read())
        throw new JsonReaderException("Additional text after the JSON value.");
      return new fsData(token);
    }
  }

  public static class fsJsonPrinter
  {
    public static string PrettyJson(fsData data)
    {
      return data.Token.ToString(Formatting.Indented);
    }

    public static string CompressedJson(fsData data)
    {
      return data.Token.ToString(Formatting.None);
    }
  }

  /// <summary>
  /// One instance per call: object ids ($id/$ref) are kept within one TrySerialize or
  /// TryDeserialize call only. Enums are written as names; DateTime as ISO 8601 text read back
  /// with its kind (Newtonsoft's default RoundtripKind).
  /// </summary>
  public class fsSerializer
  {
    private static readonly FsContractResolver s_resolver = new FsContractResolver();

    public fsResult TrySerialize(Type storageType, object instance, out fsData data)
    {
      data = null;
      try
      {
        var writer = new JTokenWriter();
        // The storage type makes a "$type" at the root when the instance is of another type.
        CreateSerializer().Serialize(writer, instance, storageType);
        data = new fsData(writer.Token);
        return new fsResult();
      }
      catch (Exception e)
      {
        return fsResult.Fail(e.Message);
      }
    }

    /// <summary>
    /// A mapping failure (unknown or unfit "$type", JSON of the wrong kind, ...) gives a failed
    /// result, not an exception; result is then left as it was.
    /// </summary>
    public fsResult TryDeserialize(fsData data, Type storageType, ref object result)
    {
      try
      {
        result = CreateSerializer().Deserialize(new JTokenReader(data.Token), storageType);
        return new fsResult();
      }
      catch (Exception e)
      {
        return fsResult.Fail(e.Message);
      }
    }

    private static JsonSerializer CreateSerializer()
    {
      var serializer = new JsonSerializer
      {
        ContractResolver = s_resolver,
        SerializationBinder = new FsTypeBinder(),
        TypeNameHandling = TypeNameHandling.Auto,
        PreserveReferencesHandling = PreserveReferencesHandling.Objects,
        // "$type" and "$id" may come after the members (FullSerializer writes "$type" last).
        MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead,
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
      };
      serializer.Converters.Add(new StringEnumConverter());
      serializer.Converters.Add(new FsDictionaryConverter());
      return serializer;
    }
  }
}
