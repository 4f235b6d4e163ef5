using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Startup;

// SKELETON (issue 5): replaced by the real tweak.
public sealed class StartupEntryTweak : TweakBase
{
    public StartupEntryTweak(RegistryPolicyService registry, ExplorerRestartService explorer) : base(registry, explorer) { }
    public bool IsRecommendedDisableCandidate => false;
    public override string Id => "";
    public override string Title => "";
    public override string IconGlyph => "";
    public override bool ReadIsEnabled() => throw new NotImplementedException();
    public override void Apply(bool enabled) => throw new NotImplementedException();
    public override void RestoreDefault() => throw new NotImplementedException();
}
