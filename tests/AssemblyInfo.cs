// Each sysinfo run reads every process on the machine, and under Mono one that exits meanwhile
// (such as another test's studycfg) makes it fail: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
