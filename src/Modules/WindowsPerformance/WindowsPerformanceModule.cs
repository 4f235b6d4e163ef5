using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.WindowsPerformance;

// SKELETON (issue 5): replaced by the real module.
public sealed class WindowsPerformanceModule : ICategoryModule
{
    public WindowsPerformanceModule(RegistryPolicyService registry, ExplorerRestartService explorer, OperationHistoryService history) { }
    public string Id => "windows-performance";
    public string NavTitle => "";
    public string NavIconGlyph => "";
    public string PageTitle => "";
    public string PageSubtitle => "";
    public bool IsImplemented => true;
    public string? ComingSoonLabel => null;
    public IReadOnlyList<ITweak> Tweaks { get; } = Array.Empty<ITweak>();
    public IReadOnlyList<IProgramAction> ProgramActions { get; } = Array.Empty<IProgramAction>();
}
