/*
 * A game step that activates boosters and candies from one list of indices. Boosters are only
 * recorded in Activated. Each candy picks one cell Id, destroys every eligible cell with that Id,
 * records the cleared indices in CandiesDestroy and is then replaced by Cell.Empty. The fallback
 * search skips Ids already taken by earlier candies in the same step (m_usedId), and both searches
 * skip Ids of activated boosters' cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Utility;
using Puzzle.Cells;

namespace Puzzle.Steps {
    public class ActivateBoosterAndCandyStep : GameStep {
        private List<int> m_neightbords = new List<int>();
        private List<int> m_usedId = new List<int>();
        private List<Index2D> m_indices = null;
        
        public List<Index2D> Indices {
            get {
                return m_indices;
            }
        }

        public List<Index2D> Candies {
            get {
                // Filters on StartGrid, so it reflects the cells as they were before this step.
                var res = m_indices.Where(a => StartGrid[a] is CandyCell).ToList();
                return res;
            }
        }

        private Dictionary<Index2D, List<Index2D>> m_candiesDestroy = new Dictionary<Index2D, List<Index2D>>();

        public Dictionary<Index2D, List<Index2D>> CandiesDestroy {
            get {
                return m_candiesDestroy;
            }
        }

        public ActivateBoosterAndCandyStep(StepChain chain, List<Index2D> indices) : base(chain) {
            m_indices = indices;
        }

        /// <summary>
        /// Boosters are marked first because IsActivatedBoosterType reads Activated; candies
        /// processed afterwards therefore avoid the Ids of those boosters' cells.
        /// </summary>
        protected override void CalculateEndGrid() {
            CandiesDestroy.Clear();
            m_usedId.Clear();
            foreach (var index in m_indices) {
                if (EndGrid[index] is IBoosterCell) {
                    if (!Activated.Contains(index)) {
                        Activated.Add(index);
                    }
                }
            }
            foreach (var index in m_indices) {
                if (EndGrid[index] is CandyCell) {
                    ActivateCandy(index);
                }
            }
        }

        private void ActivateCandy(Index2D candyIndex) {
            if(!(StartGrid[candyIndex] is CandyCell)) {
                throw new Exception("Cannon activate cell as candy. Wrong type");
            }
            m_neightbords.Clear();
            // Walks earlier steps from newest back, stopping before Steps[0], and takes neighbour
            // Ids from the first ChangeGridStep whose grid gives any; each FillNeighbords call
            // clears the list first.
            for (int i = m_chain.Steps.Count - 1; i != 0 && m_neightbords.Count == 0; --i) {
                ChangeGridStep step = m_chain.Steps[i] as ChangeGridStep;
                if (step != null) {
                    FillNeighbords(candyIndex, step.EndGrid, 1);
                }
            }
            // Fallback: the first movable cell in grid order that is not the candy, not a candy or
            // down jewel, and whose Id is neither used nor an activated booster's.
            if (m_neightbords.Count == 0) {
                foreach (var index in EndGrid.Indices()) {
                    if (EndGrid.HasCell(index) &&
                        EndGrid[index].Movable &&
                        index != candyIndex &&
                        !m_usedId.Contains(StartGrid[index].Id) &&
                        !IsActivatedBoosterType(index)) {
                        if (!(EndGrid[index] is CandyCell) && !(EndGrid[index] is DownJewelCell)) {
                            m_neightbords.Add(EndGrid[index].Id);
                            break;
                        }
                    }
                }
            }
            m_neightbords.Shuffle(m_chain.Random);
            if (m_neightbords.Count > 0) {
                int id = m_neightbords[0];
                m_usedId.Add(id);
                List<Index2D> destroyedIndexes = new List<Index2D>();
                foreach (var index in EndGrid.Indices()) {
                    // Auto boosters are spared, as are cells already Activated or Destroyed.
                    if ((EndGrid[index] is IBoosterCell) && (EndGrid[index] as IBoosterCell).Auto) {
                        continue;
                    }
                    if (EndGrid[index].Id == id && 
                        !Activated.Contains(index) &&
                        !Destroyed.Contains(index)) {
                        Destroy(index, true);
                        destroyedIndexes.Add(index);
                    }
                }
                CandiesDestroy.Add(candyIndex, destroyedIndexes);
            }
            // The candy cell becomes empty even when no Id was found.
            EndGrid[candyIndex] = Cell.Empty;
        }

        /// <summary>
        /// Compares against the Id that each activated index had in StartGrid.
        /// </summary>
        private bool IsActivatedBoosterType(Index2D index) {
            List<int> activatedId = Activated.Select(b => StartGrid[b].Id).ToList();
            return activatedId.Contains(StartGrid[index].Id);
        }

        private void FillNeighbords (Index2D candyIndex, CellGrid grid, int radius) {
            m_neightbords.Clear();
            for (int i = candyIndex.I - radius; i <= candyIndex.I + radius; ++i) {
                for (int j = candyIndex.J - radius; j <= candyIndex.J + radius; ++j) {
                    Index2D index = new Index2D(i, j);
                    if (grid.HasCell(index) && grid[index].Movable && index != candyIndex && !IsActivatedBoosterType(index)) {
                        IBoosterCell bc = grid[index] as IBoosterCell;
                        // Skips cells that are neither a Cell nor a non-auto booster; all other
                        // qualifying cells add their Id, duplicates kept.
                        if ((bc == null || bc.Auto) && !(grid[index] is Cell)) {
                            continue;
                        }
                        m_neightbords.Add(grid[index].Id);
                    }
                }
            }
        }
    }
}
