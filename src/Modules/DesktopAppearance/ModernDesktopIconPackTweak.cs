/*
 * Installs a packaged set of .ico files and points desktop system icons and matching shortcuts at
 * them. Enabling copies every asset from Assets\DesktopIcons into Documents\Icons and
 * Pictures\Icons and unhides six shell CLSIDs on the desktop. It then writes DefaultIcon paths
 * under the current user's Explorer and Classes CLSID keys, sets the Recycle Bin empty and full
 * icons, and rewrites the icon of shortcuts whose names match a rule. Disabling deletes those
 * per-user CLSID keys and the machine-wide Shell Icons values. Enabled state comes from the This
 * PC DefaultIcon alone, compared with the Documents copy.
 */
using Microsoft.Win32;
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.DesktopAppearance;

/// <summary>
/// Premium (Frosted-Glass) ikon paketi: sistem + NVR + Hard Disk Sentinel + Steam + Office.
/// </summary>
internal sealed class ModernDesktopIconPackTweak : TweakBase
{
    /// <summary>
    /// EnsureSystemIconsVisible writes a DWORD of 0 here, named after each of the six CLSIDs.
    /// </summary>
    private const string HideDesktopIconsNewStartPanel =
        @"Software\Microsoft\Windows\CurrentVersion\Explorer\HideDesktopIcons\NewStartPanel";

    /// <summary>
    /// Each CLSID's DefaultIcon is written under both roots and deleted from both on restore, but
    /// ReadIsEnabled checks only the Explorer root.
    /// </summary>
    private const string ExplorerClsidRoot = @"Software\Microsoft\Windows\CurrentVersion\Explorer\CLSID";
    private const string ClassesClsidRoot = @"Software\Classes\CLSID";

    /// <summary>
    /// Rules are tried in order for each shortcut file name, and the first matching pattern wins.
    /// All patterns ignore case. The Steam, Word, Excel, PowerPoint and Office rules must match the
    /// whole name, while Outlook only needs the name to start with it, so "Outlook (new).lnk"
    /// matches. The Hard Disk Sentinel rule rejects names where Tray or Kald follows.
    /// </summary>
    private static readonly (string FileName, string ShortcutPattern)[] ShortcutIconRules =
    {
        (AssetHdSentinel, @"(?i)Hard Disk Sentinel(?!.*Tray)(?!.*Kald)"),
        (AssetSteam,      @"(?i)^Steam\.lnk$"),
        (AssetWord,       @"(?i)^Word\.lnk$"),
        (AssetExcel,      @"(?i)^Excel\.lnk$"),
        (AssetPowerPoint, @"(?i)^PowerPoint\.lnk$"),
        (AssetOutlook,    @"(?i)^Outlook"),
        (AssetOffice,     @"(?i)^Office\.lnk$"),
        (AssetNvrEv,      @"(?i)NvrEv|Ev.?Kamera|NStation"),
        (AssetNvrDukkan,  @"(?i)NvrDukkan|D[uü]kkan.?Kamera")
    };

    /// <summary>
    /// EnsureSystemIconsVisible and RestoreDefaultIcons handle these six CLSIDs together, and all
    /// but ClsidRecycle get a single icon through SetDefaultIcon.
    /// </summary>
    private static readonly string ClsidUser =
        "{59031a47-3f72-44a7-89c5-5595fe6b30ee}";
    private static readonly string ClsidThisPc =
        "{20D04FE0-3AEA-1069-A2D8-08002B30309D}";
    private static readonly string ClsidLibraries =
        "{031E4825-7B94-4dc3-B131-E946B44C8DD5}";
    private static readonly string ClsidRecycle =
        "{645FF040-5081-101B-9F08-00AA002F954E}";
    private static readonly string ClsidControlPanel =
        "{5399E694-6CE5-4D6C-8FCE-1D8870FDCBA0}";
    private static readonly string ClsidNetwork =
        "{F02C1A0D-BE21-4350-88B0-7367FC96EF3C}";

