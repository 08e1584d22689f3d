/*
 * Runs an action on each grid value, in the order Indices yields them.
 */
using System;
using Core.Collections;

namespace Core.Utility
{
  public static class GridUtility
  {
    public static void ForEach<T>(Grid<T> grid, Action<T> action)
    {
      foreach (Index2D index in grid.Indices())
      {
        action(grid[index]);
      }
    }
  }
}
