/*
 * Toggles the per-user HideFileExt DWORD under Explorer\Advanced, inverted so that enabled means
 * extensions are shown. Enabling writes 0, while disabling and restoring write 1, and each write
 * is followed by MaybeRestartExplorer.
 */
using Microsoft.Win32;
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.DesktopAppearance;

internal sealed class ShowFileExtensionsTweak : TweakBase
{
    public ShowFileExtensionsTweak(
        RegistryPolicyService registry,
        ExplorerRestartService explorer)
        : base(registry, explorer)
    {
    }

    public override string Id => "desktop.show-file-extensions";

    public override string Title => "Dosya uzantılarını göster";

    public override string IconGlyph => "\uE8A5";

    public override bool ReadIsEnabled()
    {
        var reading = Registry.ReadDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
            "HideFileExt",
            defaultValue: 1);

        // A missing value falls back to the default 1 and reads as disabled. A failed read also
        // reports disabled, whatever Value holds.
        return reading.Success && reading.Value == 0;
    }

    public override void Apply(bool enabled)
    {
        Registry.WriteDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
            "HideFileExt",
            enabled ? 0 : 1);
        MaybeRestartExplorer();
    }

    public override void RestoreDefault()
    {
        Registry.WriteDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
            "HideFileExt",
            1);
        MaybeRestartExplorer();
    }
}
