using Xunit;

// The stand-in site is chosen through the process environment (CONFIGMGR_STUB_DIR), so test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
