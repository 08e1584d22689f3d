/*
 * Marks the start of the win sequence; FinishGame sets LastStep when nothing follows it.
 */
using Core;
using Puzzle.Cells;
using Puzzle.Conditions;

namespace Puzzle.Steps
{
    public class WinStep : Step
    {
        public bool LastStep { get; set; }
        
        public WinStep(StepChain chain) : base(chain)
        {
        }
    }
}
