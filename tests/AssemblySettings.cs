using Xunit;

// The tests that show forms run Windows Forms message loops, which under Mono must not run on
// several threads at once: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
