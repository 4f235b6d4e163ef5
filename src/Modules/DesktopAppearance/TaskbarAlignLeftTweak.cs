/*
 * Sets the per-user TaskbarAl DWORD under Explorer\Advanced to 0 when enabled and to 1 otherwise,
 * including on restore. Each write is followed by MaybeRestartExplorer.
 */
using Microsoft.Win32;
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.DesktopAppearance;

internal sealed class TaskbarAlignLeftTweak : TweakBase
{
    public TaskbarAlignLeftTweak(
        RegistryPolicyService registry,
        ExplorerRestartService explorer)
        : base(registry, explorer)
    {
    }

    public override string Id => "desktop.taskbar-align-left";

    public override string Title => "Görev çubuğunu sola hizala";

    public override string IconGlyph => "\uE912";

    public override string Description => "Yalnızca Windows 11.";

    public override bool ReadIsEnabled()
    {
        var reading = Registry.ReadDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
            "TaskbarAl",
            defaultValue: 1);

        // Enabled only when TaskbarAl reads exactly 0. A missing value takes the default 1 and a
        // failed read returns false, so both show as not aligned left.
        return reading.Success && reading.Value == 0;
    }

    public override void Apply(bool enabled)
    {
        Registry.WriteDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
            "TaskbarAl",
            enabled ? 0 : 1);
        MaybeRestartExplorer();
    }

    public override void RestoreDefault()
    {
        Registry.WriteDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
            "TaskbarAl",
            1);
        MaybeRestartExplorer();
    }
}
