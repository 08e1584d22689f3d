/*
 * Merges two boom boosters: the second index becomes a BigBoom booster with the first cell's Id
 * and 2 as its radius argument, and is queued for activation.
 */
using Core;
using Puzzle.Cells;

namespace Puzzle.Steps
{
	public class BoomWithBoomCombineStep : CombineStep<BoomBooster, BoomBooster>
	{

		public BoomWithBoomCombineStep (StepChain chain, Index2D index1, Index2D index2)
			: base (chain, index1, index2)
		{
		}

		protected override void CalculateEndGrid (Index2D where)
		{
			EndGrid[where] = new BoomBooster(StartGrid[Index1].Id, m_chain.Data.Settings.GetCellId("BigBoom"), 2);
			ShouldActivate.Add (where);
		}
	}
}
