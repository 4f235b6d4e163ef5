using LandeBex.Core;
using LandeBex.Resources;
using LandeBex.Services;

namespace LandeBex.Modules.WindowsPerformance;

/// <summary>
/// Windows performance page: visual effects, Game Mode and the power plan, the same three tweaks
/// the overview's prep pack switches on in its "perf" step.
/// </summary>
public sealed class WindowsPerformanceModule : ICategoryModule
{
    /// <summary>
    /// The history service is part of the constructor every module shares; it is not kept, because
    /// TweakViewModel records each toggle in AppServices.History itself.
    /// </summary>
    public WindowsPerformanceModule(RegistryPolicyService registry, ExplorerRestartService explorer, OperationHistoryService history)
    {
        Tweaks =
        [
            new VisualEffectsBestPerformanceTweak(registry, explorer),
            new GameModeTweak(registry, explorer),
            new HighPerformancePowerPlanTweak(registry, explorer),
        ];
    }

    public string Id => "windows-performance";
    public string NavTitle => Strings.Nav_WindowsPerformance;
    public string NavIconGlyph => "\uEC4A";
    public string PageTitle => Strings.Page_WindowsPerformance_Title;
    public string PageSubtitle => Strings.Page_WindowsPerformance_Subtitle;
    public bool IsImplemented => true;
    public string? ComingSoonLabel => null;
    public IReadOnlyList<ITweak> Tweaks { get; }
    public IReadOnlyList<IProgramAction> ProgramActions { get; } = Array.Empty<IProgramAction>();
}
