using Xunit;

// The engine stand-in is one process-wide world (objects, time, input, PlayerPrefs): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
