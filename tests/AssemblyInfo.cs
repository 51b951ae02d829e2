using Xunit;

// The forms and the one SQL Server stand-in are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
