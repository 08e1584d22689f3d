/*
 * A game step that detonates a boom booster at one index and destroys the cells it reaches.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Utility;
using Puzzle.Cells;

namespace Puzzle.Steps {
    public class ActivateBoomBonusStep : GameStep {
        private int m_id = -1;
        public int Id {
            get {
                return m_id;
            }
        }

        public List<Index2D> Indicis { get; set; }

        private Index2D m_index;
        public Index2D Index {
            get {
                return m_index;
            }
        }
        private int m_radius = 0;

        /// <summary>
        /// The radius comes from JewelsSettings.BoomBoosterRadius; the second constructor lets the
        /// caller supply it instead.
        /// </summary>
        public ActivateBoomBonusStep(StepChain chain, Index2D index) : base(chain) {
            m_index = index;
            Indicis = new List<Index2D>();
            m_radius = GameBridge.JewelsSettings.BoomBoosterRadius;
        }

        public ActivateBoomBonusStep(StepChain chain, Index2D index, int radius) : base(chain) {
            m_index = index;
            Indicis = new List<Index2D>();
            m_radius = radius;
        }

        /// <summary>
        /// Builds a BoomBooster from the Id of the cell at the index and lets it pick the affected
        /// indices on StartGrid, then destroys each of them. The centre cell is added to the list
        /// too, unless it is a DownJewelCell.
        /// </summary>
        protected override void CalculateEndGrid() {
            BoomBooster bomb = new BoomBooster(StartGrid[m_index].Id, GameBridge.JewelsSettings.GetId(typeof(BoomBooster).FullName), m_radius);
            List<Index2D> indicis = bomb.Activate(StartGrid, m_index);
            if(!(StartGrid[m_index] is DownJewelCell)) {
                indicis.Add(m_index);
            }
            foreach (var index in indicis) {
                Destroy(index, true);
            }
        }
    }
}
