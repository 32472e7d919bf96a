// Several parts' programs write to the process's console and set its exit code, which tests capture: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
