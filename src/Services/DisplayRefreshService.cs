namespace LandeBex.Services;

// SKELETON (issue 3): replaced by the real service.
public sealed class DisplayRefreshService
{
    public DisplayMode GetCurrentMode(string? deviceName) => throw new NotImplementedException();
    public IReadOnlyList<int> ListSupportedRefreshRates(string? deviceName) => throw new NotImplementedException();
    public IReadOnlyList<DisplayDeviceInfo> ListDisplayDevices() => throw new NotImplementedException();
    public string GetPrimaryDeviceName() => throw new NotImplementedException();
    public void ApplyRefreshRate(int hz, string? deviceName) => throw new NotImplementedException();
}

public readonly record struct DisplayMode(int Width, int Height, int RefreshHz);

public readonly record struct DisplayDeviceInfo(string DeviceName, string FriendlyName, bool IsPrimary);
