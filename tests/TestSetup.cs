using Xunit;

// The engine stand-in is one global world, so test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
