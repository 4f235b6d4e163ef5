using LandeBex.Core;
using LandeBex.Resources;
using LandeBex.Services;
using Microsoft.Win32;

namespace LandeBex.Modules.Startup;

/// <summary>
/// Finds the programs Windows starts at sign-in in the same places Task Manager's Startup list
/// looks: the Run keys and the two Startup folders.
/// </summary>
public static class StartupCatalog
{
    private const string RunPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
    private const string Run32Path = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Run";
    private const string ApprovedPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\StartupApproved\";

    // Each source names where Windows keeps its on/off state: per-user sources under HKCU,
    // machine-wide ones under HKLM, 32-bit Run entries in Run32 and folder items in StartupFolder.
    private static readonly StartupSource HkcuRun =
        new("hkcu-run", Strings.Startup_Source_HkcuRun, RegistryHive.CurrentUser, ApprovedPath + "Run", IsUserRun: true);
    private static readonly StartupSource HklmRun =
        new("hklm-run", Strings.Startup_Source_HklmRun, RegistryHive.LocalMachine, ApprovedPath + "Run", IsUserRun: false);
    private static readonly StartupSource HklmRun32 =
        new("hklm-run32", Strings.Startup_Source_HklmRun32, RegistryHive.LocalMachine, ApprovedPath + "Run32", IsUserRun: false);
    private static readonly StartupSource UserFolder =
        new("user-folder", Strings.Startup_Source_UserFolder, RegistryHive.CurrentUser, ApprovedPath + "StartupFolder", IsUserRun: false);
    private static readonly StartupSource CommonFolder =
        new("common-folder", Strings.Startup_Source_CommonFolder, RegistryHive.LocalMachine, ApprovedPath + "StartupFolder", IsUserRun: false);

    /// <summary>
    /// Reads every source afresh on each call; a source that is missing or cannot be read adds
    /// nothing, so one bad source does not hide the others.
    /// </summary>
    public static IReadOnlyList<ITweak> Discover(RegistryPolicyService registry, ExplorerRestartService explorer)
    {
        var found = ReadRun(Registry.CurrentUser, RunPath).Select(e => (Source: HkcuRun, Entry: e))
            .Concat(ReadRun(Registry.LocalMachine, RunPath).Select(e => (Source: HklmRun, Entry: e)))
            .Concat(ReadRun(Registry.LocalMachine, Run32Path).Select(e => (Source: HklmRun32, Entry: e)))
            .Concat(ReadFolder(Environment.SpecialFolder.Startup).Select(e => (Source: UserFolder, Entry: e)))
            .Concat(ReadFolder(Environment.SpecialFolder.CommonStartup).Select(e => (Source: CommonFolder, Entry: e)));

        return found
            .Select(f => (ITweak)new StartupEntryTweak(registry, explorer, f.Source, f.Entry.Name, f.Entry.Command))
            .ToList();
    }

    /// <summary>
    /// Every named value of a Run key is one entry; the unnamed default value is not run by Windows.
    /// </summary>
    private static List<(string Name, string Command)> ReadRun(RegistryKey root, string path)
    {
        try
        {
            using var key = root.OpenSubKey(path);
            if (key is null)
            {
                return [];
            }

            return key.GetValueNames()
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Select(name => (name, key.GetValue(name)?.ToString() ?? string.Empty))
                .ToList();
        }
        catch (Exception)
        {
            return [];
        }
    }

    /// <summary>
    /// Every file in the folder is one entry named by its file name, as in StartupApproved;
    /// desktop.ini is the folder's own hidden settings file, not a program. A blank path means the
    /// system has no such folder.
    /// </summary>
    private static List<(string Name, string Command)> ReadFolder(Environment.SpecialFolder folder)
    {
        var path = Environment.GetFolderPath(folder);
        if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
        {
            return [];
        }

        try
        {
            return Directory.EnumerateFiles(path)
                .Where(file => !Path.GetFileName(file).Equals("desktop.ini", StringComparison.OrdinalIgnoreCase))
                .Select(file => (Path.GetFileName(file), file))
                .ToList();
        }
        catch (Exception)
        {
            return [];
        }
    }
}

/// <summary>
/// One place programs start from: Key goes into entry Ids, Label into descriptions, and the hive
/// and subkey say where the StartupApproved value of its entries lives.
/// </summary>
internal sealed record StartupSource(
    string Key,
    string Label,
    RegistryHive ApprovedHive,
    string ApprovedSubKey,
    bool IsUserRun);
