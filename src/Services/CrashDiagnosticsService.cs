namespace LandeBex.Services;

// SKELETON (issue 4): replaced by the real service.
public sealed class CrashDiagnosticsService
{
    public Task<DiagnosticsReport> ScanEventsAndDumpsAsync(CancellationToken cancellationToken) => throw new NotImplementedException();
    public Task<DiagnosticsReport> RunQuickStressAsync(IProgress<string> progress, CancellationToken cancellationToken) => throw new NotImplementedException();
}
