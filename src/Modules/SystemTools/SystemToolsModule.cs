using LandeBex.Core;
using LandeBex.Resources;
using LandeBex.Services;

namespace LandeBex.Modules.SystemTools;

/// <summary>
/// System tools page module (runtimes, problem devices, drivers, boot info); it exposes the tools
/// and history services to its page and has no tweaks or program actions.
/// </summary>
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

    public string NavTitle => Strings.Nav_SystemTools;

    public string NavIconGlyph => "\uE90F";

    public string PageTitle => Strings.Page_SystemTools_Title;

    public string PageSubtitle => Strings.Page_SystemTools_Subtitle;

    public bool IsImplemented => true;

    public string? ComingSoonLabel => null;

    public IReadOnlyList<ITweak> Tweaks { get; } = Array.Empty<ITweak>();

    public IReadOnlyList<IProgramAction> ProgramActions { get; } = Array.Empty<IProgramAction>();
}
