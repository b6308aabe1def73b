using Xunit;

// The engine stand-in, the log callback and the logging server's port are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