    /// <summary>
    /// Each asset name is used both as the source file name in the packaged folder and as the
    /// target name in the icon folders, and DeployIconFiles requires every one to exist.
    /// </summary>
    private const string AssetUser = "KAYA.ico";
    private const string AssetThisPc = "BuBilgisayar.ico";
    private const string AssetLibraries = "Kitapliklar.ico";
    private const string AssetRecycleEmpty = "GeriDonusum-Bos.ico";
    private const string AssetRecycleFull = "GeriDonusum-Dolu.ico";
    private const string AssetControlPanel = "DenetimMasasi.ico";
    private const string AssetNetwork = "Ag.ico";
    private const string AssetNvrEv = "NvrEv.ico";
    private const string AssetNvrDukkan = "NvrDukkan.ico";
    private const string AssetHdSentinel = "HardDiskSentinel.ico";
    private const string AssetSteam = "Steam.ico";
    private const string AssetWord = "Word.ico";
    private const string AssetExcel = "Excel.ico";
    private const string AssetOffice = "Office.ico";
    private const string AssetPowerPoint = "PowerPoint.ico";
    private const string AssetOutlook = "Outlook.ico";

    public ModernDesktopIconPackTweak(RegistryPolicyService registry, ExplorerRestartService explorer)
        : base(registry, explorer)
    {
    }

    public override string Id => "desktop.modern-icon-pack";

    public override string Title => "Modern masaüstü ikon paketi";

    public override string IconGlyph => "\uE8B9";

    public override string Description =>
        "Frosted-glass ikonlar: sistem + NVR + HDS/Steam + Office (Word/Excel/PPT/Outlook/Office). Documents\\Icons + Pictures\\Icons; kısayollara uygular.";

    /// <summary>
    /// Icons are copied to this folder and to Pictures, but the registry and shortcuts always point
    /// at the Documents copy through GetCanonicalIconsDir.
    /// </summary>
    internal static string GetDocumentsIconsDir() =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Icons");

