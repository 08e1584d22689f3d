/*
 * Score values of a level: the points for each kind of cleared cell, the modifier limits, and
 * booster scores by id.
 */
namespace Puzzle
{
    public interface IScoreSettings
    {
        int MaxModifierSteps { get; }
        float ModifierIncrement { get; }

        int ScorePerJewel { get; }
        int ScorePerFrost { get; }
        int ScorePerBox { get; }
        int ScorePerChoco { get; }
        int ScorePerJelly { get; }
        int ScorePerWinConvert { get; }

        int GetBoosterScore(int boosterId);
    }
}
