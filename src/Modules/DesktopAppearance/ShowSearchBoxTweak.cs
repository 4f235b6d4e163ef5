/*
 * Switches the per-user SearchboxTaskbarMode DWORD under Search between 2 when enabled and 1 when
 * disabled or restored. Every write is followed by MaybeRestartExplorer from the base class.
 */
using Microsoft.Win32;
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.DesktopAppearance;

/// <summary>
/// Taskbar search: <c>SearchboxTaskbarMode</c> 1 = search icon, 2 = search box.
/// </summary>
internal sealed class ShowSearchBoxTweak : TweakBase
{
    public ShowSearchBoxTweak(
        RegistryPolicyService registry,
        ExplorerRestartService explorer)
        : base(registry, explorer)
    {
    }

    public override string Id => "desktop.show-search-box";

    public override string Title => "Arama kutusunu göster";

    public override string IconGlyph => "\uE721";

    public override bool ReadIsEnabled()
    {
        var reading = Registry.ReadDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Search",
            "SearchboxTaskbarMode",
            defaultValue: 1);

        // Only the value 2 counts as enabled. A missing value defaults to 1, and a failed read or
        // any other stored value, for example 0, reports disabled. Applying false from any of
        // those states writes 1.
        return reading.Success && reading.Value == 2;
    }

    public override void Apply(bool enabled)
    {
        Registry.WriteDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Search",
            "SearchboxTaskbarMode",
            enabled ? 2 : 1);
        MaybeRestartExplorer();
    }

    public override void RestoreDefault()
    {
        Registry.WriteDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Search",
            "SearchboxTaskbarMode",
            1);
        MaybeRestartExplorer();
    }
}
