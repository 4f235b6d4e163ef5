/*
 * Describes the crash and stutter diagnostics category for navigation and page headers, and keeps
 * the diagnostics and history services it was constructed with. It contributes no tweaks or
 * program actions. Its internal properties are how code in the same assembly reaches those two
 * services through this module.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Diagnostics;

public sealed class DiagnosticsModule : ICategoryModule
{
    public DiagnosticsModule(CrashDiagnosticsService diagnostics, OperationHistoryService history)
    {
        Diagnostics = diagnostics;
        History = history;
    }

    internal CrashDiagnosticsService Diagnostics { get; }

    internal OperationHistoryService History { get; }

    public string Id => "diagnostics";

    public string NavTitle => "Çökme / Kasma";

    public string NavIconGlyph => "\uE9D5";

    public string PageTitle => "Çökme / Kasma Teşhisi";

    public string PageSubtitle => "Olay Görüntüleyici + minidump özeti ve kısa stres testi.";

    public bool IsImplemented => true;

    public string? ComingSoonLabel => null;

    public IReadOnlyList<ITweak> Tweaks { get; } = Array.Empty<ITweak>();

    public IReadOnlyList<IProgramAction> ProgramActions { get; } = Array.Empty<IProgramAction>();
}
