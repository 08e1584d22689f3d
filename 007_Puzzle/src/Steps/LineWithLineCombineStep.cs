/*
 * Merges two line boosters into a cross booster at the second index, taking the first cell's Id,
 * and queues it for activation.
 */
using Core;
using Puzzle.Cells;

namespace Puzzle.Steps
{
	public class LineWithLineCombineStep : CombineStep<LineBooster, LineBooster>
	{
		public LineWithLineCombineStep (StepChain chain, Index2D index1, Index2D index2)
			: base (chain, index1, index2)
		{
		}

		protected override void CalculateEndGrid (Index2D where)
		{
			EndGrid[where] = new CrossBooster(StartGrid[Index1].Id, m_chain.Data.Settings.GetCellId<CrossBooster>(), 0);
			ShouldActivate.Add (where);
		}
	}
}
