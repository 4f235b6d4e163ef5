namespace LandeBex.Services;

// SKELETON (issue 4): replaced by the real service.
public sealed class SystemToolsService
{
    public Task<SystemToolsSectionResult> ScanRuntimesAsync() => throw new NotImplementedException();
    public Task<SystemToolsSectionResult> ScanUnknownDevicesAsync() => throw new NotImplementedException();
    public Task<SystemToolsSectionResult> ScanDriversAsync() => throw new NotImplementedException();
    public Task<SystemToolsSectionResult> ReadBootInfoAsync() => throw new NotImplementedException();
}

public sealed class SystemToolsSectionResult
{
    public string Title { get; init; } = "";
    public string Body { get; init; } = "";
    public bool HasAttention { get; init; }
}
