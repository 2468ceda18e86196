using Xunit;

// The engine stand-in, the game's singletons and PlayerData are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
