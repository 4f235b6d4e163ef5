using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using LandeBex.Resources;

namespace LandeBex.Services;

/// <summary>
/// Reads the figures of the system overview: live CPU, RAM, GPU and disk use, and the hardware,
/// OS, monitor and network as text. A value that cannot be read stays "Bilinmiyor" (0 for a
/// percentage), so a capture never throws.
/// </summary>
public sealed class SystemInfoService
{
    private readonly DisplayRefreshService _display = new();

    /// <summary>
    /// System idle and busy times of the previous capture; CPU % is the busy share of the time
    /// passed since then, so the first capture of an instance reads 0.
    /// </summary>
    private long _lastIdle;
    private long _lastTotal;

    /// <summary>
    /// The WMI hardware texts do not change while the program runs, so they are read on the first
    /// capture only; the panel captures every two seconds on the UI thread.
    /// </summary>
    private (string Cpu, string Gpu, string Ram, string Board, string Os, string Oem)? _hardware;

    /// <summary>
    /// One reading of every figure. Keep the same instance between captures: CPU % needs the
    /// previous capture's system times.
    /// </summary>
    public SystemInfoSnapshot Capture()
    {
        var hw = _hardware ??= (
            Query("SELECT Name FROM Win32_Processor", rows => JoinDistinct(rows.Select(r => Text(r, "Name")))),
            Query("SELECT Name FROM Win32_VideoController", rows => JoinDistinct(rows.Select(r => Text(r, "Name")))),
            Query("SELECT Capacity, SMBIOSMemoryType, Speed FROM Win32_PhysicalMemory", DescribeRam),
            Query("SELECT Manufacturer, Product FROM Win32_BaseBoard", rows => JoinDistinct(rows.Select(r => $"{Text(r, "Manufacturer")} {Text(r, "Product")}"))),
            Query("SELECT Caption, Version FROM Win32_OperatingSystem", rows => JoinDistinct(rows.Select(r => $"{Text(r, "Caption")} {Text(r, "Version")}"))),
            Query("SELECT Manufacturer, Model FROM Win32_ComputerSystem", rows => JoinDistinct(rows.Select(r => $"{Text(r, "Manufacturer")} {Text(r, "Model")}"))));
        var (ip, speed) = ReadNetwork();

        return new SystemInfoSnapshot
        {
            CpuPercent = ReadCpuPercent(),
            RamPercent = ReadRamPercent(),
            GpuPercent = ReadGpuPercent(),
            DiskPercent = ReadDiskPercent(),
            Cpu = hw.Cpu,
            Gpu = hw.Gpu,
            Ram = hw.Ram,
            Motherboard = hw.Board,
            Os = hw.Os,
            Oem = hw.Oem,
            Monitor = ReadMonitor(),
            LocalIp = ip,
            LinkSpeed = speed
        };
    }

