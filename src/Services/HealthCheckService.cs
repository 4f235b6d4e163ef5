/*
 * Runs a fixed set of independent Windows health probes on a background thread and gathers their
 * results, each as an item with an id, a title, a detail text and an Ok, Attention or Unknown
 * status. The probes use installed-program entries, files, WMI queries, network interfaces, the
 * registry, services and, as a fallback, PowerShell. Most probes catch their own failures and
 * report Unknown instead of throwing. After the direct probes, two derived items are built from
 * the Secure Boot, TPM and virtualization items. Their statuses are then counted into a summary
 * line alongside a hardware description.
 */
using System.Management;
using System.Net.NetworkInformation;
using System.ServiceProcess;

namespace LandeBex.Services;

/// <summary>Bir kez okunan sağlık göstergeleri – okuyamıyorsa kendini bildirir.</summary>
public sealed class HealthCheckService
{
    /// <summary>
    /// Detail text used when a probe failed or returned nothing usable; it goes with Unknown
    /// status.
    /// </summary>
    private const string Unreadable = "Windows bu değeri okuyamadı (bilinmiyor).";
    /// <summary>
    /// Detail text for a component that was looked for and not found; it usually goes with
    /// Attention and is also returned by FormatService for a missing service.
    /// </summary>
    private const string Missing = "Eksik / bulunamadı";

    /// <summary>
    /// Used only by CheckMonitorRefresh, which is why that check is an instance method.
    /// </summary>
    private readonly DisplayRefreshService _display = new();
    private readonly SystemInfoService _sys = new();

    /// <summary>
    /// The token can only stop the work from starting; RunCore never checks it, so once the task is
    /// running the whole scan completes.
    /// </summary>
    public Task<HealthCheckReport> RunAsync(CancellationToken cancellationToken) =>
        Task.Run(() => RunCore(), cancellationToken);

    private HealthCheckReport RunCore()
    {
        var items = new List<HealthCheckItem>
        {
            CheckVcRedist(),
            CheckDotNet(),
            CheckDirectX(),
            CheckGpuDriver(),
            CheckNicDriver(),
            CheckNicLink(),
            CheckMonitorRefresh(),
            CheckRebootPending(),
            CheckWindowsLicense(),
            CheckPendingUpdatesHint(),
            CheckSystemFilesHint(),
            CheckVanguard(),
            CheckSecureBoot(),
            CheckTpm(),
            CheckVirtualization()
        };
        // The two derived items must be added after the list is built, because they look up the
        // "secureboot", "tpm" and "virt" items by id in it.
        items.Add(CheckFaceitReadiness(items));
        items.Add(CheckBiosConfigured(items));

        // The counts include the two derived items, so one Secure Boot problem can be counted up
        // to three times: its own item, "faceit" and "bios".
        int ok = items.Count(i => i.Status == HealthStatus.Ok);
        int warn = items.Count(i => i.Status == HealthStatus.Attention);
        int unknown = items.Count(i => i.Status == HealthStatus.Unknown);

        // Runs synchronously on the same background thread after all checks.
        var sys = _sys.Capture();
        string systemSummary =
            $"İşlemci: {sys.Cpu}\nEkran kartı: {sys.Gpu}\nBellek: {sys.Ram}\nİşletim sistemi: {sys.Os}\nAnakart: {sys.Motherboard}";

        return new HealthCheckReport
        {
            Items = items,
            Summary = string.Format("Özet: {0} tamam · {1} dikkat · {2} bilinmiyor", ok, warn, unknown),
            SystemSummary = systemSummary
        };
    }

    private static HealthCheckItem CheckVcRedist()
    {
        // Any of these uninstall display names satisfies the check; a missing runtime gives
        // Attention, not Unknown.
        bool installed = ProgramInstallService.IsUninstallEntryPresent(
            "Microsoft Visual C++ 2015-2022 Redistributable (x64)",
            "Microsoft Visual C++ 2017 Redistributable (x64)",
            "Microsoft Visual C++ 2019 Redistributable (x64)",
            "Microsoft Visual C++ 2022 Redistributable (x64)");
        return Item("vc", "Visual C++ Redistributable", installed ? "Kurulu" : Missing, installed ? HealthStatus.Ok : HealthStatus.Attention);
    }

