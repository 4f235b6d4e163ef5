using LandeBex.Core;
using LandeBex.Resources;
using LandeBex.Services;

namespace LandeBex.Modules.Startup;

/// <summary>
/// Startup programs page: one switch per program Windows starts at sign-in, found once when the
/// module is built.
/// </summary>
public sealed class StartupModule : ICategoryModule
{
    /// <summary>
    /// The history service is part of the constructor every module shares; it is not kept, because
    /// TweakViewModel records each toggle in AppServices.History itself.
    /// </summary>
    public StartupModule(RegistryPolicyService registry, ExplorerRestartService explorer, OperationHistoryService history)
    {
        Tweaks = StartupCatalog.Discover(registry, explorer);
    }

    public string Id => "startup";
    public string NavTitle => Strings.Nav_Startup;
    public string NavIconGlyph => "\uE7E8";
    public string PageTitle => Strings.Page_Startup_Title;

    /// <summary>
    /// With nothing found, the subtitle says so, because the page then has no cards to show.
    /// </summary>
    public string PageSubtitle => Tweaks.Count == 0 ? Strings.Startup_Empty : Strings.Page_Startup_Subtitle;

    public bool IsImplemented => true;
    public string? ComingSoonLabel => null;
    public IReadOnlyList<ITweak> Tweaks { get; }
    public IReadOnlyList<IProgramAction> ProgramActions { get; } = Array.Empty<IProgramAction>();
}
