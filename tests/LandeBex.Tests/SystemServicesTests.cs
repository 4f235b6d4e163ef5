/*
 * Exercises the app's system services against the machine the tests run on, through the shared
 * AppServices instances and the real registry. Each test that writes registry values removes them
 * in a finally block, so one run does not leave state behind for the next. The assertions expect
 * tools such as WMI, netsh and Explorer to be unavailable, so they check failure reporting and
 * Unknown states rather than real changes.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using LandeBex.Resources;
using LandeBex.Services;
using LandeBex.ViewModels;
using Microsoft.Win32;
using Xunit;

namespace LandeBex.Tests;

public sealed class SystemServicesTests
{
    /// <summary>
    /// Hive-relative paths; the hive is chosen at each call.
    /// </summary>
    private const string SecureBootKey = @"SYSTEM\CurrentControlSet\Control\SecureBoot";
    private const string WindowsUpdateKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate";
    private const string ExplorerAdvanced = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";

    [Fact]
    public async Task HealthCheckReadsRegistryItemsAndDerivesFaceitAndBios()
    {
        var registry = AppServices.Registry;
        // A value of 1 is what makes the secureboot item report Ok below.
        registry.WriteDword(RegistryHive.LocalMachine, SecureBootKey + @"\State", "UEFISecureBootEnabled", 1);
        // Only the key's presence matters here: the test expects the key, holding just an empty
        // default value, to turn the reboot item into Attention.
        registry.EnsureEmptyDefaultValue(RegistryHive.LocalMachine, WindowsUpdateKey + @"\Auto Update\RebootRequired");
        try
        {
            var report = await AppServices.Health.RunAsync(CancellationToken.None);
            // Single throws if an id is missing or appears twice, so this also checks that each
            // item id is unique.
            HealthStatus StatusOf(string id) => report.Items.Single(i => i.Id == id).Status;

            Assert.Equal(HealthStatus.Attention, StatusOf("reboot"));
            Assert.Equal(HealthStatus.Ok, StatusOf("secureboot"));
            // WMI is absent here, so TPM and virtualization are Unknown: Faceit needs TPM Ok, and
            // BIOS has no Attention item left, only Unknown ones.
            Assert.Equal(HealthStatus.Unknown, StatusOf("tpm"));
            Assert.Equal(HealthStatus.Attention, StatusOf("faceit"));
            Assert.Equal(HealthStatus.Unknown, StatusOf("bios"));
        }
        finally
        {
            // Whole trees are removed, including the SecureBoot and WindowsUpdate keys themselves,
            // not just the subkeys written above.
            registry.DeleteSubKeyTree(RegistryHive.LocalMachine, SecureBootKey);
            registry.DeleteSubKeyTree(RegistryHive.LocalMachine, WindowsUpdateKey);
        }
    }

    [Fact]
    public void DnsLabelsAndCurrentDescriptionNameActiveAdapters()
    {
        Assert.Equal(Strings.Dns_Auto, DnsPresetService.LabelFor(DnsPresetKind.Automatic));
        Assert.Equal(Strings.Dns_Google, DnsPresetService.LabelFor(DnsPresetKind.Google));
        Assert.Equal(Strings.Dns_OpenDns, DnsPresetService.LabelFor(DnsPresetKind.OpenDns));
        Assert.Equal(Strings.Dns_Yandex, DnsPresetService.LabelFor(DnsPresetKind.Yandex));

        string text = AppServices.Dns.DescribeCurrent();
        // Same selection the description is expected to cover: adapters that are up and are
        // Ethernet or Wi-Fi.
        var active = NetworkInterface.GetAllNetworkInterfaces().Where(n =>
            n.OperationalStatus == OperationalStatus.Up &&
            n.NetworkInterfaceType is NetworkInterfaceType.Ethernet or NetworkInterfaceType.Wireless80211).ToList();
        Assert.False(string.IsNullOrWhiteSpace(text));
        // With no active adapter the loop is skipped, and only the non-empty text is checked.
        foreach (var nic in active)
        {
            Assert.Contains(nic.Name + ":", text);
            // Only IPv4 DNS servers have to appear in the description.
            foreach (var dns in nic.GetIPProperties().DnsAddresses.Where(a => a.AddressFamily == AddressFamily.InterNetwork))
            {
                Assert.Contains(dns.ToString(), text);
            }
        }
    }

    [Fact]
    public async Task DnsApplyReportsFailureWhenNetshCannotRun()
    {
        // netsh is absent here (and without an active adapter nothing can be set either): the
        // panel must get an exception with the failure text, not a silent success.
        var ex = await Assert.ThrowsAsync<InvalidOperationException>(
            () => AppServices.Dns.ApplyAsync(DnsPresetKind.Google, CancellationToken.None));
        // StartsWith allows details to follow the localized failure prefix.
        Assert.StartsWith(Strings.Dns_Failed, ex.Message);
    }

    [Fact]
    public void SystemInfoCaptureFillsEveryFieldWithinRange()
    {
        var service = new SystemInfoService();
        // The first result is discarded; every assertion runs on the second snapshot.
        service.Capture();
        var snapshot = service.Capture();

        foreach (double percent in new[] { snapshot.CpuPercent, snapshot.RamPercent, snapshot.GpuPercent, snapshot.DiskPercent })
        {
            Assert.InRange(percent, 0, 100);
        }

        foreach (string text in new[] { snapshot.Cpu, snapshot.Gpu, snapshot.Ram, snapshot.Motherboard, snapshot.Os, snapshot.Monitor, snapshot.LocalIp, snapshot.LinkSpeed, snapshot.Oem })
        {
            Assert.False(string.IsNullOrWhiteSpace(text));
        }

        // Parse throws on any other text, which fails the test just as a non-IPv4 address would.
        Assert.True(snapshot.LocalIp == Strings.SysInfo_Unknown ||
                    IPAddress.Parse(snapshot.LocalIp).AddressFamily == AddressFamily.InterNetwork);
    }

    [Fact]
    public void TweakToggleSucceedsWhenExplorerRestartFails()
    {
        var module = AppServices.Categories.GetById("desktop-appearance")!;
        // Only the tweak's view model is driven, as the page would drive it.
        var tweak = new CategoryPageViewModel(module).TweakViewModels.Single(t => t.Id == "desktop.show-file-extensions");
        try
        {
            // Explorer cannot be restarted here; the written setting must still count as applied.
            Assert.Null(tweak.Toggle(true));
            Assert.True(tweak.IsEnabled);
            // HideFileExt 0 means extensions are shown; the value must exist for .Value to be
            // read.
            Assert.Equal(0, AppServices.Registry.ReadDword(RegistryHive.CurrentUser, ExplorerAdvanced, "HideFileExt").Value);
        }
        finally
        {
            // Only the value is deleted, and the Advanced key stays in place.
            AppServices.Registry.DeleteValue(RegistryHive.CurrentUser, ExplorerAdvanced, "HideFileExt");
        }
    }

    [Fact]
    public void WallpaperStepFailsWithMessageWhenItCannotApply()
    {
        // Either the bundled file is missing or user32 is: the step reports why instead of throwing.
        Assert.False(WallpaperService.ApplyPrimary(out string message));
        Assert.False(string.IsNullOrWhiteSpace(message));
    }
}
