/*
 * Stores a rectangular block of items in jagged arrays indexed by column, then line, next to a
 * precomputed list of every index in column-major order. Lookup, filtering, searching and
 * enumeration all walk that list, so they visit (0,0), (0,1), then (1,0) and so on. The
 * constructor and CopyFrom keep the list and the arrays the same size. Clear refills the cells
 * through the virtual GetDefaultValue, and ToString prints the highest line first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Utility;

namespace Core.Collections
{
  /// <summary>
  /// Rectangular grid addressed as [i, j], with column i in 0..Columns-1 and line j in 0..Lines-1.
  /// Enumerates its items in Indices() order.
  /// </summary>
  public class Grid<T> : IEnumerable<T>
  {
    public int Columns
    {
      get { return m_columns; }
    }
    public int Lines
    {
      get { return m_lines; }
    }

    public T this[int i, int j]
    {
      get { return m_grid[i][j]; }
      set { m_grid[i][j] = value; }
    }
    public T this[Index2D index]
    {
      get { return this[index.I, index.J]; }
      set { this[index.I, index.J] = value; }
    }
    /// <summary>
    /// Outer index is the column; each inner array holds Lines items.
    /// </summary>
    private T[][] m_grid = null;
    private int m_columns = 0;
    private int m_lines = 0;
    /// <summary>
    /// Column-major order: with 2 columns and 2 lines it holds (0,0), (0,1), (1,0), (1,1).
    /// </summary>
    private List<Index2D> m_indices = null;

    public Grid(int columns, int lines)
    {
      m_indices = new List<Index2D>(columns * lines);
      m_grid = new T[columns][];

      for (int i = 0; i < columns; i++)
      {
        m_grid[i] = new T[lines];
        for (int j = 0; j < lines; j++)
        {
          m_indices.Add(new Index2D(i, j));
        }
      }

      m_columns = columns;
      m_lines = lines;

      // Clear calls the virtual GetDefaultValue, so an override in a subclass runs before that
      // subclass's constructor body has run.
      Clear();
    }

    /// <summary>
    /// Hands out the live list rather than a copy, so changes to it alter the order and coverage of
    /// every method that walks the indices.
    /// </summary>
    public List<Index2D> Indices()
    {
      return m_indices;
    }

    public IEnumerable<Index2D> Where(Func<Index2D, bool> predicate)
    {
      foreach (Index2D index in m_indices)
      {
        if (predicate(index))
        {
          yield return index;
        }
      }

      yield break;
    }

    /// <summary>
    /// Compares cells with object.Equals and returns the first match in column-major order.
    /// </summary>
    public Index2D FindIndex(T item)
    {
      for (int i = 0; i < m_indices.Count; i++)
      {
        Index2D index = m_indices[i];
        if (object.Equals(this[index], item))
          return index;
      }
      throw new ArgumentException("Item '" + item + "' not fount in grid.");
    }

    public T First(Func<T, bool> func)
    {
      for (int i = 0; i < m_indices.Count; i++)
      {
        Index2D index = m_indices[i];
        if (func(this[index]))
          return this[index];
      }
      throw new ArgumentException("Item not fount in grid.");
    }

    /// <summary>
    /// Returns default(T) when nothing matches, so a default result can't be told apart from a
    /// matching cell that holds default(T).
    /// </summary>
    public T FirstOrDefault(Func<T, bool> func)
    {
      for (int i = 0; i < m_indices.Count; i++)
      {
        Index2D index = m_indices[i];
        if (func(this[index]))
          return this[index];
      }
      return default(T);
    }

    public void Clear()
    {
      for (int i = 0; i < m_columns; i++)
      {
        for (int j = 0; j < m_lines; j++)
        {
          m_grid[i][j] = GetDefaultValue();
        }
      }
    }

    public virtual void CopyFrom(Grid<T> source)
    {
      // Storage and the index list are rebuilt only when the sizes differ; otherwise the existing
      // arrays are overwritten in place.
      if (m_lines != source.Lines || m_columns != source.Columns)
      {
        m_columns = source.Columns;
        m_lines = source.Lines;
        m_grid = new T[m_columns][];
        m_indices = new List<Index2D>(m_columns * m_lines);
        for (int i = 0; i < m_columns; i++)
        {
          m_grid[i] = new T[m_lines];
          for (int j = 0; j < m_lines; j++)
          {
            m_indices.Add(new Index2D(i, j));
          }
        }
      }
      for (int i = 0; i < m_columns; i++)
      {
        for (int j = 0; j < m_lines; j++)
        {
          // Copies values as they are, so for reference types both grids end up sharing the same
          // item objects.
          m_grid[i][j] = source.m_grid[i][j];
        }
      }
    }

    public bool HasCell(int i, int j)
    {
      return m_grid.HasIndex(i, j);
    }
    public bool HasCell(Index2D index)
    {
      return m_grid.HasIndex(index);
    }

    public override string ToString()
    {
      string toShow = "";
      for (int j = m_lines - 1; j >= 0; j--)
      {
        for (int i = 0; i < m_columns; i++)
        {
          string text = this[i, j].ToString();
          while(text.Length < 3)
            text = "_" + text;
          toShow += "[" + text + "] ";
        }
        toShow += "\n";
      }
      return toShow;
    }

    public IEnumerator<T> GetEnumerator()
    {
      foreach (Index2D index in m_indices)
      {
        yield return this[index];
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Value that Clear puts into every cell.
    /// </summary>
    protected virtual T GetDefaultValue()
    {
      return default(T);
    }
    protected virtual bool IsItemsEquals(T item1, T item2)
    {
      return object.Equals(item1, item2);
    }
  }
}
