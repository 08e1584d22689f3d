// The game's code runs on one thread (Unity's main thread) and keeps static caches and singletons,
// so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
