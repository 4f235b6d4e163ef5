/*
 * Hides shortcut arrows by copying a packaged icon into the Windows folder and the system
 * directory and pointing HKLM Shell Icons value 29 at it. Disabling or restoring deletes only that
 * value and leaves the copied files in place. ReadIsEnabled reports on only when value 29 names
 * the installed file and that file exists. GetPackagedIconPath and GetInstalledIconPath supply the
 * source and destination paths that Apply and ReadIsEnabled share.
 */
using Microsoft.Win32;
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.DesktopAppearance;

/// <summary>
/// Hides shortcut arrows.
///
/// <para><b>Install source:</b> content item at <c>Assets\blank.ico</c>.</para>
///
/// <para><b>Apply:</b> copy to <c>%SystemRoot%\Boş Simge.ico</c> (and the system directory) →
/// HKLM Shell Icons 29 set to <c>%SystemRoot%\Boş Simge.ico</c> → empty <c>IsShortcut</c>
/// values on the shortcut classes → Explorer restart.</para>
/// </summary>
internal sealed class HideShortcutArrowsTweak : TweakBase
{
    internal const string InstalledIconFileName = "Boş Simge.ico";
    /// <summary>
    /// Stored with the unexpanded %SystemRoot% token; ReadIsEnabled accepts either this literal or
    /// any value that expands to GetInstalledIconPath.
    /// </summary>
    internal const string RegistryIconValue = @"%SystemRoot%\Boş Simge.ico";

    public HideShortcutArrowsTweak(
        RegistryPolicyService registry,
        ExplorerRestartService explorer)
        : base(registry, explorer)
    {
    }

    public override string Id => "desktop.hide-shortcut-arrows";

    public override string Title => "Kısayol oklarını gizle";

    public override string IconGlyph => "\uE8B7";

    public override string Description =>
        "Kanıtlanmış Boş Simge.ico → %SystemRoot% + HKLM Shell Icons 29. Yönetici gerekir; Explorer yenilenir.";

    internal static string GetPackagedIconPath()
    {
        // The path is resolved against the application's base directory, so the asset must be
        // deployed beside the executable under Assets.
        return Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "Assets", "blank.ico"));
    }

    internal static string GetInstalledIconPath()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), InstalledIconFileName);
    }

    public override bool ReadIsEnabled()
    {
        var reading = Registry.ReadString(
            RegistryHive.LocalMachine,
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Icons",
            "29");
        if (!reading.Success || reading.ValueMissing || string.IsNullOrWhiteSpace(reading.Value))
        {
            return false;
        }

        // Whitespace and surrounding double quotes are stripped first, so a quoted registry value
        // still matches.
        var stored = reading.Value.Trim().Trim('"');
        var expanded = Environment.ExpandEnvironmentVariables(stored);
        var canonical = GetInstalledIconPath();

        // Either match is case-insensitive; for example, when %SystemRoot% is C:\Windows, a stored
        // C:\Windows\Boş Simge.ico also matches. The file must exist too, so a deleted icon reads
        // as disabled.
        return (string.Equals(stored, RegistryIconValue, StringComparison.OrdinalIgnoreCase)
                || string.Equals(expanded, canonical, StringComparison.OrdinalIgnoreCase))
               && File.Exists(canonical);
    }

    public override void Apply(bool enabled)
    {
        if (enabled)
        {
            var packaged = GetPackagedIconPath();
            // This check runs before any file or registry write, so a missing asset throws
            // FileNotFoundException and leaves the system unchanged.
            if (!File.Exists(packaged))
            {
                throw new FileNotFoundException("blank.ico (Boş Simge) bulunamadı; Shell Icons yazılmadı.", packaged);
            }

            var canonicalPath = GetInstalledIconPath();
            // Existing files are overwritten. Without write access to these folders, File.Copy
            // throws before value 29 is written.
            File.Copy(packaged, canonicalPath, overwrite: true);

            var mirrorPath = Path.Combine(Environment.SystemDirectory, InstalledIconFileName);
            File.Copy(packaged, mirrorPath, overwrite: true);

            Registry.WriteString(
                RegistryHive.LocalMachine,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Icons",
                "29",
                RegistryIconValue);
            // IsShortcut values are emptied only when enabling; the disable branch and
            // RestoreDefault leave them as they are.
            EnsureIsShortcutDefaults();
        }
        else
        {
            Registry.DeleteValue(
                RegistryHive.LocalMachine,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Icons",
                "29");
        }

        MaybeRestartExplorer();
    }

    public override void RestoreDefault()
    {
        // Same effect as Apply(false): only value 29 is removed, with no change to the copied
        // icons or IsShortcut.
        Registry.DeleteValue(
            RegistryHive.LocalMachine,
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Icons",
            "29");
        MaybeRestartExplorer();
    }

    private void EnsureIsShortcutDefaults()
    {
        Registry.WriteString(RegistryHive.ClassesRoot, "lnkfile", "IsShortcut", "");
        Registry.WriteString(RegistryHive.ClassesRoot, "InternetShortcut", "IsShortcut", "");
        Registry.WriteString(RegistryHive.ClassesRoot, "IE.AssocFile.URL", "IsShortcut", "");
    }
}
