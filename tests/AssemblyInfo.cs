// The game is full of statics: its tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
