using Core;
using Core.Collections;
using Xunit;

namespace Tests.Core
{
  public class GridTests
  {
    [Fact]
    public void CopyFromAnotherSizeRebuildsIndices()
    {
      var source = new Grid<int>(3, 2);
      source[2, 1] = 7;
      var grid = new Grid<int>(2, 2);

      // Copying from a 3×2 grid resizes this one to it. That gives 3 × 2 = 6 indices, and 7 keeps
      // its index (2, 1).
      grid.CopyFrom(source);

      Assert.Equal(6, grid.Indices().Count);
      Assert.Equal(new Index2D(2, 1), grid.FindIndex(7));
    }
  }
}
