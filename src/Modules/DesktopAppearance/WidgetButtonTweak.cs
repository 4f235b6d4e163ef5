/*
 * Writes the per-user TaskbarDa DWORD under Explorer\Advanced as 1 when enabled and 0 when
 * disabled, and RestoreDefault writes 1. Each write then calls MaybeRestartExplorer.
 */
using Microsoft.Win32;
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.DesktopAppearance;

/// <summary>
/// Taskbar widgets button (Windows 11 <c>TaskbarDa</c>).
/// </summary>
internal sealed class WidgetButtonTweak : TweakBase
{
    public WidgetButtonTweak(
        RegistryPolicyService registry,
        ExplorerRestartService explorer)
        : base(registry, explorer)
    {
    }

    public override string Id => "desktop.widget-button";

    public override string Title => "Widget düğmesi";

    public override string IconGlyph => "\uE734";

    public override string Description => "Görev çubuğundaki Widgetlar düğmesi.";

    public override bool ReadIsEnabled()
    {
        var reading = Registry.ReadDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
            "TaskbarDa",
            defaultValue: 1);

        // Unlike the inverted tweaks, a missing value here defaults to 1 and reads as enabled,
        // matching the restore state. Only a failed read or a stored value other than 1, for
        // example 0, reports disabled.
        return reading.Success && reading.Value == 1;
    }

    public override void Apply(bool enabled)
    {
        Registry.WriteDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
            "TaskbarDa",
            enabled ? 1 : 0);
        MaybeRestartExplorer();
    }

    public override void RestoreDefault()
    {
        Registry.WriteDword(
            RegistryHive.CurrentUser,
            @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced",
            "TaskbarDa",
            1);
        MaybeRestartExplorer();
    }
}
