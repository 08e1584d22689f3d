/*
 * Turns a swap of a LineBooster with a BoomBooster into a CrossBooster at the target index. The
 * new booster takes the first swapped cell's Id and is marked to activate.
 */
using Core;
using Puzzle.Cells;

namespace Puzzle.Steps.Combine
{
    public class LineWithBoomCombineStep : CombineStep<LineBooster, BoomBooster>
    {
        public LineWithBoomCombineStep(StepChain chain, Index2D index1, Index2D index2) : base(chain, index1, index2)
        {
            
        }

        protected override void CalculateEndGrid(Index2D where)
        {
            EndGrid[where] = new CrossBooster(StartGrid[Index1].Id, m_chain.Data.Settings.GetCellId<CrossBooster>(), 1);
            ShouldActivate.Add(where);
        }
    }
}
