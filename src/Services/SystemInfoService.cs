namespace LandeBex.Services;

// SKELETON (issue 3): replaced by the real service.
public sealed class SystemInfoService
{
    public SystemInfoSnapshot Capture() => throw new NotImplementedException();
}
