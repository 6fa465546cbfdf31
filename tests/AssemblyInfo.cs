// Session and the local database are shared by every test: run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
