using Xunit;

// The program's settings live in statics (GNSS.Application, MapData.MapLayer, MainForm), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