    internal static string GetPicturesIconsDir() =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "Icons");

    internal static string GetCanonicalIconsDir() => GetDocumentsIconsDir();

    /// <summary>
    /// The path is resolved against the application base directory, so it does not depend on the
    /// current working directory.
    /// </summary>
    internal static string GetPackagedDir()
    {
        return Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "Assets", "DesktopIcons"));
    }

    /// <summary>
    /// Reports on only when the Documents copy of the This PC icon exists and the Explorer
    /// DefaultIcon for ClsidThisPc points at it. No other icon or shortcut is checked.
    /// </summary>
    public override bool ReadIsEnabled()
    {
        var thisPcIco = Path.Combine(GetCanonicalIconsDir(), AssetThisPc);
        if (!File.Exists(thisPcIco))
            return false;

        var r = Registry.ReadString(
            RegistryHive.CurrentUser,
            ExplorerClsidRoot + @"\" + ClsidThisPc + @"\DefaultIcon",
            string.Empty);
        if (!r.Success || r.ValueMissing || string.IsNullOrWhiteSpace(r.Value))
            return false;

        // Normalises the stored value before comparing: it expands environment variables, trims
        // whitespace and quotes, and drops a trailing integer icon index. For example,
        // "...\Icons\BuBilgisayar.ico,0" becomes "...\Icons\BuBilgisayar.ico", while a non-numeric
        // suffix or a comma at position 0 is kept.
        var path = Environment.ExpandEnvironmentVariables(r.Value.Trim().Trim('"'));
        var comma = path.LastIndexOf(',');
        if (comma > 0 && int.TryParse(path[(comma + 1)..], out _))
            path = path[..comma];

        return string.Equals(path, thisPcIco, StringComparison.OrdinalIgnoreCase);
    }

    public override void Apply(bool enabled)
    {
        // HideIcons is set to 0 on both the enable and disable paths, so desktop icons end up
        // shown either way.
        Registry.WriteDword(RegistryHive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "HideIcons", 0);

        if (enabled)
        {
            // Files are validated and copied before any registry write, so a missing asset throws
            // before any icon key points at it.
            DeployIconFiles();
            EnsureSystemIconsVisible();
            ApplyCustomIcons();
        }
        else
        {
            RestoreDefaultIcons();
        }

        MaybeRestartExplorer();
    }

    /// <summary>
    /// Shows desktop icons and removes the custom DefaultIcon keys, like Apply(false). Copied icon
    /// files and rewritten shortcut icons are left as they are.
    /// </summary>
    public override void RestoreDefault()
    {
        Registry.WriteDword(RegistryHive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "HideIcons", 0);
        RestoreDefaultIcons();
        MaybeRestartExplorer();
    }

    private void DeployIconFiles()
    {
        var source = GetPackagedDir();
        string[] names =
        {
            AssetUser, AssetThisPc, AssetLibraries, AssetRecycleEmpty, AssetRecycleFull,
            AssetControlPanel, AssetNetwork, AssetNvrEv, AssetNvrDukkan,
            AssetHdSentinel, AssetSteam, AssetWord, AssetExcel, AssetOffice, AssetPowerPoint, AssetOutlook
        };

        // All sixteen files are checked before the first copy, so a missing one throws
        // FileNotFoundException with nothing copied.
        foreach (var name in names)
        {
            var from = Path.Combine(source, name);
            if (!File.Exists(from))
                throw new FileNotFoundException("Masaüstü ikon paketi eksik: " + name, from);
        }

        // Copies into both icon folders and overwrites existing files, so a rerun refreshes them.
        foreach (var dir in new[] { GetDocumentsIconsDir(), GetPicturesIconsDir() })
        {
            Directory.CreateDirectory(dir);
            foreach (var name in names)
                File.Copy(Path.Combine(source, name), Path.Combine(dir, name), overwrite: true);
        }
    }

    private void EnsureSystemIconsVisible()
    {
        foreach (var clsid in new[] { ClsidUser, ClsidThisPc, ClsidLibraries, ClsidRecycle, ClsidControlPanel, ClsidNetwork })
            Registry.WriteDword(RegistryHive.CurrentUser, HideDesktopIconsNewStartPanel, clsid, 0);
    }

    private void ApplyCustomIcons()
    {
        // Every path uses the Documents folder, which is the path ReadIsEnabled compares against.
        var iconsDir = GetCanonicalIconsDir();
        var userIco = Path.Combine(iconsDir, AssetUser);
        var thisPcIco = Path.Combine(iconsDir, AssetThisPc);
        var librariesIco = Path.Combine(iconsDir, AssetLibraries);
        var recycleEmpty = Path.Combine(iconsDir, AssetRecycleEmpty);
        var recycleFull = Path.Combine(iconsDir, AssetRecycleFull);
        var controlPanelIco = Path.Combine(iconsDir, AssetControlPanel);
        var networkIco = Path.Combine(iconsDir, AssetNetwork);

        SetDefaultIcon(ClsidUser, userIco);
        SetDefaultIcon(ClsidThisPc, thisPcIco);
        SetDefaultIcon(ClsidLibraries, librariesIco);
        SetDefaultIcon(ClsidControlPanel, controlPanelIco);
        SetDefaultIcon(ClsidNetwork, networkIco);
        // The Recycle Bin needs two icons, so it goes through SetRecycleIcons instead of
        // SetDefaultIcon.
        SetRecycleIcons(recycleEmpty, recycleFull);

        ApplyShortcutIcons(iconsDir);
    }

    /// <summary>
    /// Walks the per-user and all-users Desktop and Start Menu Programs folders recursively and
    /// gives each .lnk the icon of its first matching rule.
    /// </summary>
    private void ApplyShortcutIcons(string iconsDir)
    {
        var roots = new[]
        {
            Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
            Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), "Programs")
        };

        foreach (var root in roots)
        {
            // Skips a root whose path came back blank or whose folder does not exist.
            if (string.IsNullOrWhiteSpace(root) || !Directory.Exists(root))
                continue;

            foreach (var lnk in Directory.EnumerateFiles(root, "*.lnk", SearchOption.AllDirectories))
            {
                var name = Path.GetFileName(lnk);
                foreach (var (fileName, pattern) in ShortcutIconRules)
                {
                    if (!System.Text.RegularExpressions.Regex.IsMatch(name, pattern))
                        continue;

                    var source = Path.Combine(iconsDir, fileName);
                    // If the first matching rule's icon file is missing, the shortcut is left
                    // unchanged and later rules are not tried.
                    if (!File.Exists(source))
                        break;

                    TrySetShortcutIcon(lnk, source);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Creates a WScript.Shell COM object for each shortcut, sets the icon with index 0 and saves.
    /// Any exception is swallowed, so one shortcut that cannot be changed does not stop the walk.
    /// </summary>
    private static void TrySetShortcutIcon(string lnkPath, string icoPath)
    {
        try
        {
            var shellType = Type.GetTypeFromProgID("WScript.Shell");
            if (shellType is null)
                return;

            dynamic shell = Activator.CreateInstance(shellType)!;
            dynamic shortcut = shell.CreateShortcut(lnkPath);
            shortcut.IconLocation = icoPath + ",0";
            shortcut.Save();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Writes the unnamed default value of DefaultIcon under both the Explorer and Classes CLSID
    /// roots in the current user hive.
    /// </summary>
    private void SetDefaultIcon(string clsid, string icoPath)
    {
        var explorerKey = ExplorerClsidRoot + @"\" + clsid + @"\DefaultIcon";
        Registry.WriteString(RegistryHive.CurrentUser, explorerKey, string.Empty, icoPath);

        var classesKey = ClassesClsidRoot + @"\" + clsid + @"\DefaultIcon";
        Registry.WriteString(RegistryHive.CurrentUser, classesKey, string.Empty, icoPath);
    }

    private void SetRecycleIcons(string emptyPath, string fullPath)
    {
        // The unnamed value and the "empty" value both take the empty icon, "full" takes the full
        // icon, and the same three values go under both per-user roots.
        var explorerKey = ExplorerClsidRoot + @"\" + ClsidRecycle + @"\DefaultIcon";
        Registry.WriteString(RegistryHive.CurrentUser, explorerKey, string.Empty, emptyPath);
        Registry.WriteString(RegistryHive.CurrentUser, explorerKey, "empty", emptyPath);
        Registry.WriteString(RegistryHive.CurrentUser, explorerKey, "full", fullPath);

        var classesKey = ClassesClsidRoot + @"\" + ClsidRecycle + @"\DefaultIcon";
        Registry.WriteString(RegistryHive.CurrentUser, classesKey, string.Empty, emptyPath);
        Registry.WriteString(RegistryHive.CurrentUser, classesKey, "empty", emptyPath);
        Registry.WriteString(RegistryHive.CurrentUser, classesKey, "full", fullPath);

        // Under this key, value "31" (the empty Recycle Bin) takes the empty icon path and value
        // "32" (the full Recycle Bin) takes the full icon path.
        const string shellIcons = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Icons";
        Registry.WriteString(RegistryHive.LocalMachine, shellIcons, "31", emptyPath);
        Registry.WriteString(RegistryHive.LocalMachine, shellIcons, "32", fullPath);
    }

    /// <summary>
    /// Deletes DefaultIcon and then the whole CLSID subkey under both per-user roots, plus the two
    /// machine-wide Shell Icons values. The HideDesktopIcons values written by
    /// EnsureSystemIconsVisible stay in place.
    /// </summary>
    private void RestoreDefaultIcons()
    {
        foreach (var clsid in new[] { ClsidUser, ClsidThisPc, ClsidLibraries, ClsidRecycle, ClsidControlPanel, ClsidNetwork })
        {
            Registry.DeleteSubKeyTree(RegistryHive.CurrentUser, ExplorerClsidRoot + @"\" + clsid + @"\DefaultIcon");
            Registry.DeleteSubKeyTree(RegistryHive.CurrentUser, ClassesClsidRoot + @"\" + clsid + @"\DefaultIcon");
            Registry.DeleteSubKeyTree(RegistryHive.CurrentUser, ExplorerClsidRoot + @"\" + clsid);
            Registry.DeleteSubKeyTree(RegistryHive.CurrentUser, ClassesClsidRoot + @"\" + clsid);
        }

        const string shellIcons = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Icons";
        Registry.DeleteValue(RegistryHive.LocalMachine, shellIcons, "31");
        Registry.DeleteValue(RegistryHive.LocalMachine, shellIcons, "32");
    }
}
