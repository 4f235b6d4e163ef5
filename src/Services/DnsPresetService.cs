namespace LandeBex.Services;

// SKELETON (issue 3): replaced by the real service.
public sealed class DnsPresetService
{
    public Task ApplyAsync(DnsPresetKind kind, CancellationToken cancellationToken) => throw new NotImplementedException();
    public string DescribeCurrent() => throw new NotImplementedException();
    public static string LabelFor(DnsPresetKind kind) => throw new NotImplementedException();
}
