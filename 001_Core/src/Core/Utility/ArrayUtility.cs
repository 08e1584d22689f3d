using System;
using System.Collections.Generic;

namespace Core.Utility
{
  public static class ArrayUtility
  {
    /// <summary>
    /// Fisher-Yates in place, driven only by random, so a seeded random repeats the order.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list, Random random)
    {
      for (int i = list.Count - 1; i > 0; i--)
      {
        int k = random.Next(i + 1);
        T value = list[k];
        list[k] = list[i];
        list[i] = value;
      }
    }

    public static void Shuffle<T>(this IList<T> list)
    {
      list.Shuffle(new Random());
    }

    public static void ForEach<T>(this T[] array, Action<T> action)
    {
      foreach (T item in array)
      {
        action(item);
      }
    }

    public static T Random<T>(this IList<T> list, Random random)
    {
      return list[random.Next(list.Count)];
    }

    /// <summary>
    /// Every subset of count items of list, taken from start on, in list order.
    /// </summary>
    public static IEnumerable<List<T>> Combinations<T>(List<T> list, int start, int count)
    {
      if (count == 0)
      {
        yield return new List<T>();
        yield break;
      }
      for (int i = start; i <= list.Count - count; i++)
      {
        foreach (List<T> rest in Combinations(list, i + 1, count - 1))
        {
          rest.Insert(0, list[i]);
          yield return rest;
        }
      }
    }

    public static bool HasIndex<T>(this T[][] array, int i, int j)
    {
      return i >= 0 && i < array.Length && j >= 0 && j < array[i].Length;
    }

    public static bool HasIndex<T>(this T[][] array, Index2D index)
    {
      return array.HasIndex(index.I, index.J);
    }
  }
}
