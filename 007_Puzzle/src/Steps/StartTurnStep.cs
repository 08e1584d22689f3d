/*
 * Records how a turn's chain was started; TurnDecreased starts true only for ChainActivator.Move
 * and can later be changed through its setter.
 */
using Puzzle.Conditions;

namespace Puzzle.Steps 
{
  /// <summary>
  /// Start turn step.
  /// </summary>
  public class StartTurnStep : Step
  {
    public ChainActivator ActivationType { get; set; }
    public bool TurnDecreased { get; set; }

    public StartTurnStep(StepChain chain, ChainActivator activationType) : base(chain)
    {
      ActivationType = activationType;
      TurnDecreased = activationType == ChainActivator.Move;
    }
  }
}
