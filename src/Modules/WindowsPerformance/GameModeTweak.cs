using LandeBex.Core;
using LandeBex.Resources;
using LandeBex.Services;
using Microsoft.Win32;

namespace LandeBex.Modules.WindowsPerformance;

/// <summary>
/// Windows Game Mode, the switch under Settings → Gaming → Game Mode (HKCU GameBar
/// AutoGameModeEnabled, 1 on, 0 off).
/// </summary>
public sealed class GameModeTweak : TweakBase
{
    private const string Path = @"Software\Microsoft\GameBar";

    public GameModeTweak(RegistryPolicyService registry, ExplorerRestartService explorer)
        : base(registry, explorer)
    {
    }

    public override string Id => "perf.game-mode";
    public override string Title => Strings.Tweak_GameMode;
    public override string Description => Strings.Tweak_GameMode_Desc;
    public override string IconGlyph => "\uE7FC";

    /// <summary>
    /// Game Mode reads the value itself when a game starts, so Explorer is left alone.
    /// </summary>
    public override bool RequiresExplorerRestart => false;

    /// <summary>
    /// A missing value falls back to 1 because Game Mode is on in a fresh Windows profile; a
    /// failed read reads as off.
    /// </summary>
    public override bool ReadIsEnabled()
    {
        var r = Registry.ReadDword(RegistryHive.CurrentUser, Path, "AutoGameModeEnabled", defaultValue: 1);
        return r.Success && r.Value != 0;
    }

    public override void Apply(bool enabled)
    {
        if (!Registry.WriteDword(RegistryHive.CurrentUser, Path, "AutoGameModeEnabled", enabled ? 1 : 0).Success)
        {
            throw new InvalidOperationException(Strings.Error_ApplyFailed);
        }
    }

    /// <summary>
    /// Windows' default is on, so restoring writes 1.
    /// </summary>
    public override void RestoreDefault() => Apply(true);
}
