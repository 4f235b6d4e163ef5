using LandeBex.Core;
using LandeBex.Services;
using Xunit;

namespace LandeBex.Tests;

public sealed class HistoryTests
{
    [Fact]
    public void RecordsNewestFirst()
    {
        var history = AppServices.History;
        history.Clear();
        history.Record("a", "apply-on", true);
        history.Record("b", "apply-off", false, "x", "B");
        Assert.Equal("b", history.GetRecords()[0].TweakId);
        history.Clear();
    }
}
