/*
 * Toggles a per-user CLSID override in HKCU. Enabling writes an empty default value under its
 * InprocServer32 subkey. Disabling and restoring both delete the whole CLSID key. The state read
 * checks whether that default value exists as a string, using Microsoft.Win32.Registry directly,
 * while writes go through the base class Registry service and end in MaybeRestartExplorer.
 */
using Microsoft.Win32;
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.DesktopAppearance;

/// <summary>
/// Windows 11 classic context menu via the per-user CLSID override
/// (the CLSID key is deleted on toggle off).
/// </summary>
internal sealed class ClassicContextMenuTweak : TweakBase
{
    public ClassicContextMenuTweak(
        RegistryPolicyService registry,
        ExplorerRestartService explorer)
        : base(registry, explorer)
    {
    }

    public override string Id => "desktop.classic-context-menu";

    public override string Title => "Klasik sağ tık menüsü";

    public override string IconGlyph => "\uE8A5";

    public override string Description =>
        "Windows 11 için klasik bağlam menüsü.";

    public override bool ReadIsEnabled()
    {
        const string inprocPath =
            @"Software\Classes\CLSID\{86ca1aa0-34aa-4e46-b21e-2fe724986be0}\InprocServer32";
        try
        {
            // OpenSubKey opens the key read-only and returns null when the key is absent, and the
            // next check turns that into false rather than an error.
            using var subKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(inprocPath);
            if (subKey is null)
            {
                return false;
            }

            // An empty string counts as enabled, and that is what Apply writes; a missing default
            // value or a non-string type reads as disabled.
            return subKey.GetValue(null) is string;
        }
        catch
        {
            // Any exception during the read, such as denied access, reports disabled instead of
            // reaching the caller.
            return false;
        }
    }

    public override void Apply(bool enabled)
    {
        const string clsidPath =
            @"Software\Classes\CLSID\{86ca1aa0-34aa-4e46-b21e-2fe724986be0}";
        const string inprocPath =
            @"Software\Classes\CLSID\{86ca1aa0-34aa-4e46-b21e-2fe724986be0}\InprocServer32";

        if (enabled)
        {
            Registry.EnsureEmptyDefaultValue(RegistryHive.CurrentUser, inprocPath);
        }
        else
        {
            // Deleting the parent CLSID key rather than only InprocServer32 removes the override
            // entirely, the same as RestoreDefault does.
            Registry.DeleteSubKeyTree(RegistryHive.CurrentUser, clsidPath);
        }

        MaybeRestartExplorer();
    }

    public override void RestoreDefault()
    {
        Registry.DeleteSubKeyTree(
            RegistryHive.CurrentUser,
            @"Software\Classes\CLSID\{86ca1aa0-34aa-4e46-b21e-2fe724986be0}");
        MaybeRestartExplorer();
    }
}
