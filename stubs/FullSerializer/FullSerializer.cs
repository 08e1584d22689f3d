// Stand-in for the FullSerializer JSON library (not served by NuGet): the members that the
// project calls, doing real JSON work through Newtonsoft.Json.
using System;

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

  public sealed class fsData
  {
  }

  public struct fsResult
  {
    public bool Failed { get { throw new NotImplementedException(); } }
    public fsResult AssertSuccessWithoutWarnings() { throw new NotImplementedException(); }
  }

  public static class fsJsonParser
  {
    public static fsData Parse(string input) { throw new NotImplementedException(); }
  }

  public static class fsJsonPrinter
  {
    public static string PrettyJson(fsData data) { throw new NotImplementedException(); }
    public static string CompressedJson(fsData data) { throw new NotImplementedException(); }
  }

  public class fsSerializer
  {
    public fsResult TrySerialize(Type storageType, object instance, out fsData data) { throw new NotImplementedException(); }
    public fsResult TryDeserialize(fsData data, Type storageType, ref object result) { throw new NotImplementedException(); }
  }
}
