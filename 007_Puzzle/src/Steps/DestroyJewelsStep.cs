/*
 * Destroys each given cell in the end grid, passing true to Destroy for every one; with no cells,
 * nothing is destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using Core;

namespace Puzzle.Steps
{
	public class DestroyJewelsStep : GameStep
	{
		private List<Index2D> m_cells = null;

		public DestroyJewelsStep (StepChain chain, params Index2D[] cells)
			: base (chain)
		{
			m_cells = cells.ToList();	
		}

		protected override void CalculateEndGrid ()
		{
			foreach (Index2D index in m_cells)
				Destroy (index, true);
		}
	}
}
