using LandeBex.Core;
using LandeBex.Resources;
using LandeBex.Services;
using Microsoft.Win32;

namespace LandeBex.Modules.WindowsPerformance;

/// <summary>
/// The choice in Performance Options → Visual Effects: VisualFXSetting 2 is "Adjust for best
/// performance", 0 lets Windows choose what is best for the computer.
/// </summary>
public sealed class VisualEffectsBestPerformanceTweak : TweakBase
{
    private const string Path = @"Software\Microsoft\Windows\CurrentVersion\Explorer\VisualEffects";

    public VisualEffectsBestPerformanceTweak(RegistryPolicyService registry, ExplorerRestartService explorer)
        : base(registry, explorer)
    {
    }

    public override string Id => "perf.visual-effects-best";
    public override string Title => Strings.Tweak_VisualEffectsBestPerf;
    public override string Description => Strings.Tweak_VisualEffectsBestPerf_Desc;
    public override string IconGlyph => "\uE790";

    /// <summary>
    /// Windows turns the individual effects on or off from this setting when the user signs in;
    /// restarting Explorer would not apply it any sooner, so no restart is asked for.
    /// </summary>
    public override bool RequiresExplorerRestart => false;

    /// <summary>
    /// Only the value 2 reads as on; a missing value, 0 (let Windows decide), 1 (best appearance),
    /// 3 (custom) and a failed read all read as off.
    /// </summary>
    public override bool ReadIsEnabled()
    {
        var r = Registry.ReadDword(RegistryHive.CurrentUser, Path, "VisualFXSetting");
        return r.Success && r.Value == 2;
    }

    /// <summary>
    /// Throws when the write fails, so the toggle reports the failure instead of a change that
    /// did not happen.
    /// </summary>
    public override void Apply(bool enabled)
    {
        if (!Registry.WriteDword(RegistryHive.CurrentUser, Path, "VisualFXSetting", enabled ? 2 : 0).Success)
        {
            throw new InvalidOperationException(Strings.Error_ApplyFailed);
        }
    }

    /// <summary>
    /// The default is Windows' own choice, the same as switching off.
    /// </summary>
    public override void RestoreDefault() => Apply(false);
}
