/*
 * A game step that activates a list of candies one after another. For each candy it picks a cell
 * Id, preferring Ids near the candy in the newest ChangeGridStep grid. It then destroys every cell
 * with that Id, records the destroyed indices in CandiesDestroy and empties the candy cell.
 * m_usedId keeps each Id taken so far in this step so later searches can avoid it, and
 * m_neightbords carries the candidate Ids between searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Utility;
using Puzzle.Cells;

namespace Puzzle.Steps {
    public class ActivateCandyStep : GameStep {
        private List<Index2D> m_candies;
        public List<Index2D> Candies {
            get {
                return m_candies;
            }
        }

        private Dictionary<Index2D, List<Index2D>> m_candiesDestroy = new Dictionary<Index2D, List<Index2D>>();

        public Dictionary<Index2D, List<Index2D>> CandiesDestroy {
            get {
                return m_candiesDestroy;
            }
        }

        private List<int> m_usedId = new List<int>();
        private List<int> m_neightbords = new List<int>();

        public ActivateCandyStep(StepChain chain, List<Index2D> candies) : base(chain) {
            m_candies = candies;
        }

        /// <summary>
        /// Resets per-run state, so recalculating the step starts with no used Ids.
        /// </summary>
        protected override void CalculateEndGrid() {
            CandiesDestroy.Clear();
            m_usedId.Clear();
            foreach (var index in m_candies) {
                ActivateCandy(index);
            }
        }

        private bool IsActivatedBoosterType(Index2D index) {
            List<int> activatedId = Activated.Select(b => StartGrid[b].Id).ToList();
            return activatedId.Contains(StartGrid[index].Id);
        }

        private void ActivateCandy(Index2D candyIndex) {
            if (!(StartGrid[candyIndex] is CandyCell)) {
                throw new Exception("Cannon activate cell as candy. Wrong type");
            }

            // Runs only while the candidate list is empty; it looks from the newest step back,
            // never reaching Steps[0], and uses the first ChangeGridStep whose grid offers
            // neighbour Ids.
            for (int i = m_chain.Steps.Count - 1; i != 0 && m_neightbords.Count == 0; --i) {
                ChangeGridStep step = m_chain.Steps[i] as ChangeGridStep;
                if (step != null) {
                    FillNeighbords(candyIndex, step.EndGrid, 1);
                }
            }
            // First fallback: the first movable cell other than the candy whose Id is unused and
            // not an activated booster's.
            if(m_neightbords.Count == 0) {
                foreach (var index in EndGrid.Indices()) {
                    if (EndGrid.HasCell(index) &&
                        EndGrid[index].Movable &&
                        index != candyIndex &&
                        !m_usedId.Contains(StartGrid[index].Id) &&
                        !IsActivatedBoosterType(index)) {
                        m_neightbords.Add(EndGrid[index].Id);
                        break;
                    }
                }
            }
            // Second fallback drops the activated-booster condition.
            if (m_neightbords.Count == 0) {
                foreach (var index in EndGrid.Indices()) {
                    if (EndGrid.HasCell(index) &&  
                        EndGrid[index].Movable &&
                        index != candyIndex &&
                        !m_usedId.Contains(StartGrid[index].Id)) {
                        m_neightbords.Add(EndGrid[index].Id);
                        break;
                    }
                }
            }
            // Removes already used Ids, so the list can become empty here and trigger the third
            // search below.
            m_neightbords.RemoveAll(c => m_usedId.Contains(c));
            m_neightbords.Shuffle(m_chain.Random);
            if (m_neightbords.Count == 0) {
                foreach (var index in EndGrid.Indices()) {
                    if (EndGrid.HasCell(index) &&
                        EndGrid[index].Movable &&
                        index != candyIndex &&
                        !m_usedId.Contains(StartGrid[index].Id) &&
                        !IsActivatedBoosterType(index)) {
                        m_neightbords.Add(EndGrid[index].Id);
                        break;
                    }
                }
            }
            // If all searches found nothing, the list is empty and this indexing throws
            // ArgumentOutOfRangeException.
            int id = m_neightbords[0];
            m_usedId.Add(id);
            List<Index2D> destroyedIndexes = new List<Index2D>();
            // Every cell with the chosen Id is destroyed, with no exception for boosters or
            // already activated cells.
            foreach (var index in EndGrid.Indices()) {
                if (EndGrid[index].Id == id) {
                    Destroy(index, true);
                    destroyedIndexes.Add(index);
                }
            }
            CandiesDestroy.Add(candyIndex, destroyedIndexes);
            EndGrid[candyIndex] = Cell.Empty;
        }

        private void FillNeighbords(Index2D candyIndex, CellGrid grid, int radius) {
            m_neightbords.Clear();
            for (int i = candyIndex.I - radius; i <= candyIndex.I + radius; ++i) {
                for (int j = candyIndex.J - radius; j <= candyIndex.J + radius; ++j) {
                    Index2D index = new Index2D(i, j);
                    if (grid.HasCell(index) && grid[index].Movable && index != candyIndex && !IsActivatedBoosterType(index)) {
                        IBoosterCell bc = grid[index] as IBoosterCell;
                        // Skips cells that are neither a Cell nor a non-auto booster; all other
                        // qualifying cells add their Id, duplicates kept.
                        if((bc == null || bc.Auto) && !(grid[index] is Cell)) {
                            continue;
                        }
                        m_neightbords.Add(grid[index].Id);
                    }
                }
            }
        }
    }
}
