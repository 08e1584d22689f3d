/*
 * Measures the score goal: StartSteps is the level's ScoreGoal and StepCount the points still
 * missing, clamped at 0, so a goal of 5000 with a score of 3200 leaves 1800.
 */
using System;

namespace Puzzle.Conditions
{
    /// <summary>
    /// Reach the level's score goal.
    /// </summary>
    public class ScoreCondition : Condition
    {
        public ScoreCondition(Settings settings) : base(settings, ConditionType.Score)
        {
        }

        public override int StartSteps
        {
            get { return m_settings.Container.GoalsSettings.ScoreGoal; }
        }

        public override int StepCount(Progress progress, CellGrid grid, bool includeLayers)
        {
            return Math.Max(StartSteps - progress.Score, 0);
        }
    }
}
