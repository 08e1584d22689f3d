using Core.Utility;
using Xunit;

namespace Tests.Core
{
  public class ZipUtilityTests
  {
    [Fact]
    public void ZipRoundTripsAndRejectsOtherBytes()
    {
      // A non-ASCII character survives, so the text encoding round-trips.
      Assert.Equal("{\"a\":\"ü\"}", ZipUtility.Unzip(ZipUtility.Zip("{\"a\":\"ü\"}")));
      // Bytes that are not zipped data give null rather than throwing.
      Assert.Null(ZipUtility.Unzip(new byte[] { 1, 2, 3, 4 }));
    }
  }
}
