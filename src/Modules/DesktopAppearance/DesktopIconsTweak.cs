using Microsoft.Win32;
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.DesktopAppearance;

/// <summary>
/// System desktop icons only — enabled = visible (<c>HideDesktopIcons</c>
/// NewStartPanel values + Desktop bag flag cleanup). Does NOT use
/// <c>HideIcons</c> (that would hide every desktop shortcut).
/// Restore-Default makes them visible.
/// </summary>
internal sealed class DesktopIconsTweak : TweakBase
{
    /// <summary>
    /// The GUIDs are the value names under NewStartPanel; a value of 1 hides the icon and 0 or a
    /// missing value shows it.
    /// </summary>
    private static readonly (string ValueName, string Label)[] SystemDesktopIcons =
    {
        ("{20D04FE0-3AEA-1069-A2D8-08002B30309D}", "This PC"),
        ("{645FF040-5081-101B-9F08-00AA002F954E}", "Recycle Bin"),
        ("{59031a47-3f72-44a7-89c5-5595fe6b30ee}", "User Files"),
        ("{F02C1A0D-BE21-4350-88B0-7367FC96EF3C}", "Network"),
    };

    private const string HideDesktopIconsNewStartPanel =
        @"Software\Microsoft\Windows\CurrentVersion\Explorer\HideDesktopIcons\NewStartPanel";

    public DesktopIconsTweak(
        RegistryPolicyService registry,
        ExplorerRestartService explorer)
        : base(registry, explorer)
    {
    }

    public override string Id => "desktop.desktop-icons";

    public override string Title => "Sistem masaüstü simgeleri";

    public override string IconGlyph => "\uE8A5";

    public override string Description =>
        "Bu Bilgisayar, Geri Dönüşüm Kutusu, kullanıcı klasörü ve Ağ simgelerini gösterir/gizler. Kısayollar gizlenmez.";

    public override bool ReadIsEnabled()
    {
        // A state read only reads: HideIcons and the Desktop bag flag are reset by Apply and
        // RestoreDefault alone.
        foreach (var (valueName, _) in SystemDesktopIcons)
        {
            var reading = Registry.ReadDword(
                RegistryHive.CurrentUser,
                HideDesktopIconsNewStartPanel,
                valueName,
                defaultValue: 0);
            // Missing values count as visible; any nonzero value on any of the four icons makes
            // the whole tweak read as disabled.
            if (reading.Success && !reading.ValueMissing && reading.Value != 0)
            {
                return false;
            }
        }

        return true;
    }

    public override void Apply(bool enabled)
    {
        EnsureHideIconsOff();
        // All four icons are always set together; there is no way to toggle a single icon.
        foreach (var (valueName, _) in SystemDesktopIcons)
        {
            Registry.WriteDword(
                RegistryHive.CurrentUser,
                HideDesktopIconsNewStartPanel,
                valueName,
                enabled ? 0 : 1);
        }

        MaybeRestartExplorer();
    }

    public override void RestoreDefault()
    {
        EnsureHideIconsOff();
        foreach (var (valueName, _) in SystemDesktopIcons)
        {
            Registry.WriteDword(
                RegistryHive.CurrentUser,
                HideDesktopIconsNewStartPanel,
                valueName,
                0);
        }

        MaybeRestartExplorer();
    }

    /// <summary>
    /// Never use <c>HideIcons</c> for system-icon visibility — that hides all
    /// desktop shortcuts too. Keep <c>HideIcons</c> at <c>0</c> in Advanced.
    /// </summary>
    private void EnsureHideIconsOff()
    {
        // Runs before each per-icon write, so a global HideIcons of 1 cannot hide every desktop
        // item after this tweak runs.
        Registry.WriteDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
            "HideIcons",
            0);
        ClearDesktopBagNoIconsFlag();
    }

    private static void ClearDesktopBagNoIconsFlag()
    {
        const string desktopBagSubKey =
            @"Software\Microsoft\Windows\Shell\Bags\1\Desktop";
        try
        {
            using var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                desktopBagSubKey,
                writable: true);
            if (key is null)
            {
                return;
            }

            // A missing FFlags value, or one that is not a DWORD, is left alone.
            if (key.GetValue("FFlags") is not int current)
            {
                return;
            }

            // Clears only bit 0x1000 and keeps the other bits; for example 0x1220 becomes 0x0220,
            // and 0x0220 is not written back.
            var cleared = current & ~0x1000;
            if (cleared != current)
            {
                key.SetValue("FFlags", cleared, RegistryValueKind.DWord);
            }
        }
        catch
        {
            // Non-fatal — icons toggles and Explorer refresh still apply.
        }
    }
}
