using LandeBex.Resources;

namespace LandeBex.Services;

/// <summary>
/// One health check run: the items in order, the count summary and the hardware summary.
/// </summary>
public sealed class HealthCheckReport
{
    public IReadOnlyList<HealthCheckItem> Items { get; init; } = [];
    public string Summary { get; init; } = "";
    public string SystemSummary { get; init; } = "";
}

public sealed class HealthCheckItem
{
    public string Id { get; init; } = "";
    public string Title { get; init; } = "";
    public string Detail { get; init; } = "";
    public HealthStatus Status { get; init; }

    public string StatusLabel => Status switch
    {
        HealthStatus.Ok => Strings.Health_Ok,
        HealthStatus.Attention => Strings.Health_Attention,
        _ => Strings.Health_Unknown
    };
}
