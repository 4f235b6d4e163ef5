using System.Management;
using LandeBex.Resources;
using Microsoft.Win32;

namespace LandeBex.Services;

/// <summary>
/// The four read-only checks of the system tools page: installed runtimes, devices with a problem,
/// the driver inventory and boot / uptime information. Each returns a titled text block; WMI that
/// cannot be queried reads as unreadable instead of throwing.
/// </summary>
public sealed class SystemToolsService
{
    private const string SessionManagerKey = @"SYSTEM\CurrentControlSet\Control\Session Manager";

    /// <summary>Any of these names stands for the VC++ 2015-2022 x64 runtime that most games need.</summary>
    private static readonly string[] VcRedistX64 =
    [
        "Visual C++ 2015-2022 Redistributable (x64)",
        "Visual C++ 2015-2019 Redistributable (x64)",
        "Visual C++ 2017 Redistributable (x64)",
        "Visual C++ 2019 Redistributable (x64)",
        "Visual C++ 2022 Redistributable (x64)"
    ];

    private const string DesktopRuntime = "Windows Desktop Runtime";

    /// <summary>
    /// Lists the Visual C++, .NET and DirectX entries of the uninstall lists, then names the common
    /// runtimes that are missing: VC++ 2015-2022 x64 and a .NET desktop runtime. Attention when one
    /// of those is missing.
    /// </summary>
    public Task<SystemToolsSectionResult> ScanRuntimesAsync() => Task.Run(() =>
    {
        var found = ProgramInstallService.FindUninstallDisplayNames("Visual C++", ".NET", DesktopRuntime, "DirectX")
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Order(StringComparer.OrdinalIgnoreCase)
            .ToList();

        var missing = new List<string>();
        if (!found.Any(n => VcRedistX64.Any(v => n.Contains(v, StringComparison.OrdinalIgnoreCase))))
        {
            missing.Add($"{Strings.Health_Missing}: {Strings.Health_VcRedist} 2015-2022 (x64)");
        }

        if (!found.Any(n => n.Contains(DesktopRuntime, StringComparison.OrdinalIgnoreCase)))
        {
            missing.Add($"{Strings.Health_Missing}: {Strings.Health_DotNet}");
        }

        IEnumerable<string> lines = found.Count > 0 ? found.Select(n => "• " + n) : [Strings.Tools_None];
        return new SystemToolsSectionResult
        {
            Title = Strings.Tools_RuntimeTitle,
            Body = string.Join(Environment.NewLine, lines.Concat(missing)),
            HasAttention = missing.Count > 0
        };
    });

    /// <summary>
    /// Plug and Play devices whose problem code is not 0 (missing driver, disabled, failed to
    /// start); attention when there is any.
    /// </summary>
    public Task<SystemToolsSectionResult> ScanUnknownDevicesAsync() => Task.Run(() =>
    {
        var devices = QueryWmi(
            "SELECT Name, DeviceID, ConfigManagerErrorCode FROM Win32_PnPEntity WHERE ConfigManagerErrorCode <> 0",
            mo => $"{mo["Name"] ?? mo["DeviceID"]} — hata kodu {mo["ConfigManagerErrorCode"]}");
        return new SystemToolsSectionResult
        {
            Title = Strings.Tools_UnknownTitle,
            Body = devices is null ? Strings.Health_UnknownDetail
                : devices.Count == 0 ? Strings.Tools_UnknownNone
                : string.Join(Environment.NewLine, devices),
            HasAttention = devices?.Count > 0
        };
    });

    /// <summary>Every signed driver with a device name: device, version, date and provider, sorted by device.</summary>
    public Task<SystemToolsSectionResult> ScanDriversAsync() => Task.Run(() =>
    {
        var drivers = QueryWmi(
            "SELECT DeviceName, DriverVersion, DriverDate, DriverProviderName FROM Win32_PnPSignedDriver WHERE DeviceName IS NOT NULL",
            mo => $"{mo["DeviceName"]} — {mo["DriverVersion"]} ({FormatWmiDate(mo["DriverDate"] as string)}) · {mo["DriverProviderName"]}");
        return new SystemToolsSectionResult
        {
            Title = Strings.Tools_DriversTitle,
            Body = drivers is null ? Strings.Health_UnknownDetail
                : drivers.Count == 0 ? Strings.Tools_None
                : string.Join(Environment.NewLine, drivers.Order(StringComparer.CurrentCultureIgnoreCase))
        };
    });

    /// <summary>
    /// Uptime from the system tick count, the last boot as now minus that, and whether file renames
    /// wait for the next restart (Session Manager's PendingFileRenameOperations, which needs
    /// attention).
    /// </summary>
    public Task<SystemToolsSectionResult> ReadBootInfoAsync() => Task.Run(() =>
    {
        var uptime = TimeSpan.FromMilliseconds(Environment.TickCount64);
        using var key = Registry.LocalMachine.OpenSubKey(SessionManagerKey);
        // Windows deletes the value once the renames are done, so its presence alone means pending
        // (the health check reads it the same way).
        bool pending = key?.GetValue("PendingFileRenameOperations") is not null;
        return new SystemToolsSectionResult
        {
            Title = Strings.Tools_BootTitle,
            Body = string.Join(Environment.NewLine,
                string.Format(Strings.Tools_Uptime, $"{(int)uptime.TotalDays} gün {uptime.Hours} sa {uptime.Minutes} dk"),
                string.Format(Strings.Tools_LastBoot, (DateTime.Now - uptime).ToString("dd.MM.yyyy HH:mm")),
                pending ? Strings.Tools_PendingRename : Strings.Tools_NoPendingRename),
            HasAttention = pending
        };
    });

    /// <summary>
    /// One line per object the query returns, or null when WMI cannot be queried (off Windows, or
    /// the service is broken).
    /// </summary>
    private static List<string>? QueryWmi(string query, Func<ManagementBaseObject, string> line)
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(query);
            return searcher.Get().Cast<ManagementBaseObject>().Select(line).ToList();
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>WMI dates look like "20230115000000.******+000"; shown as a day, or as given if unparsable.</summary>
    private static string FormatWmiDate(string? value)
    {
        if (value is null)
        {
            return "?";
        }

        try
        {
            return ManagementDateTimeConverter.ToDateTime(value).ToString("dd.MM.yyyy");
        }
        catch (Exception)
        {
            return value;
        }
    }
}

/// <summary>What one button of the system tools page shows and records: a title, a text and whether it needs attention.</summary>
public sealed class SystemToolsSectionResult
{
    public string Title { get; init; } = "";
    public string Body { get; init; } = "";
    public bool HasAttention { get; init; }
}
