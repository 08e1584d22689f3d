/*
 * Base for steps that turn one cell grid into another. ApplyFor records the incoming grid and
 * builds a separate end grid from it with the CellGrid copy constructor. It then lets the subclass
 * rewrite that end grid in CalculateEndGrid, and finally runs the ApplyEndGrid hook. Subclasses
 * read StartGrid and EndGrid, so both must be set before CalculateEndGrid runs.
 */
using System.Collections.Generic;
using System.Linq;

using Core;
using Core.Collections;

namespace Puzzle.Steps
{
  /// <summary>
  /// Change grid step.
  /// </summary>
  public abstract class ChangeGridStep : Step
  {
    public CellGrid StartGrid { get { return m_startGrid; } }
    public CellGrid EndGrid { get { return m_endGrid; } }
    public List<Index2D> ShouldActivate { get { return m_shouldActivate; } }
    public bool ReachGoal { get; internal set; }
    public bool ProgressGoal { get; internal set; }

    List<Index2D> m_shouldActivate = null;
    CellGrid m_startGrid = null;
    CellGrid m_endGrid = null;

    protected ChangeGridStep(StepChain chain) : base(chain)
    {
      m_shouldActivate = new List<Index2D>();
    }

    /// <summary>
    /// Calculates the end grid.
    /// </summary>
    protected abstract void CalculateEndGrid();

    /// <summary>
    /// Applies the step with specify start grid.
    /// </summary>
    /// <param name="grid">Grid from previous step.</param>
    internal void ApplyFor(CellGrid grid)
    {
      m_startGrid = grid;
      m_endGrid = new CellGrid(grid);
      CalculateEndGrid();
      ApplyEndGrid();
    }

    protected static bool IsNearWinCondition(Index2D index, CellGrid grid, GameData data)
    {
      return data.Win.IsNearCondition(index, grid);
    }

    public override string ToString()
    {
      string start = m_startGrid.ToString();
      string end = m_endGrid.ToString();
      string result = GetType().Name;
      // Both grid texts are split into rows, with empty rows dropped, and row i of each is printed
      // side by side; for start row "ab" and end row "cd" the line is "ab     cd".
      string[] startR = start.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
      string[] endR = end.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i < startR.Length; ++i)
      {
        result += "\n" + startR[i] + "     " + endR[i];
      }

      return result;
    }

    protected virtual void ApplyEndGrid()
    {
    }
  }
}
