/*
 * Describes the operation history category. It stores only the history service, exposed
 * internally, and returns constant titles along with empty tweak and program-action lists.
 */
using LandeBex.Core;

namespace LandeBex.Modules.History;

public sealed class HistoryModule : ICategoryModule
{
    public HistoryModule(OperationHistoryService history)
    {
        History = history;
    }

    internal OperationHistoryService History { get; }

    public string Id => "history";

    public string NavTitle => "İşlem Geçmişi";

    public string NavIconGlyph => "\uE81C";

    public string PageTitle => "İşlem Geçmişi";

    public string PageSubtitle => "Toggle, kurulum, DNS ve hazırlık paketi kayıtları.";

    public bool IsImplemented => true;

    public string? ComingSoonLabel => null;

    public IReadOnlyList<ITweak> Tweaks { get; } = Array.Empty<ITweak>();

    public IReadOnlyList<IProgramAction> ProgramActions { get; } = Array.Empty<IProgramAction>();
}