    private double ReadCpuPercent()
    {
        try
        {
            if (!GetSystemTimes(out long idle, out long kernel, out long user))
            {
                return 0;
            }

            // Kernel time includes idle time, so kernel + user is all time passed.
            long total = kernel + user;
            long idleDelta = idle - _lastIdle;
            long totalDelta = total - _lastTotal;
            bool first = _lastTotal == 0;
            _lastIdle = idle;
            _lastTotal = total;
            return first || totalDelta <= 0 ? 0 : Math.Clamp(100.0 * (totalDelta - idleDelta) / totalDelta, 0, 100);
        }
        catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException)
        {
            return 0;
        }
    }

    /// <summary>Share of physical memory in use.</summary>
    private static double ReadRamPercent()
    {
        try
        {
            var status = new MEMORYSTATUSEX { dwLength = (uint)Marshal.SizeOf<MEMORYSTATUSEX>() };
            return GlobalMemoryStatusEx(ref status) && status.ullTotalPhys > 0
                ? 100.0 * (status.ullTotalPhys - status.ullAvailPhys) / status.ullTotalPhys
                : 0;
        }
        catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException)
        {
            return 0;
        }
    }

    /// <summary>
    /// Sum of the 3D engine counters over all processes, capped at 100. Windows has these counters
    /// from Windows 10 1709 with a WDDM 2.x driver; anywhere else this reads 0 and the panel shows
    /// a dash.
    /// </summary>
    private static double ReadGpuPercent()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT UtilizationPercentage FROM Win32_PerfFormattedData_GPUPerformanceCounters_GPUEngine WHERE Name LIKE '%engtype_3D'");
            using var results = searcher.Get();
            double sum = results.Cast<ManagementBaseObject>().Sum(r => Convert.ToDouble(r["UtilizationPercentage"] ?? 0));
            return Math.Min(sum, 100);
        }
        catch
        {
            return 0;
        }
    }

    /// <summary>Share of the system drive (the one holding the Windows folder) in use.</summary>
    private static double ReadDiskPercent()
    {
        try
        {
            var drive = new DriveInfo(Path.GetPathRoot(Environment.SystemDirectory)!);
            return drive.TotalSize > 0 ? 100.0 * (drive.TotalSize - drive.TotalFreeSpace) / drive.TotalSize : 0;
        }
        catch
        {
            return 0;
        }
    }

    private string ReadMonitor()
    {
        try
        {
            var mode = _display.GetCurrentMode(null);
            return $"{mode.Width}×{mode.Height} @ {mode.RefreshHz} Hz";
        }
        catch
        {
            return Strings.SysInfo_Unknown;
        }
    }

    /// <summary>
    /// IPv4 address and link speed of the adapter that carries traffic: an Up, non-loopback,
    /// non-tunnel adapter with an IPv4 address, preferring one with a default gateway.
    /// </summary>
    private static (string Ip, string Speed) ReadNetwork()
    {
        try
        {
            var (nic, props) = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up &&
                            n.NetworkInterfaceType is not (NetworkInterfaceType.Loopback or NetworkInterfaceType.Tunnel))
                .Select(n => (Nic: n, Props: n.GetIPProperties()))
                .Where(x => x.Props.UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork))
                .OrderByDescending(x => x.Props.GatewayAddresses.Count > 0)
                .FirstOrDefault();
            if (nic is null)
            {
                return (Strings.SysInfo_Unknown, Strings.SysInfo_Unknown);
            }

            string ip = props.UnicastAddresses.First(a => a.Address.AddressFamily == AddressFamily.InterNetwork).Address.ToString();
            // Speed is in bits per second; 1_000_000_000 reads "1 Gbps", 100_000_000 "100 Mbps".
            double mbps = nic.Speed / 1_000_000.0;
            string speed = mbps <= 0 ? Strings.SysInfo_Unknown : mbps >= 1000 ? $"{mbps / 1000:0.##} Gbps" : $"{mbps:0.#} Mbps";
            return (ip, speed);
        }
        catch
        {
            return (Strings.SysInfo_Unknown, Strings.SysInfo_Unknown);
        }
    }

    /// <summary>
    /// Total size of all modules, then the type and speed of the first, e.g. "32 GB DDR5 6000 MHz".
    /// </summary>
    private static string DescribeRam(IReadOnlyList<ManagementBaseObject> rows)
    {
        if (rows.Count == 0)
        {
            return "";
        }

        double gb = rows.Sum(r => Convert.ToDouble(r["Capacity"] ?? 0)) / (1024.0 * 1024 * 1024);
        // SMBIOS memory type codes; other codes leave the type out.
        string type = Convert.ToInt32(rows[0]["SMBIOSMemoryType"] ?? 0) switch
        {
            18 => "DDR",
            19 => "DDR2",
            24 => "DDR3",
            26 => "DDR4",
            34 => "DDR5",
            _ => ""
        };
        string speed = Text(rows[0], "Speed") is { Length: > 0 } mhz ? $"{mhz} MHz" : "";
        return string.Join(" ", new[] { $"{gb:0.#} GB", type, speed }.Where(p => p.Length > 0));
    }

    /// <summary>
    /// Runs a fixed WQL query and describes its rows; a failed query or a blank description gives
    /// "Bilinmiyor".
    /// </summary>
    private static string Query(string wql, Func<IReadOnlyList<ManagementBaseObject>, string> describe)
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(wql);
            using var results = searcher.Get();
            string text = describe(results.Cast<ManagementBaseObject>().ToList()).Trim();
            return text.Length == 0 ? Strings.SysInfo_Unknown : text;
        }
        catch
        {
            return Strings.SysInfo_Unknown;
        }
    }

    private static string Text(ManagementBaseObject row, string property) => row[property]?.ToString()?.Trim() ?? "";

    private static string JoinDistinct(IEnumerable<string> values) =>
        string.Join(", ", values.Select(v => v.Trim()).Where(v => v.Length > 0).Distinct());

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool GetSystemTimes(out long idleTime, out long kernelTime, out long userTime);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX buffer);

    [StructLayout(LayoutKind.Sequential)]
    private struct MEMORYSTATUSEX
    {
        public uint dwLength;
        public uint dwMemoryLoad;
        public ulong ullTotalPhys;
        public ulong ullAvailPhys;
        public ulong ullTotalPageFile;
        public ulong ullAvailPageFile;
        public ulong ullTotalVirtual;
        public ulong ullAvailVirtual;
        public ulong ullAvailExtendedVirtual;
    }
}
