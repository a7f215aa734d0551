using Xunit;

// The program keeps one container, one message service and one main thread per process, as on macOS.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
