/*
 * Adds or removes a per-user right-click entry on folders that runs a bundled PowerShell share
 * script on the clicked folder. Enabling writes shell and command keys under the current user's
 * Directory and Folder classes. Disabling deletes those key trees plus a Directory Background
 * tree. The enabled state is read back from the Directory key's text alone. Both directions end by
 * calling the base class's Explorer-restart step.
 */
using LandeBex.Core;
using LandeBex.Services;
using Microsoft.Win32;

namespace LandeBex.Modules.Network;

internal sealed class NetworkShareContextMenuTweak : TweakBase
{
    internal const string ShellKeyName = "SelletixAgPaylasim";
    private const string DirectoryShell = @"Software\Classes\Directory\shell\SelletixAgPaylasim";
    private const string DirectoryCommand = @"Software\Classes\Directory\shell\SelletixAgPaylasim\command";
    private const string DirectoryBackgroundShell = @"Software\Classes\Directory\Background\shell\SelletixAgPaylasim";
    private const string FolderShell = @"Software\Classes\Folder\shell\SelletixAgPaylasim";

    private const string MenuText = "Ağ paylaşımına aç";

    public NetworkShareContextMenuTweak(RegistryPolicyService registry, ExplorerRestartService explorer)
        : base(registry, explorer)
    {
    }

    public override string Id => "network.share-context-menu";

    public override string Title => "Ağ paylaşım verme";

    public override string Description =>
        "Açıkken klasörlere sağ tık → “Ağ paylaşımına aç”. SMB paylaşımı oluşturur (Everyone). Kapalıyken menü kalkar.";

    public override string IconGlyph => "\uE8CE";

    public override bool RequiresExplorerRestart => true;

    public override bool ReadIsEnabled()
    {
        // Reads the value that Apply sets to MenuText. A failed read, a missing value or blank
        // text counts as off, and so does any text that is not an exact ordinal match for
        // MenuText.
        var result = Registry.ReadString(RegistryHive.CurrentUser, DirectoryShell, "");
        if (!result.Success || result.ValueMissing || string.IsNullOrWhiteSpace(result.Value))
            return false;
        return result.Value.Equals(MenuText, StringComparison.Ordinal);
    }

    public override void Apply(bool enabled)
    {
        if (enabled)
        {
            var scriptPath = ResolveShareScriptPath();
            // The script is checked before any registry write, so a missing script throws without
            // leaving a half-created menu entry.
            if (!File.Exists(scriptPath))
                throw new FileNotFoundException("Paylaşım betiği bulunamadı (Assets\\Scripts\\Share-Folder.ps1).", scriptPath);

            // %1 is replaced by Explorer with the clicked folder path; the quotes keep paths with
            // spaces as one argument, and the trailing \. keeps a drive root's backslash (C:\)
            // from escaping the closing quote.
            var command = $"powershell.exe -NoProfile -ExecutionPolicy Bypass -WindowStyle Hidden -File \"{scriptPath}\" \"%1\\.\"";
            // The Directory and Folder keys both get the same text and command, but only the
            // Directory key also gets an icon and a single-selection model.
            Registry.WriteString(RegistryHive.CurrentUser, DirectoryShell, "", MenuText);
            Registry.WriteString(RegistryHive.CurrentUser, DirectoryShell, "Icon", "imageres.dll,-1001");
            Registry.WriteString(RegistryHive.CurrentUser, DirectoryShell, "MultiSelectModel", "Single");
            Registry.WriteString(RegistryHive.CurrentUser, DirectoryCommand, "", command);
            Registry.WriteString(RegistryHive.CurrentUser, FolderShell, "", MenuText);
            Registry.WriteString(RegistryHive.CurrentUser, @"Software\Classes\Folder\shell\SelletixAgPaylasim\command", "", command);
        }
        else
        {
            // Deleting each shell key's tree also removes its command subkey; the Background tree
            // is removed too.
            Registry.DeleteSubKeyTree(RegistryHive.CurrentUser, DirectoryShell);
            Registry.DeleteSubKeyTree(RegistryHive.CurrentUser, FolderShell);
            Registry.DeleteSubKeyTree(RegistryHive.CurrentUser, DirectoryBackgroundShell);
        }

        MaybeRestartExplorer();
    }

    /// <summary>
    /// The default state is the menu being absent.
    /// </summary>
    public override void RestoreDefault() => Apply(false);

    internal static string ResolveShareScriptPath()
    {
        string[] candidates =
        [
            Path.Combine(AppContext.BaseDirectory, "Assets", "Scripts", "Share-Folder.ps1"),
            Path.Combine(AppContext.BaseDirectory, "Scripts", "Share-Folder.ps1")
        ];
        // Returns the first candidate path that exists, or otherwise the Assets path. For example,
        // when neither file exists, Apply's existence check fails on the Assets path and reports
        // that path in the exception.
        return candidates.FirstOrDefault(File.Exists) ?? candidates[0];
    }
}
