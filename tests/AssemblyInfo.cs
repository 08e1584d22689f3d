using System;
using System.IO;
using System.Runtime.CompilerServices;

// The game's code runs on one thread (Unity's main thread) and keeps static caches and singletons,
// so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class DataFolder
    {
        /// <summary>
        /// The run keeps the game's files in a folder of its own, never in the player's: a test
        /// that sets no folder falls back to this one.
        /// </summary>
        [ModuleInitializer]
        internal static void UseOwn()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "puzzle-cafe-tests-" + Guid.NewGuid().ToString("N")));
        }
    }
}
