using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.SystemTools;

// SKELETON (issue 4): replaced by the real module.
public sealed class SystemToolsModule : ICategoryModule
{
    public SystemToolsModule(SystemToolsService tools, OperationHistoryService history)
    {
        Tools = tools;
        History = history;
    }

    internal SystemToolsService Tools { get; }
    internal OperationHistoryService History { get; }
    public string Id => "system-tools";
    public string NavTitle => "";
    public string NavIconGlyph => "";
    public string PageTitle => "";
    public string PageSubtitle => "";
    public bool IsImplemented => true;
    public string? ComingSoonLabel => null;
    public IReadOnlyList<ITweak> Tweaks { get; } = Array.Empty<ITweak>();
    public IReadOnlyList<IProgramAction> ProgramActions { get; } = Array.Empty<IProgramAction>();
}
