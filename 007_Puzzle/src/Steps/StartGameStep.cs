/*
 * Builds the opening grid. Cells fixed by the level settings are placed first, then the remaining
 * positions are filled with random colours over and over. Fills are rejected if they have a
 * ready-made match or fewer than 3 moves, and the search ends when a fill has no move that makes a
 * match near a goal, or when a cap is reached. The fill with the fewest such goal-near moves is
 * kept, and boosters, ice, start boosters and an optional random box are then placed over it. Its
 * per-colour counts are added to Data.JewelsFall.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Core;
using Core.Collections;
using Core.Utility;

using Puzzle.Cells;
using Puzzle.Conditions;
using Puzzle.Helpers;

namespace Puzzle.Steps
{

  /// <summary>
  /// Start game step. Create random jewels
  /// </summary>
  public class StartGameStep : ChangeGridStep
  {
    /// <summary>
    /// Colour id to count for the fill in progress; FillRandom seeds it from m_startIds and
    /// GetNextId increases it.
    /// </summary>
    Dictionary<int, int> m_localIds = new Dictionary<int, int>();
    /// <summary>
    /// Colour id to count of jewels preset by JewelMap, filled by PreSetFromSettings.
    /// </summary>
    Dictionary<int, int> m_startIds = new Dictionary<int, int>();

    public StartGameStep(StepChain chain) : base(chain)
    {
    }

    protected override void CalculateEndGrid()
    {
      List<Index2D> free = PreSetFromSettings();

      bool keepSearching = true;
      int validFills = 0;
      CellGrid bestGrid = null;
      Dictionary<int, int> bestColourCounts = new Dictionary<int, int>();
      // Starts at int.MaxValue so the first valid fill is always stored, which keeps bestGrid
      // non-null before the copy below.
      int fewestGoalMoves = int.MaxValue;
      while (keepSearching)
      {
        keepSearching = false;
        FillRandom(free);
        // Fills with a match already on the board or fewer than 3 moves are rejected and do not
        // count toward the cap of valid fills.
        if (Matching.HasMatches(EndGrid) || (Matching.FindMoves(EndGrid).Count < 3))
        {
          keepSearching = true;
        }
        else
        {
          int moves = MovesNearGoals(EndGrid, m_chain.Data);
          if (moves < fewestGoalMoves)
          {
            bestGrid = new CellGrid(EndGrid);
            bestColourCounts = new Dictionary<int, int>(m_localIds);
            fewestGoalMoves = moves;
          }
          // keepSearching was reset to false at the top, so this continue ends the loop: after 41
          // counted valid fills, the next valid fill is the last one evaluated, giving at most 42.
          if (validFills > 40)
          {
            continue;
          }

          validFills++;
          // A fill with no goal-near moves ends the search; it has just been stored as best, since
          // 0 is below any earlier count.
          if (moves != 0)
          {
            keepSearching = true;
          }
        }
      }

      EndGrid.CopyFrom(bestGrid);
      // Later fills overwrote m_localIds, so the counts saved with the best grid are restored
      // before they are added to JewelsFall.
      m_localIds = bestColourCounts;

      PostSetFromSettings(free);
      foreach (KeyValuePair<int, int> b in m_localIds)
      {
        if (!m_chain.Data.JewelsFall.ContainsKey(b.Key))
        {
          m_chain.Data.JewelsFall[b.Key] = b.Value;
        }
        else
        {
          m_chain.Data.JewelsFall[b.Key] += b.Value;
        }
      }
    }

    /// <summary>
    /// Presets from settings.
    /// </summary>
    /// <returns>Free empty cells.</returns>
    List<Index2D> PreSetFromSettings()
    {
      foreach (Index2D i in GameBridge.JewelsSettings.JellyCells)
      {
        EndGrid.JellyLayer[i] = new JellyCell(GameBridge.JewelsSettings.GetId(JellyCell.Name),
          GameBridge.JewelsSettings.LayerCountMap[i.I, i.J]);
      }

      EndGrid.UnderJellyLayer.Clear();
      // Under-jelly objects are created only when some goal is UnderJellyCondition and the
      // settings list is non-null; the layer is cleared either way.
      if (GameBridge.GoalsSettings.GoalsList.Any(a => a == ConditionType.UnderJellyCondition)
        && (GameBridge.JewelsSettings.UnderJellyObjects != null))
      {
        foreach (UnderJellyObjectInfo info in GameBridge.JewelsSettings.UnderJellyObjects)
        {
          EndGrid.UnderJellyLayer.Add(new UnderJellyObject(info, GameBridge.JewelsSettings.GetId(UnderJellyObject.Name)));
        }
      }

      List<Index2D> free = new List<Index2D>();
      // Void cells are skipped and are neither preset nor free. Otherwise the first matching
      // setting wins, in this order: box, down jewel, chocolate, JewelMap value 170 for a candy
      // cell, any other value except -1 for a preset jewel of that id. A value of -1 marks the
      // position free for random filling.
      for (int i = 0; i < StartGrid.Columns; ++i)
      {
        for (int j = 0; j < StartGrid.Lines; ++j)
        {
          Index2D index = new Index2D(i, j);
          if (StartGrid[index].IsVoid())
          {
            continue;
          }

          if (GameBridge.JewelsSettings.BoxCells.Contains(index))
          {
            EndGrid[index] = new Box(GameBridge.JewelsSettings.GetId(Box.Name),
              GameBridge.JewelsSettings.LayerCountMap[index.I, index.J]);
          }
          else if (GameBridge.JewelsSettings.DownJewelCells.Contains(index))
          {
            EndGrid[index] = new DownJewelCell(GameBridge.JewelsSettings.GetId(DownJewelCell.Name));
          }
          else if (GameBridge.JewelsSettings.ChocoCells.Contains(index))
          {
            EndGrid[index] = new ChocolateCell(GameBridge.JewelsSettings.GetId(ChocolateCell.Name));
          }
          else if (GameBridge.JewelsSettings.JewelMap[index] == 170)
          {
            EndGrid[index] = new CandyCell(m_chain.Data.Settings.GetCellId<CandyCell>());
          }
          else if (GameBridge.JewelsSettings.JewelMap[index] != -1)
          {
            int id = GameBridge.JewelsSettings.JewelMap[index];
            if (!m_startIds.ContainsKey(id))
            {
              m_startIds[id] = 0;
            }
            m_startIds[id]++;
            EndGrid[index] = new Cell(id);
          }
          else
          {
            free.Add(index);
          }
        }
      }
      return free;
    }

    /// <summary>
    /// Movements the near goals.
    /// </summary>
    /// <returns>The near goals.</returns>
    public static int MovesNearGoals(CellGrid grid, GameData data)
    {
      // Counts moves, not matches. Each move is applied by swapping its two cells in place and is
      // counted once if any resulting match has a cell near a win condition. The cells are then
      // swapped back, so the grid ends as it began but is changed while this runs.
      int possible = 0;
      foreach (Move move in Matching.FindMoves(grid))
      {
        var temp = grid[move.Index];
        grid[move.Index] = grid[move.Neighbor];
        grid[move.Neighbor] = temp;
        foreach (Match match in Matching.FindMatches(grid))
        {
          if (match.Indices.Any(c => IsNearWinCondition(c, grid, data)))
          {
            possible++;
            break;
          }
        }
        temp = grid[move.Index];
        grid[move.Index] = grid[move.Neighbor];
        grid[move.Neighbor] = temp;
      }

      return possible;
    }

    /// <summary>
    /// Fills cells with the random.
    /// </summary>
    /// <param name="free">Free cells.</param>
    void FillRandom(List<Index2D> free)
    {
      // Each attempt starts again from the preset counts, so discarded fills do not skew the
      // colour balance.
      m_localIds = new Dictionary<int, int>(m_startIds);
      foreach (Index2D i in free)
      {
        EndGrid[i] = new Cell(GetNextId());
      }
    }

    /// <summary>
    /// Posts the settings.
    /// </summary>
    /// <param name="free">Free.</param>
    void PostSetFromSettings(List<Index2D> free)
    {
      // Every index with a booster value other than -1 must hold a Cell, otherwise an exception is
      // thrown; the booster keeps that cell's colour id.
      foreach (Index2D i in GameBridge.JewelsSettings.BoosterMap.Where(c => GameBridge.JewelsSettings.BoosterMap[c] != -1))
      {
        if (!(EndGrid[i] is Cell))
        {
          throw new Exception("Cell " + i + " can't be booster!");
        }

        EndGrid[i] = CellHelper.GetBoosterCell(m_chain.Data.Settings, GameBridge.JewelsSettings.BoosterMap[i], EndGrid[i].Id);
      }

      foreach (Index2D i in GameBridge.JewelsSettings.IceCells)
      {
        // Ice wraps a Cell or booster and removes the position from free, so the random box cannot
        // land there; any other cell type throws.
        if ((EndGrid[i] is Cell) || (EndGrid[i] is IBoosterCell))
        {
          EndGrid[i] = new FreezedCell(EndGrid[i], GameBridge.JewelsSettings.LayerCountMap[i]);
          free.Remove(i);
        }
        else
        {
          throw new Exception("Cell " + i + " can't ba freezed!");
        }
      }

      ArrayUtility.Shuffle(free, m_chain.Random);
      List<Index2D> cells = EndGrid.Where(c => EndGrid[c] is Cell).ToList();
      ArrayUtility.Shuffle(cells, m_chain.Random);
      // With the booster tutorial on, cells are ordered by J descending; OrderByDescending is
      // stable, so cells sharing a J keep their shuffled order.
      if (GameBridge.BoosterTutorial)
      {
        cells = cells.OrderByDescending(c => c.J).ToList();
      }

      foreach (KeyValuePair<int, int> startBooster in GameBridge.JewelsSettings.StartBoosters)
      {
        // Each start booster entry converts up to Value cells, taken from the front of the list
        // and removed, so no cell is converted twice; it stops early when cells run out.
        for (int i = 0; (i < startBooster.Value) && (cells.Count > 0); ++i)
        {
          Index2D ind = cells[0];
          cells.Remove(ind);
          ICell cell = CellHelper.GetBoosterCell(m_chain.Data.Settings, startBooster.Key, EndGrid[ind].Id);
          EndGrid[ind] = cell;
        }
      }

      if (m_chain.Progress.RandomBoxCanBeCreated
        && m_chain.Data.Settings.Container.EggTutorial
        && (free.Count > 0))
      {
        int id = m_chain.Data.Settings.Container.RandomBoxSettings.RandomBoxId;
        RandomBoxCell box = new RandomBoxCell(id, m_chain.Data.Settings.Container.RandomBoxSettings.RandomBoxLayerCount);
        // The progress flag is cleared as the box is made, so this check fails on later passes
        // unless the flag is set again.
        m_chain.Progress.RandomBoxCanBeCreated = false;
        EndGrid[ArrayUtility.Random(free, m_chain.Random)] = box;
      }
    }

    /// <summary>
    /// Gets the new random cell identifier, keeping the balance.
    /// </summary>
    /// <returns>The new random identifier.</returns>
    int GetNextId()
    {
      int next = -1;
      // available is the same dictionary as m_localIds, so a zero entry added here stays in the
      // counts.
      Dictionary<int, int> available = m_localIds;
      while (true)
      {
        // Draws random types until adding one more keeps that type no more than 3 above the lowest
        // count, where a type seen for the first time enters at 0 and lowers that minimum.
        // Example: with counts {1:5, 2:2}, drawing 1 gives 6 > 2+3 and is redrawn, while drawing 2
        // gives 3 <= 5 and is accepted.
        next = ArrayUtility.Random(m_chain.Data.Settings.Types, m_chain.Random);
        if (!available.ContainsKey(next))
        {
          available.Add(next, 0);
        }
        int min = available.Min(a => a.Value);
        if (available[next] + 1 <= min + 3)
        {
          break;
        }
      }

      m_localIds[next]++;
      return next;
    }
  }
}
