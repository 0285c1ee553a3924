using Xunit;

// The engine stand-in's frame loop, objects and singletons are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
