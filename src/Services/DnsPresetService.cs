using System.Net.NetworkInformation;
using System.Net.Sockets;
using LandeBex.Resources;

namespace LandeBex.Services;

/// <summary>
/// Switches the DNS servers of the active Wi‑Fi and Ethernet adapters between the presets the DNS
/// panel lists, and describes what those adapters use now.
/// </summary>
public sealed class DnsPresetService
{
    /// <summary>
    /// Sets the preset on every active (Up) Wi‑Fi and Ethernet adapter with netsh: the first server
    /// as primary, the second at index 2. Automatic hands the adapter back to DHCP, which restores
    /// the DNS its network gives it. Throws InvalidOperationException when there is no such adapter
    /// or a netsh command cannot start or exits with a non-zero code; adapters handled before the
    /// failure keep the new servers.
    /// </summary>
    public async Task ApplyAsync(DnsPresetKind kind, CancellationToken cancellationToken)
    {
        var servers = ServersFor(kind);
        var adapters = ActiveAdapters().Select(n => n.Name).ToList();
        if (adapters.Count == 0)
        {
            throw new InvalidOperationException($"{Strings.Dns_Failed} Etkin Wi‑Fi veya Ethernet bağdaştırıcısı yok.");
        }

        foreach (var name in adapters)
        {
            if (servers is null)
            {
                await RunNetshAsync(name, $"interface ipv4 set dnsservers name=\"{name}\" source=dhcp", cancellationToken).ConfigureAwait(false);
                continue;
            }

            await RunNetshAsync(name, $"interface ipv4 set dnsservers name=\"{name}\" static {servers.Value.Primary} primary", cancellationToken).ConfigureAwait(false);
            await RunNetshAsync(name, $"interface ipv4 add dnsservers name=\"{name}\" {servers.Value.Secondary} index=2", cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// One "adapter: servers" part per active Wi‑Fi and Ethernet adapter, joined with " · ", for
    /// example "Wi-Fi: 8.8.8.8, 8.8.4.4". Only IPv4 servers are listed, since the presets are IPv4.
    /// </summary>
    public string DescribeCurrent()
    {
        try
        {
            var parts = ActiveAdapters().Select(nic =>
            {
                var servers = nic.GetIPProperties().DnsAddresses
                    .Where(a => a.AddressFamily == AddressFamily.InterNetwork)
                    .Select(a => a.ToString())
                    .ToList();
                return $"{nic.Name}: {(servers.Count == 0 ? "DNS sunucusu yok" : string.Join(", ", servers))}";
            }).ToList();
            return parts.Count == 0 ? "Etkin Wi‑Fi / Ethernet bağdaştırıcısı yok" : string.Join(" · ", parts);
        }
        catch (NetworkInformationException)
        {
            // The panel shows this text as it is when binding, so a failed read must not throw.
            return Strings.SysInfo_Unknown;
        }
    }

    /// <summary>The Dns_* label of Strings for the preset.</summary>
    public static string LabelFor(DnsPresetKind kind) => kind switch
    {
        DnsPresetKind.Automatic => Strings.Dns_Auto,
        DnsPresetKind.Google => Strings.Dns_Google,
        DnsPresetKind.OpenDns => Strings.Dns_OpenDns,
        DnsPresetKind.Yandex => Strings.Dns_Yandex,
        _ => throw new ArgumentOutOfRangeException(nameof(kind))
    };

    /// <summary>Null for Automatic, which has no fixed servers.</summary>
    private static (string Primary, string Secondary)? ServersFor(DnsPresetKind kind) => kind switch
    {
        DnsPresetKind.Automatic => null,
        DnsPresetKind.Google => ("8.8.8.8", "8.8.4.4"),
        DnsPresetKind.OpenDns => ("208.67.222.222", "208.67.220.220"),
        DnsPresetKind.Yandex => ("77.88.8.8", "77.88.8.1"),
        _ => throw new ArgumentOutOfRangeException(nameof(kind))
    };

    private static IEnumerable<NetworkInterface> ActiveAdapters() =>
        NetworkInterface.GetAllNetworkInterfaces().Where(n =>
            n.OperationalStatus == OperationalStatus.Up &&
            n.NetworkInterfaceType is NetworkInterfaceType.Wireless80211 or NetworkInterfaceType.Ethernet);

    /// <summary>
    /// Runs one netsh command and turns a start failure or a non-zero exit code into an
    /// InvalidOperationException naming the adapter. Cancellation passes through unchanged.
    /// </summary>
    private static async Task RunNetshAsync(string adapter, string arguments, CancellationToken cancellationToken)
    {
        int exitCode;
        try
        {
            exitCode = await AppServices.ProgramInstaller.RunProcessAsync("netsh", arguments, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            throw new InvalidOperationException($"{Strings.Dns_Failed} {adapter}: {ex.Message}", ex);
        }

        if (exitCode != 0)
        {
            throw new InvalidOperationException($"{Strings.Dns_Failed} {adapter}: netsh çıkış kodu {exitCode}.");
        }
    }
}
