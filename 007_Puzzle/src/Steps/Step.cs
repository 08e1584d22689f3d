/*
 * Base class for chain steps: each step holds its StepChain and reaches shared game data through
 * it, with GameBridge read via Data.Settings.Container.
 */
using Puzzle.Conditions;

namespace Puzzle.Steps
{

  /// <summary>
  /// Step.
  /// </summary>
  public abstract class Step
  {
    protected IGameBridge GameBridge { get { return m_chain.Data.Settings.Container; } }
    public GameData Data { get { return m_chain.Data; } }
    protected StepChain m_chain = null;

    protected Step(StepChain chain)
    {
      m_chain = chain;
    }

    /// <summary>
    /// Log the specified message.
    /// </summary>
    /// <param name="message">Message.</param>
    protected void Log(object message)
    {
      if (m_chain.MainThread)
      {
      }
    }
  }
}
