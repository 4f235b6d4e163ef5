/*
 * Describes the network category: it keeps the DNS preset and history services for internal use
 * and offers a single tweak. The registry and Explorer-restart services are not stored here. They
 * are passed straight to the share context-menu tweak built in the constructor.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Network;

public sealed class NetworkModule : ICategoryModule
{
    public NetworkModule(
        DnsPresetService dns,
        OperationHistoryService history,
        RegistryPolicyService registry,
        ExplorerRestartService explorer)
    {
        Dns = dns;
        History = history;
        Tweaks = [new NetworkShareContextMenuTweak(registry, explorer)];
    }

    internal DnsPresetService Dns { get; }

    internal OperationHistoryService History { get; }

    public string Id => "network";

    public string NavTitle => "Ağ";

    public string NavIconGlyph => "\uE968";

    public string PageTitle => "Ağ";

    public string PageSubtitle => "Wi‑Fi ve Ethernet için hızlı DNS seçimi.";

    public bool IsImplemented => true;

    public string? ComingSoonLabel => null;

    public IReadOnlyList<ITweak> Tweaks { get; }

    public IReadOnlyList<IProgramAction> ProgramActions { get; } = Array.Empty<IProgramAction>();
}
