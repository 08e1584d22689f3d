/*
 * A game step that adds each listed booster index to Activated once. It throws if any listed cell
 * in EndGrid is not an IBoosterCell; indices handled before the throw stay recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;

namespace Puzzle.Steps {
    public class ActivateBoostersStep : GameStep {
        private List<Index2D> m_indices = null;
        public List<Index2D> Indices {
            get {
                return m_indices;
            }
        }

        public ActivateBoostersStep(StepChain chain, List<Index2D> indices) : base(chain) {
            m_indices = indices;
        }

        protected override void CalculateEndGrid() {
            foreach (var index in m_indices) {
                if (!(EndGrid[index] is IBoosterCell)) {
                    throw new Exception("ActivateBoostersStep: cell is not booster");
                }
                if(!Activated.Contains(index)) {
                    Activated.Add(index);
                }
            }
        }
    }
}
