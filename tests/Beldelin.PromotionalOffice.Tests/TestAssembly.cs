using Xunit;

// The runtime, the default contexts and the company database are shared by every test of the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
