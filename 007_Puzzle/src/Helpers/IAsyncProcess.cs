using System;

namespace Puzzle.Helpers
{
    /// <summary>
    /// Work run in the background frame by frame: start once, update until stopped, end once.
    /// </summary>
    public interface IAsyncProcess
    {
        AsyncState AsyncState { get; set; }

        void Run(Action startFrame, Action updateFrame, Action endFrame);

        void Stop();

        void Abort();
    }
}
