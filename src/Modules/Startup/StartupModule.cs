using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Startup;

// SKELETON (issue 5): replaced by the real module.
public sealed class StartupModule : ICategoryModule
{
    public StartupModule(RegistryPolicyService registry, ExplorerRestartService explorer, OperationHistoryService history) { }
    public string Id => "startup";
    public string NavTitle => "";
    public string NavIconGlyph => "";
    public string PageTitle => "";
    public string PageSubtitle => "";
    public bool IsImplemented => true;
    public string? ComingSoonLabel => null;
    public IReadOnlyList<ITweak> Tweaks { get; } = Array.Empty<ITweak>();
    public IReadOnlyList<IProgramAction> ProgramActions { get; } = Array.Empty<IProgramAction>();
}
