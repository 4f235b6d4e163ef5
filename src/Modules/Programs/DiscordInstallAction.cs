using LandeBex.Resources;
using LandeBex.Services;
using static LandeBex.Modules.Programs.ProgramCatalog;

namespace LandeBex.Modules.Programs;

/// <summary>
/// Discord from its official Windows installer, run silently (-s). Discord installs per user under
/// LocalAppData\Discord\app-&lt;version&gt; and registers a per-user uninstall entry.
/// </summary>
public sealed class DiscordInstallAction : DelegatingProgramAction
{
    public const string DownloadUrl =
        "https://discord.com/api/downloads/distributions/app/installers/latest?channel=stable&platform=win&arch=x64";

    public DiscordInstallAction(ProgramInstallService installer)
        : base(new SimpleSilentInstallAction(
            installer,
            "program-discord",
            Strings.Program_Discord,
            Strings.Program_Discord_Desc,
            "\uE8BD",
            DownloadUrl,
            "DiscordSetup.exe",
            "-s",
            () => FindExe() != null || IsUninstallPresent("Discord"),
            FindExe))
    {
    }

    /// <summary>Discord.exe of the app-* folder with the highest version, or null when none exists.</summary>
    private static string? FindExe()
    {
        var root = Lp("Discord");
        if (!Directory.Exists(root))
            return null;
        return Directory.GetDirectories(root, "app-*")
            .OrderByDescending(d => Version.TryParse(Path.GetFileName(d)["app-".Length..], out var version) ? version : null)
            .Select(d => Path.Combine(d, "Discord.exe"))
            .FirstOrDefault(File.Exists);
    }
}
