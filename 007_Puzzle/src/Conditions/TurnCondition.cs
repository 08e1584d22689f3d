using System;
using System.Collections.Generic;

namespace Puzzle.Conditions
{
    /// <summary>
    /// Fails the level once every turn of the limit is used.
    /// </summary>
    public class TurnCondition : Condition
    {
        private readonly Dictionary<AddMovesType, int> m_addedTurns = new Dictionary<AddMovesType, int>();

        /// <summary>
        /// Extra turns by where they came from.
        /// </summary>
        public IDictionary<AddMovesType, int> AddedTurns
        {
            get { return m_addedTurns; }
        }

        public TurnCondition(Settings settings) : base(settings, ConditionType.Turns)
        {
        }

        public override int StartSteps
        {
            get { return m_settings.Container.TurnsLimit; }
        }

        /// <summary>
        /// The turns left.
        /// </summary>
        public override int StepCount(Progress progress, CellGrid grid, bool includeLayers)
        {
            return Math.Max(StartSteps - progress.Turn, 0);
        }

        /// <summary>
        /// Only counts the extra turns: Game.Restore raises the limit and Progress.AddTurns gives
        /// turns back, so adding them here too would count them twice.
        /// </summary>
        public void AddTurns(int count, AddMovesType type)
        {
            if (!m_addedTurns.ContainsKey(type))
            {
                m_addedTurns[type] = 0;
            }

            m_addedTurns[type] += count;
        }
    }
}
