namespace Puzzle.Steps
{
    /// <summary>
    /// A step that does nothing; the view skips it.
    /// </summary>
    public class EmptyStep : Step
    {
        public EmptyStep(StepChain chain) : base(chain)
        {
        }
    }
}
