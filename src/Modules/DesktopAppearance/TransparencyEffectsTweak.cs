/*
 * Toggles the per-user Personalize EnableTransparency DWORD, writing 1 when enabled and 0 when
 * disabled, with 1 as the restored default.
 */
using Microsoft.Win32;
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.DesktopAppearance;

internal sealed class TransparencyEffectsTweak : TweakBase
{
    public TransparencyEffectsTweak(RegistryPolicyService registry, ExplorerRestartService explorer)
        : base(registry, explorer)
    {
    }

    public override string Id => "desktop.transparency-effects";

    public override string Title => "Şeffaflık efektleri";

    public override string IconGlyph => "\uE790";

    public override bool RequiresExplorerRestart => false;

    public override bool ReadIsEnabled()
    {
        var r = Registry.ReadDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize",
            "EnableTransparency",
            1);
        // A failed read counts as on. ValueMissing is not checked, so a missing value is judged by
        // the returned Value, for which 1 is passed as the fallback.
        return !r.Success || r.Value == 1;
    }

    public override void Apply(bool enabled)
    {
        Registry.WriteDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize",
            "EnableTransparency",
            enabled ? 1 : 0);
    }

    /// <summary>
    /// Writes 1 explicitly instead of deleting the value, so ReadIsEnabled reports on afterwards.
    /// </summary>
    public override void RestoreDefault()
    {
        Registry.WriteDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize",
            "EnableTransparency",
            1);
    }
}
