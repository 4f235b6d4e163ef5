/*
 * Describes the system health check category and keeps the health-check and history services it
 * was given at construction. Those services are reachable only inside the assembly, through
 * internal properties. Navigation and page text are constants, and the tweak and program-action
 * lists are always empty.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Health;

public sealed class HealthModule : ICategoryModule
{
    public HealthModule(HealthCheckService health, OperationHistoryService history)
    {
        Health = health;
        History = history;
    }

    internal HealthCheckService Health { get; }

    internal OperationHistoryService History { get; }

    public string Id => "health";

    public string NavTitle => "Sağlık Kontrolü";

    public string NavIconGlyph => "\uE995";

    public string PageTitle => "Sistem sağlık kontrolü";

    public string PageSubtitle => "CCBoot tarzı kontrol listesi — yeşil tamam, turuncu dikkat. Oyun / güvenlik paneli dahil.";

    public bool IsImplemented => true;

    public string? ComingSoonLabel => null;

    public IReadOnlyList<ITweak> Tweaks { get; } = Array.Empty<ITweak>();

    public IReadOnlyList<IProgramAction> ProgramActions { get; } = Array.Empty<IProgramAction>();
}
