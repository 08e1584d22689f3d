/*
 * Adds no behaviour of its own beyond what the base Step gives for the chain.
 */
namespace Puzzle.Steps
{
	public class ConvertFriendBonusToScoreStep : Step
	{
		public ConvertFriendBonusToScoreStep (StepChain chain) : base(chain)
		{
		}
	}
}
