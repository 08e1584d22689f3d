using System.IO;
using System.IO.Compression;
using System.Text;

namespace Core.Utility
{
  /// <summary>
  /// UTF-8 text packed with GZip, and back. Both ends of the network use it.
  /// </summary>
  public static class ZipUtility
  {
    public static byte[] Zip(string text)
    {
      using (var output = new MemoryStream())
      {
        using (var zip = new GZipStream(output, CompressionMode.Compress))
        {
          byte[] bytes = Encoding.UTF8.GetBytes(text);
          zip.Write(bytes, 0, bytes.Length);
        }
        return output.ToArray();
      }
    }

    /// <summary>
    /// Data that is not GZip gives null.
    /// </summary>
    public static string Unzip(byte[] data)
    {
      try
      {
        using (var zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
        using (var reader = new StreamReader(zip, Encoding.UTF8))
        {
          return reader.ReadToEnd();
        }
      }
      catch (InvalidDataException)
      {
        return null;
      }
    }
  }
}