    private static HealthCheckItem CheckDotNet()
    {
        bool desktop = ProgramInstallService.IsUninstallEntryPresent(
            "Microsoft Windows Desktop Runtime - 8",
            "Microsoft Windows Desktop Runtime - 9");
        // Oturum .exe'i değil; makinede Windows Desktop çalışma ortamı var mı?
        string shared = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
            "dotnet", "shared", "Microsoft.WindowsDesktop.App");
        // The folder is searched only when no uninstall entry matched; any subfolder there counts
        // as installed, whatever version it names.
        if (!desktop && Directory.Exists(shared))
        {
            desktop = Directory.EnumerateDirectories(shared).Any();
        }

        return Item("dotnet", ".NET Desktop Runtime", desktop ? "Kurulu" : Missing, desktop ? HealthStatus.Ok : HealthStatus.Attention);
    }

    private static HealthCheckItem CheckDirectX()
    {
        // Only the presence of the file in the system directory is tested; no version is read.
        bool d3d = File.Exists(Path.Combine(Environment.SystemDirectory, "d3d11.dll"));
        return Item("directx", "DirectX", d3d ? "d3d11.dll mevcut" : Missing, d3d ? HealthStatus.Ok : HealthStatus.Attention);
    }

    private static HealthCheckItem CheckGpuDriver()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT Name, DriverVersion, Status FROM Win32_VideoController");
            foreach (ManagementObject mo in searcher.Get())
            {
                string name = mo["Name"]?.ToString() ?? "";
                // Adapters whose name contains "Microsoft Basic" are skipped, so a machine left
                // with only those falls through to the Missing result.
                if (name.Contains("Microsoft Basic", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // The first remaining adapter decides the result, even if other GPUs follow; its
                // Status must equal "OK" (any case) for Ok.
                string ver = mo["DriverVersion"]?.ToString() ?? "?";
                bool ok = (mo["Status"]?.ToString() ?? "").Equals("OK", StringComparison.OrdinalIgnoreCase);
                return Item("gpu-driver", "GPU sürücüsü", name + " — " + ver, ok ? HealthStatus.Ok : HealthStatus.Attention);
            }
        }
        catch
        {
            return Item("gpu-driver", "GPU sürücüsü", Unreadable, HealthStatus.Unknown);
        }

        return Item("gpu-driver", "GPU sürücüsü", Missing, HealthStatus.Attention);
    }

    private static HealthCheckItem CheckNicDriver()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT Name, DriverVersion, Status, NetEnabled FROM Win32_NetworkAdapter WHERE PhysicalAdapter=True");
            foreach (ManagementObject mo in searcher.Get())
            {
                object netEnabled = mo["NetEnabled"];
                // A null or false NetEnabled skips the adapter, so only the first physical adapter
                // that is enabled is judged.
                if (netEnabled is not bool b || !b)
                {
                    continue;
                }

                string name = mo["Name"]?.ToString() ?? "NIC";
                string ver = mo["DriverVersion"]?.ToString() ?? "?";
                bool ok = string.Equals(mo["Status"]?.ToString(), "OK", StringComparison.OrdinalIgnoreCase);
                return Item("nic-driver", "Ağ sürücüsü", name + " — " + ver, ok ? HealthStatus.Ok : HealthStatus.Attention);
            }
        }
        catch
        {
            return Item("nic-driver", "Ağ sürücüsü", Unreadable, HealthStatus.Unknown);
        }

        return Item("nic-driver", "Ağ sürücüsü", Missing, HealthStatus.Attention);
    }

    private static HealthCheckItem CheckNicLink()
    {
        try
        {
            long bestSpeed = 0;
            string bestName = null;
            // Finds the fastest interface that is Up and is not loopback or tunnel; on equal
            // speeds the first one seen is kept.
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up ||
                    nic.NetworkInterfaceType is NetworkInterfaceType.Loopback or NetworkInterfaceType.Tunnel)
                {
                    continue;
                }

                if (nic.Speed > bestSpeed)
                {
                    bestSpeed = nic.Speed;
                    bestName = nic.Name;
                }
            }

            // Since bestSpeed starts at 0, interfaces reporting 0 or negative speed are never
            // chosen, and finding only such interfaces counts as no active link.
            if (bestSpeed <= 0)
            {
                return Item("nic-link", "Ağ bağlantı hızı", "Aktif bağlantı yok", HealthStatus.Attention);
            }

            double mbps = bestSpeed / 1_000_000.0;
            // Example: Speed 2,500,000,000 gives 2500 Mbps, shown as "2.5 Gbps" in the current
            // culture's number format; 100,000,000 gives "100 Mbps" and Ok, while 10 Mbps gives
            // Attention.
            string label = mbps >= 1000 ? $"{mbps / 1000.0:0.##} Gbps" : $"{mbps:0.#} Mbps";
            return Item("nic-link", "Ağ bağlantı hızı", $"{bestName}: {label}",
                mbps >= 100 ? HealthStatus.Ok : HealthStatus.Attention);
        }
        catch
        {
            return Item("nic-link", "Ağ bağlantı hızı", Unreadable, HealthStatus.Unknown);
        }
    }

    private HealthCheckItem CheckMonitorRefresh()
    {
        try
        {
            var current = _display.GetCurrentMode(null);
            var supported = _display.ListSupportedRefreshRates(null);
            // DefaultIfEmpty keeps Max from throwing on an empty list; max then equals the current
            // rate and the check passes.
            int max = supported.DefaultIfEmpty(current.RefreshHz).Max();
            string summary = $"Şu an {current.RefreshHz} Hz (maks {max} Hz) — {current.Width}×{current.Height}";
            // A gap of at most 1 Hz still passes: current 143 with max 144 is Ok, while 60 with
            // max 144 is Attention.
            bool ok = current.RefreshHz >= max || max - current.RefreshHz <= 1;
            return Item("monitor-hz", "Monitör yenileme hızı", summary, ok ? HealthStatus.Ok : HealthStatus.Attention);
        }
        catch
        {
            return Item("monitor-hz", "Monitör yenileme hızı", Unreadable, HealthStatus.Unknown);
        }
    }

    private static HealthCheckItem CheckRebootPending()
    {
        try
        {
            // Any one of the three registry markers means a reboot is pending; the checks
            // short-circuit, so later ones are skipped once one is found.
            bool pending =
                KeyExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\RebootPending") ||
                KeyExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired") ||
                ValueExists(@"SYSTEM\CurrentControlSet\Control\Session Manager", "PendingFileRenameOperations");

            return Item("reboot", "Yeniden başlatma bekleniyor", pending ? "Evet — yeniden başlatma bekleniyor" : "Hayır",
                pending ? HealthStatus.Attention : HealthStatus.Ok);
        }
        catch
        {
            return Item("reboot", "Yeniden başlatma bekleniyor", Unreadable, HealthStatus.Unknown);
        }
    }

    private static HealthCheckItem CheckWindowsLicense()
    {
        try
        {
            // SoftwareLicensingProduct: OS ürünü, LicenseStatus=1 -> Licensed.
            using var searcher = new ManagementObjectSearcher(
                "SELECT LicenseStatus FROM SoftwareLicensingProduct WHERE PartialProductKey IS NOT NULL AND " +
                "ApplicationID='55c92734-d682-4d71-983e-d6ec3f16059f'");
            foreach (ManagementObject mo in searcher.Get())
            {
                // A null LicenseStatus becomes -1, shown as "Durum kodu: -1" with Attention. Only
                // the first matching product is judged.
                int status = Convert.ToInt32(mo["LicenseStatus"] ?? -1);
                bool licensed = status == 1;
                string label = licensed ? "Lisanslı" : $"Durum kodu: {status}";
                return Item("license", "Windows lisansı", label, licensed ? HealthStatus.Ok : HealthStatus.Attention);
            }
        }
        catch
        {
            return Item("license", "Windows lisansı", Unreadable, HealthStatus.Unknown);
        }

        // No matching product is reported as Unknown, unlike the GPU and NIC checks, which report
        // Missing.
        return Item("license", "Windows lisansı", Unreadable, HealthStatus.Unknown);
    }

    private static HealthCheckItem CheckPendingUpdatesHint()
    {
        try
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "SoftwareDistribution", "Download");
            // Any file or folder in the download folder is read as a hint of pending updates; a
            // missing folder counts as Ok.
            bool hasDownloads = Directory.Exists(path) && Directory.EnumerateFileSystemEntries(path).Any();
            return Item("updates", "Bekleyen güncellemeler",
                hasDownloads ? "İndirme klasöründe içerik var (kontrol edin)" : "Belirgin bekleyen indirme yok",
                hasDownloads ? HealthStatus.Attention : HealthStatus.Ok);
        }
        catch
        {
            return Item("updates", "Bekleyen güncellemeler", Unreadable, HealthStatus.Unknown);
        }
    }

    private static HealthCheckItem CheckSystemFilesHint()
    {
        try
        {
            string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Logs", "CBS", "CBS.log");
            if (!File.Exists(log))
            {
                // Without the log there is nothing to judge, so this gives Unknown rather than Ok.
                return Item("sfc", "Sistem dosyaları (CBS)", "CBS günlüğü yok", HealthStatus.Unknown);
            }

            using var fs = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            // Only the last 64 KiB are read; for a shorter file the seek goes to the start and the
            // whole file is read.
            int read = (int)Math.Min(fs.Length, 65536);
            fs.Seek(-read, SeekOrigin.End);
            var buf = new byte[read];
            fs.Read(buf, 0, read);
            string text = System.Text.Encoding.UTF8.GetString(buf);
            // The word "Corruption" anywhere in that tail, in any case, is enough for Attention.
            bool bad = text.Contains("Corruption", StringComparison.OrdinalIgnoreCase);
            return Item("sfc", "Sistem dosyaları (CBS)", bad ? "CBS günlüğünde bozulma / onarım uyarısı" : "Son CBS günlüğünde bozulma işareti yok",
                bad ? HealthStatus.Attention : HealthStatus.Ok);
        }
        catch
        {
            return Item("sfc", "Sistem dosyaları (CBS)", Unreadable, HealthStatus.Unknown);
        }
    }

    private static HealthCheckItem CheckVanguard()
    {
        try
        {
            // FindService returns null on an enumeration error as well, so a failed service lookup
            // looks the same as services not installed.
            var vgc = FindService("vgc");
            var vgk = FindService("vgk");
            if (vgc is null && vgk is null)
            {
                return Item("vanguard", "Valorant Vanguard (vgc/vgk)", "Vanguard servisleri yok", HealthStatus.Attention);
            }

            // Only a running vgc gives Ok; vgk's state is shown in the detail text but does not
            // affect the status.
            bool ok = vgc is not null && vgc.Status == ServiceControllerStatus.Running;
            return Item("vanguard", "Valorant Vanguard (vgc/vgk)", $"vgc: {FormatService(vgc)} · vgk: {FormatService(vgk)}",
                ok ? HealthStatus.Ok : HealthStatus.Attention);
        }
        catch
        {
            return Item("vanguard", "Valorant Vanguard (vgc/vgk)", Unreadable, HealthStatus.Unknown);
        }
    }

    private static HealthCheckItem CheckSecureBoot()
    {
        try
        {
            using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                @"SYSTEM\CurrentControlSet\Control\SecureBoot\State");
            object v = key?.GetValue("UEFISecureBootEnabled");
            // Only an integer value is judged here; a missing key, a missing value or another
            // value type falls through to the PowerShell probe.
            if (v is int i)
            {
                bool enabled = i != 0;
                return Item("secureboot", "Secure Boot", enabled ? "Açık" : "Kapalı",
                    enabled ? HealthStatus.Ok : HealthStatus.Attention);
            }
        }
        catch
        {
            // fall back
        }

        try
        {
            // The script maps Confirm-SecureBootUEFI's result to exit code 0 (on) or 2 (off), and
            // the switch below reads those codes.
            var psi = new System.Diagnostics.ProcessStartInfo
            {
                FileName = "powershell.exe",
                Arguments = "-NoProfile -Command \"if (Confirm-SecureBootUEFI) { exit 0 } else { exit 2 }\"",
                UseShellExecute = false,
                CreateNoWindow = true
            };
            using var p = System.Diagnostics.Process.Start(psi);
            if (p is null)
            {
                return Item("secureboot", "Secure Boot", Unreadable, HealthStatus.Unknown);
            }

            // Waits at most 8 seconds so a stuck PowerShell cannot hold the scan indefinitely; a
            // PowerShell still running then is ended.
            if (!p.WaitForExit(8000))
            {
                p.Kill(entireProcessTree: true);
                return Item("secureboot", "Secure Boot", Unreadable, HealthStatus.Unknown);
            }
            // Any exit code other than 0 or 2 maps to Unknown.
            return p.ExitCode switch
            {
                0 => Item("secureboot", "Secure Boot", "Açık", HealthStatus.Ok),
                2 => Item("secureboot", "Secure Boot", "Kapalı", HealthStatus.Attention),
                _ => Item("secureboot", "Secure Boot", Unreadable, HealthStatus.Unknown)
            };
        }
        catch
        {
            return Item("secureboot", "Secure Boot", Unreadable, HealthStatus.Unknown);
        }
    }

    private static HealthCheckItem CheckTpm()
    {
        try
        {
            // Queries the TPM class in its own WMI namespace; a failed query gives Unknown, while
            // an empty result falls through to "TPM bulunamadı" with Attention.
            using var searcher = new ManagementObjectSearcher(
                @"root\CIMV2\Security\MicrosoftTpm",
                "SELECT IsEnabled_InitialValue, IsActivated_InitialValue, SpecVersion FROM Win32_Tpm");
            foreach (ManagementObject mo in searcher.Get())
            {
                // A non-bool or null value counts as false, so both flags must be present and true
                // for Ok.
                bool enabled = mo["IsEnabled_InitialValue"] is bool e && e;
                bool activated = mo["IsActivated_InitialValue"] is bool a && a;
                string spec = mo["SpecVersion"]?.ToString() ?? "?";
                bool ok = enabled && activated;
                return Item("tpm", "TPM",
                    ok ? string.Format("TPM etkin (sürüm {0})", spec) : string.Format("TPM var ama kapalı/etkin değil ({0})", spec),
                    ok ? HealthStatus.Ok : HealthStatus.Attention);
            }
        }
        catch
        {
            return Item("tpm", "TPM", Unreadable, HealthStatus.Unknown);
        }

        return Item("tpm", "TPM", "TPM bulunamadı", HealthStatus.Attention);
    }

    private static HealthCheckItem CheckVirtualization()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT VirtualizationFirmwareEnabled, VMMonitorModeExtensions FROM Win32_Processor");
            foreach (ManagementObject mo in searcher.Get())
            {
                // Only the first processor instance is read. If it reports neither property, the
                // loop breaks and the result is Unknown.
                bool? fw = mo["VirtualizationFirmwareEnabled"] as bool?;
                bool? mon = mo["VMMonitorModeExtensions"] as bool?;
                if (!fw.HasValue && !mon.HasValue)
                {
                    break;
                }

                // Either flag true is enough: fw false with mon true still gives "Açık" and Ok.
                bool any = fw == true || mon == true;
                return Item("virt", "Sanallaştırma (VT-x / SVM)", any ? "Açık" : "Kapalı", any ? HealthStatus.Ok : HealthStatus.Attention);
            }
        }
        catch
        {
            // fall through to unknown
        }

        return Item("virt", "Sanallaştırma (VT-x / SVM)", Unreadable, HealthStatus.Unknown);
    }

    /// <summary>
    /// Needs both the Secure Boot and TPM items to be Ok; the virtualization item only adds text
    /// and shows "Bilinmiyor" when absent. Any Unknown among the two required items gives
    /// Attention, not Unknown.
    /// </summary>
    private static HealthCheckItem CheckFaceitReadiness(List<HealthCheckItem> soFar)
    {
        var secure = soFar.FirstOrDefault(i => i.Id == "secureboot");
        var tpm = soFar.FirstOrDefault(i => i.Id == "tpm");
        var virt = soFar.FirstOrDefault(i => i.Id == "virt");

        if (secure is null || tpm is null)
        {
            return Item("faceit", "Faceit hazırlığı", Unreadable, HealthStatus.Unknown);
        }

        bool ok = secure.Status == HealthStatus.Ok && tpm.Status == HealthStatus.Ok;
        string detail = $"Secure Boot {secure.StatusLabel} · TPM {tpm.StatusLabel} · VT-x/SVM {virt?.StatusLabel ?? "Bilinmiyor"}";
        return Item("faceit", "Faceit hazırlığı", detail, ok ? HealthStatus.Ok : HealthStatus.Attention);
    }

    private static HealthCheckItem CheckBiosConfigured(List<HealthCheckItem> soFar)
    {
        var secure = soFar.FirstOrDefault(i => i.Id == "secureboot");
        var tpm = soFar.FirstOrDefault(i => i.Id == "tpm");
        var virt = soFar.FirstOrDefault(i => i.Id == "virt");

        // Unknown is returned only when all three items are Unknown; a mix is summarised below
        // instead.
        if (secure?.Status == HealthStatus.Unknown && tpm?.Status == HealthStatus.Unknown && virt?.Status == HealthStatus.Unknown)
        {
            return Item("bios", "BIOS ayarı yapılmış mı", Unreadable, HealthStatus.Unknown);
        }

        var parts = new List<string>();
        if (secure is not null) parts.Add("Secure Boot: " + secure.StatusLabel);
        if (tpm is not null) parts.Add("TPM: " + tpm.StatusLabel);
        if (virt is not null) parts.Add("VT-x/SVM: " + virt.StatusLabel);

        bool anyAttention = new[] { secure, tpm, virt }.Any(i => i?.Status == HealthStatus.Attention);
        bool anyUnknown = new[] { secure, tpm, virt }.Any(i => i?.Status == HealthStatus.Unknown);
        // Attention wins over Unknown, which wins over Ok. For example, Ok, Attention, Unknown
        // gives Attention, and Ok, Ok, Unknown gives Unknown.
        var status = anyAttention ? HealthStatus.Attention : anyUnknown ? HealthStatus.Unknown : HealthStatus.Ok;
        return Item("bios", "BIOS ayarı yapılmış mı", string.Join(" · ", parts), status);
    }

    private static ServiceController FindService(string name)
    {
        try
        {
            // The name match ignores case; any error while listing services becomes null.
            return ServiceController.GetServices().FirstOrDefault(s => s.ServiceName.Equals(name, StringComparison.OrdinalIgnoreCase));
        }
        catch
        {
            return null;
        }
    }

    private static string FormatService(ServiceController sc)
    {
        if (sc is null)
        {
            return Missing;
        }

        try
        {
            // Reading Status queries the service again and can throw, for example if the service
            // was removed after lookup; that case yields "Bilinmiyor".
            return sc.Status.ToString();
        }
        catch
        {
            return "Bilinmiyor";
        }
    }

    /// <summary>
    /// Opens keys under HKEY_LOCAL_MACHINE; exceptions are not caught here and reach the caller's
    /// catch.
    /// </summary>
    private static bool KeyExists(string subKey)
    {
        using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKey);
        return key is not null;
    }

    private static bool ValueExists(string subKey, string valueName)
    {
        using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKey);
        // True only when both the key and the named value exist; any non-null value counts,
        // whatever its content.
        return key?.GetValue(valueName) is not null;
    }

    /// <summary>
    /// Every check builds its result through this, so the id strings passed in are the ones the
    /// derived checks search for.
    /// </summary>
    private static HealthCheckItem Item(string id, string title, string detail, HealthStatus status) =>
        new()
        {
            Id = id,
            Title = title,
            Detail = detail,
            Status = status
        };
}
