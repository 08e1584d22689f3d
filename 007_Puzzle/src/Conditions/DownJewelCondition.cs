using System;
using Puzzle.Cells;

namespace Puzzle.Conditions
{
    /// <summary>
    /// Bring Count down jewels to the bottom of the board.
    /// </summary>
    public class DownJewelCondition : Condition
    {
        private readonly int m_id;
        private readonly int m_count;

        /// <summary>
        /// The id of the down jewel cells.
        /// </summary>
        public int Id
        {
            get { return m_id; }
        }

        public int Count
        {
            get { return m_count; }
        }

        public DownJewelCondition(Settings settings) : base(settings, ConditionType.DownJewel)
        {
            m_id = settings.GetCellId(DownJewelCell.Name);
            m_count = settings.Container.GoalsSettings.DownJewelGoal.Count;
        }

        public override int StartSteps
        {
            get { return m_count; }
        }

        public override int StepCount(Progress progress, CellGrid grid, bool includeLayers)
        {
            return Math.Max(m_count - progress.CompletedDownJewels, 0);
        }
    }
}
