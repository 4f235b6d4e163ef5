/*
 * Init-only holder for one diagnostics result; unset text fields start as empty strings and counts
 * start at zero.
 */
namespace LandeBex.Services;

public sealed class DiagnosticsReport
{
    public string Summary { get; init; } = "";
    public string LikelyCause { get; init; } = "";
    public int CriticalEventCount { get; init; }
    public int MinidumpCount { get; init; }
    public bool StressHealthy { get; init; }
    public string Details { get; init; } = "";
}
