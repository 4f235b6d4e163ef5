using System.Runtime.InteropServices;
using LandeBex.Resources;

namespace LandeBex.Services;

/// <summary>
/// Reads and changes a display's refresh rate through user32 (EnumDisplayDevices,
/// EnumDisplaySettings, ChangeDisplaySettingsEx). A null or blank device name means the primary
/// display. Where user32 is missing the calls throw DllNotFoundException, which callers catch.
/// </summary>
public sealed class DisplayRefreshService
{
    private const int EnumCurrentSettings = -1;
    private const int DisplayDeviceAttachedToDesktop = 0x1;
    private const int DisplayDevicePrimaryDevice = 0x4;
    private const int DmPelsWidth = 0x80000;
    private const int DmPelsHeight = 0x100000;
    private const int DmDisplayFrequency = 0x400000;
    private const uint CdsUpdateRegistry = 0x1;
    private const uint CdsTest = 0x2;
    private const int DispChangeSuccessful = 0;

    /// <summary>Resolution and refresh rate in use; throws when Windows cannot report them.</summary>
    public DisplayMode GetCurrentMode(string? deviceName)
    {
        var mode = ReadCurrent(deviceName);
        return new DisplayMode(mode.dmPelsWidth, mode.dmPelsHeight, mode.dmDisplayFrequency);
    }

    /// <summary>
    /// The distinct refresh rates the display offers at its current resolution, ascending. Rates 0
    /// and 1 mean "hardware default" and are left out.
    /// </summary>
    public IReadOnlyList<int> ListSupportedRefreshRates(string? deviceName)
    {
        var current = GetCurrentMode(deviceName);
        var rates = new SortedSet<int>();
        var mode = NewDevMode();
        for (int i = 0; EnumDisplaySettings(Normalize(deviceName), i, ref mode); i++)
        {
            if (mode.dmPelsWidth == current.Width && mode.dmPelsHeight == current.Height && mode.dmDisplayFrequency > 1)
            {
                rates.Add(mode.dmDisplayFrequency);
            }
        }

        return rates.ToList();
    }

    /// <summary>
    /// Displays attached to the desktop. FriendlyName is the monitor's name, or the graphics
    /// adapter's when Windows gives no monitor entry.
    /// </summary>
    public IReadOnlyList<DisplayDeviceInfo> ListDisplayDevices()
    {
        var devices = new List<DisplayDeviceInfo>();
        var adapter = NewDisplayDevice();
        for (uint i = 0; EnumDisplayDevices(null, i, ref adapter, 0); i++)
        {
            if ((adapter.StateFlags & DisplayDeviceAttachedToDesktop) != 0)
            {
                var monitor = NewDisplayDevice();
                string friendly = EnumDisplayDevices(adapter.DeviceName, 0, ref monitor, 0) && !string.IsNullOrWhiteSpace(monitor.DeviceString)
                    ? monitor.DeviceString
                    : adapter.DeviceString;
                devices.Add(new DisplayDeviceInfo(adapter.DeviceName, friendly, (adapter.StateFlags & DisplayDevicePrimaryDevice) != 0));
            }
        }

        return devices;
    }

    /// <summary>
    /// The primary display's device name such as \\.\DISPLAY1, or "" when none is marked primary;
    /// "" is taken as the primary display by the other members.
    /// </summary>
    public string GetPrimaryDeviceName() =>
        ListDisplayDevices().FirstOrDefault(d => d.IsPrimary).DeviceName ?? "";

    /// <summary>
    /// Sets the refresh rate at the current resolution and stores it in the registry so it
    /// survives a restart. The change is tried with CDS_TEST first, so a mode the driver refuses is
    /// reported before anything changes.
    /// </summary>
    public void ApplyRefreshRate(int hz, string? deviceName)
    {
        if (!ListSupportedRefreshRates(deviceName).Contains(hz))
        {
            throw new InvalidOperationException(string.Format(Strings.MonitorHz_NotSupported, hz));
        }

        var mode = ReadCurrent(deviceName);
        mode.dmDisplayFrequency = hz;
        mode.dmFields = DmPelsWidth | DmPelsHeight | DmDisplayFrequency;
        foreach (uint flags in new[] { CdsTest, CdsUpdateRegistry })
        {
            int code = ChangeDisplaySettingsEx(Normalize(deviceName), ref mode, IntPtr.Zero, flags, IntPtr.Zero);
            if (code != DispChangeSuccessful)
            {
                throw new InvalidOperationException(string.Format(Strings.MonitorHz_ApplyFailed, hz, code));
            }
        }
    }

    private static DEVMODE ReadCurrent(string? deviceName)
    {
        var mode = NewDevMode();
        if (!EnumDisplaySettings(Normalize(deviceName), EnumCurrentSettings, ref mode))
        {
            throw new InvalidOperationException(Strings.MonitorHz_ReadFailed);
        }

        return mode;
    }

    /// <summary>user32 takes null, not "", for the display of the calling thread.</summary>
    private static string? Normalize(string? deviceName) =>
        string.IsNullOrWhiteSpace(deviceName) ? null : deviceName;

    private static DEVMODE NewDevMode() => new() { dmSize = (short)Marshal.SizeOf<DEVMODE>() };

    private static DISPLAY_DEVICE NewDisplayDevice() => new() { cb = Marshal.SizeOf<DISPLAY_DEVICE>() };

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern bool EnumDisplayDevices(string? lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern bool EnumDisplaySettings(string? lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern int ChangeDisplaySettingsEx(string? lpszDeviceName, ref DEVMODE lpDevMode, IntPtr hwnd, uint dwflags, IntPtr lParam);

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct DISPLAY_DEVICE
    {
        public int cb;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string DeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceString;
        public int StateFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceKey;
    }

    /// <summary>DEVMODEW in its display layout (220 bytes).</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct DEVMODE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        public short dmSize;
        public short dmDriverExtra;
        public int dmFields;
        public int dmPositionX;
        public int dmPositionY;
        public int dmDisplayOrientation;
        public int dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmFormName;
        public short dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFlags;
        public int dmDisplayFrequency;
        public int dmICMMethod;
        public int dmICMIntent;
        public int dmMediaType;
        public int dmDitherType;
        public int dmReserved1;
        public int dmReserved2;
        public int dmPanningWidth;
        public int dmPanningHeight;
    }
}

/// <summary>A display's resolution and refresh rate.</summary>
public readonly record struct DisplayMode(int Width, int Height, int RefreshHz);

/// <summary>
/// A value type on purpose: the Hz panel reads DeviceName of FirstOrDefault without a null check
/// and falls back to GetPrimaryDeviceName when it is blank.
/// </summary>
public readonly record struct DisplayDeviceInfo(string DeviceName, string FriendlyName, bool IsPrimary);
