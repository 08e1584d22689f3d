/*
 * Shuffles the contents of every occupied Cell in the start grid among those same positions,
 * leaving other cells as copied. It tries up to 51 random seeds and keeps the one whose result has
 * the fewest matches. Among results with no matches, it prefers the one with the most available
 * moves.
 */
using System.Collections.Generic;
using Core.Utility;

namespace Puzzle.Steps
{

  /// <summary>
  /// Shuffle step.
  /// </summary>
  public class ShuffleStep : ChangeGridStep
  {
    public List<Core.Index2D> Source { get { return m_source; } }
    public List<Core.Index2D> Shuffled { get { return m_shuffled; } }

    List<Core.Index2D> m_source = null;
    List<Core.Index2D> m_shuffled = null;

    public ShuffleStep(StepChain chain) : base(chain)
    {
    }

    protected override void CalculateEndGrid()
    {
      m_source = new List<Core.Index2D>();
      foreach (Core.Index2D i in StartGrid.Indices())
      {
        if ((StartGrid[i] is Cells.Cell)
          && !StartGrid[i].IsFree())
        {
          m_source.Add(i);
        }
      }

      // fewestMatches holds the fewest matches seen; starting it at 50 means a shuffle is only
      // kept if it leaves under 50 matches.
      int maxMoves = 0, bestSeed = 0, fewestMatches = 50;

      // Stops early once a shuffle has no matches and more than 3 moves; otherwise the best seed
      // found wins after 51 tries.
      for (int i = 0; i <= 50; ++i)
      {
        int seed = m_chain.Random.Next();
        ShuffleRandom(seed);
        int moves = Matching.FindMoves(EndGrid).Count;
        int matches = Matching.FindMatches(EndGrid).Count;
        if (((fewestMatches > 0) && (matches < fewestMatches))
          || ((fewestMatches == 0) && (matches == 0) && (maxMoves < moves)))
        {
          bestSeed = seed;
          maxMoves = moves;
          fewestMatches = matches;
        }

        if ((fewestMatches == 0) && (maxMoves > 3))
        {
          break;
        }
      }

      // EndGrid still holds the last tried shuffle, so the chosen seed is applied again; a new
      // System.Random per seed makes it produce the same order.
      ShuffleRandom(bestSeed);
    }

    /// <summary>
    /// Each source position receives the start-grid cell found at the matching position in the
    /// permuted list, so the set of occupied positions stays the same.
    /// </summary>
    void ShuffleRandom(int seed)
    {
      m_shuffled = new List<Core.Index2D>(m_source);
      ArrayUtility.Shuffle(m_shuffled, new System.Random(seed));
      for (int i = 0; i < m_source.Count; ++i)
      {
        EndGrid[m_source[i]] = StartGrid[m_shuffled[i]];
      }
    }
  }
}
