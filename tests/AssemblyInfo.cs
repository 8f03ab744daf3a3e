// The tests share the site's databases, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
