/*
 * Merges a candy with a plain cell into a destroyer booster at the second index and queues it for
 * activation.
 */
using Core;
using Puzzle.Cells;

namespace Puzzle.Steps
{
	public class CandyWithCellCombineStep : CombineStep<Cell, CandyCell>
	{
		public CandyWithCellCombineStep (StepChain chain, Index2D index1, Index2D index2)
			: base (chain, index1, index2)
		{
		}

		protected override void CalculateEndGrid (Index2D where)
		{
			// otherIndex is the non-candy cell, whose Id the destroyer takes; the false flag sets
			// it apart from the BigCandy variant built when two candies meet.
			Index2D otherIndex = (StartGrid[Index1] is CandyCell) ? Index2 : Index1;
			EndGrid[where] = new DestroyerBooster(StartGrid[otherIndex].Id, m_chain.Data.Settings.GetCellId<DestroyerBooster>(), false);
			ShouldActivate.Add (where);
		}
	}
}
