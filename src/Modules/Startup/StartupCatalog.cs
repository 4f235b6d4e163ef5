using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Startup;

// SKELETON (issue 5): replaced by the real catalog.
public static class StartupCatalog
{
    public static IReadOnlyList<ITweak> Discover(RegistryPolicyService registry, ExplorerRestartService explorer) => throw new NotImplementedException();
}
