/*
 * Merges two candies into a BigCandy destroyer booster at the second index and queues it for
 * activation.
 */
using Core;
using Puzzle.Cells;

namespace Puzzle.Steps
{
	public class CandyWithCandyCombineStep : CombineStep<CandyCell, CandyCell>
	{

		public CandyWithCandyCombineStep (StepChain chain, Index2D index1, Index2D index2)
			: base (chain, index1, index2)
		{
		}

		protected override void CalculateEndGrid (Index2D where)
		{
			// Both cells are candies, so this always picks Index2, and the new booster takes
			// Index2's Id.
			Index2D otherIndex = (StartGrid[Index1] is CandyCell) ? Index2 : Index1;
			                                                                          EndGrid[where] = new DestroyerBooster(StartGrid[otherIndex].Id, m_chain.Data.Settings.GetCellId("BigCandy"), true);
			ShouldActivate.Add (where);
		}
	}
}
