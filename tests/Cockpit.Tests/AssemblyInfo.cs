using Xunit;

// The app's services share process-wide state (SimpleIoc.Default, the SQLite connection pool,
// the backend URL setting, the main looper), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
