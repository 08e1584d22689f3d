/*
 * The goal values of a level: the score target, the listed goal types, and the data for collect,
 * vip and down-jewel goals.
 */
using System.Collections.Generic;
using Puzzle.Conditions;

namespace Puzzle
{
    public interface IGoalsSettings
    {
        int ScoreGoal { get; }
        IEnumerable<ConditionType> GoalsList { get; }
        VipCollectGoal VipWinCollectGoals { get; }
        VipCollectGoal VipFailCollectGoal { get; }
        IEnumerable<CollectGoal> CollectGoals { get; }
        DownJewelGoal DownJewelGoal { get; }
    }
}
