using System.Linq;

namespace Puzzle.Conditions
{
    /// <summary>
    /// The fail goal of a level: the VIP fail goal when the settings list it, else the turn limit.
    /// </summary>
    public class FailCondition
    {
        private readonly Condition m_condition;

        public bool ForceDone { get; set; }

        public FailCondition(Settings settings)
        {
            if (settings.Container.GoalsSettings.GoalsList.Contains(ConditionType.VipFailCondition))
            {
                m_condition = new VipFailCondition(settings);
            }
            else
            {
                m_condition = new TurnCondition(settings);
            }
        }

        public float GetProgress(Progress progress, CellGrid grid)
        {
            return m_condition.GetProgress(progress, grid);
        }

        public bool IsDone(Progress progress, CellGrid grid)
        {
            return ForceDone || m_condition.GetProgress(progress, grid) >= 1f;
        }

        public T GetCondition<T>() where T : Condition
        {
            return m_condition as T;
        }
    }
}
