/*
 * Controls hidden-file display through two per-user DWORDs under Explorer\Advanced, Hidden and
 * ShowSuperHidden, which are always written together. Enabling writes 1 and 1, disabling writes 2
 * and 0, and RestoreDefault writes the disabled pair. ReadIsEnabled checks only Hidden, so a
 * ShowSuperHidden changed elsewhere can differ from the reported state.
 */
using Microsoft.Win32;
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.DesktopAppearance;

internal sealed class ShowHiddenFilesTweak : TweakBase
{
    public ShowHiddenFilesTweak(
        RegistryPolicyService registry,
        ExplorerRestartService explorer)
        : base(registry, explorer)
    {
    }

    public override string Id => "desktop.show-hidden-files";

    public override string Title => "Gizli dosyaları göster";

    public override string IconGlyph => "\uE8F1";

    public override bool ReadIsEnabled()
    {
        var reading = Registry.ReadDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
            "Hidden",
            defaultValue: 2);

        // Only Hidden equal to 1 reads as enabled. A missing value defaults to 2 and a failed read
        // returns false, and any other number, for example 0, also reads as disabled.
        return reading.Success && reading.Value == 1;
    }

    public override void Apply(bool enabled)
    {
        if (enabled)
        {
            Registry.WriteDword(
                RegistryHive.CurrentUser,
                @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
                "Hidden",
                1);
            Registry.WriteDword(
                RegistryHive.CurrentUser,
                @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
                "ShowSuperHidden",
                1);
        }
        else
        {
            Registry.WriteDword(
                RegistryHive.CurrentUser,
                @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
                "Hidden",
                2);
            // ShowSuperHidden is reset together with Hidden, so disabling also undoes the second
            // value that enabling set.
            Registry.WriteDword(
                RegistryHive.CurrentUser,
                @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
                "ShowSuperHidden",
                0);
        }

        MaybeRestartExplorer();
    }

    public override void RestoreDefault()
    {
        Registry.WriteDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
            "Hidden",
            2);
        Registry.WriteDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
            "ShowSuperHidden",
            0);
        MaybeRestartExplorer();
    }
}
