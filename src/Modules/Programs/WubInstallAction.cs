/*
 * Installs a tool by copying a local kit into a per-tool directory supplied by the installer
 * service; nothing is downloaded. The tool counts as installed only when an executable exists in
 * that tools directory. The kit directory serves only as the copy source and as a fallback for
 * launching. Install throws if the kit has no executable. Otherwise it copies up to four known
 * files, checks detection again and launches the tool.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

/// <summary>
/// Yerel Sordum kitinden kurar. Kaynak: D:\Prog\Wub\Wub (çevrimiçi indirme yok).
/// </summary>
public sealed class WubInstallAction : IProgramAction
{
    public const string KitDirectory = @"D:\Prog\Wub\Wub";
    private readonly ProgramInstallService _installer;

    public WubInstallAction(ProgramInstallService installer) => _installer = installer;

    public string Id => "program-wub";

    public string Title => "Windows Update Blocker";

    public string Description =>
        "Yerel Sordum kiti (D:\\Prog\\Wub\\Wub). Çevrimiçi indirme yok; varsa açar.";

    public string IconGlyph => "\uE895";

    /// <summary>
    /// Detection is file-only: only a copy in the tools directory counts as installed, so install
    /// copies the kit there first.
    /// </summary>
    public bool IsInstalled() =>
        ProgramInstallService.FileExistsAny(ExeCandidates()[..2]);

    /// <summary>
    /// Checks all four candidates in order, so it can return the kit's own executable while
    /// IsInstalled is still false.
    /// </summary>
    public string? GetLaunchPath() => ProgramInstallService.FirstExisting(ExeCandidates());

    public async Task InstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        if (IsInstalled())
        {
            progress.Report(new ProgramInstallProgress("Zaten kurulu", 100));
            ProgramInstallService.TryLaunch(GetLaunchPath());
            return;
        }

        // The kit is checked only after the installed check, so an existing tools copy still
        // launches even when the kit directory is gone.
        if (ResolveKitExe() is null)
            throw new FileNotFoundException("WUB kiti bulunamadı. Beklenen: D:\\Prog\\Wub\\Wub\\Wub_x64.exe");

        progress.Report(new ProgramInstallProgress("Hazırlanıyor…", 20));
        var toolsDir = _installer.GetToolsDirectory("Wub");

        // The token only stops the copy from starting. Once the copy is running, it copies every
        // listed file that exists in the kit, overwriting earlier copies, and skips the ones that
        // are absent.
        await Task.Run(() =>
        {
            foreach (var name in new[] { "Wub_x64.exe", "Wub.exe", "Wub.ini", "VersionInfo.txt" })
            {
                var src = Path.Combine(KitDirectory, name);
                if (File.Exists(src))
                    File.Copy(src, Path.Combine(toolsDir, name), overwrite: true);
            }
        }, cancellationToken).ConfigureAwait(false);

        progress.Report(new ProgramInstallProgress("Kuruluyor…", 80));
        // The check passes only when an executable was copied into the tools directory.
        if (!IsInstalled())
            throw new InvalidOperationException("Kurulum bitti ama program bulunamadı.");

        progress.Report(new ProgramInstallProgress("Kurulum tamamlandı", 100));
        ProgramInstallService.TryLaunch(GetLaunchPath());
    }

    /// <summary>
    /// Prefers the 64-bit executable and returns null when neither executable name exists in the
    /// kit.
    /// </summary>
    private static string? ResolveKitExe()
    {
        var x64 = Path.Combine(KitDirectory, "Wub_x64.exe");
        if (File.Exists(x64))
            return x64;
        var x32 = Path.Combine(KitDirectory, "Wub.exe");
        return File.Exists(x32) ? x32 : null;
    }

    /// <summary>
    /// The first two entries are the tools-directory copies that IsInstalled checks through [..2];
    /// the last two are kit paths used only for launching.
    /// </summary>
    private string[] ExeCandidates()
    {
        var tools = _installer.GetToolsDirectory("Wub");
        return
        [
            Path.Combine(tools, "Wub_x64.exe"),
            Path.Combine(tools, "Wub.exe"),
            Path.Combine(KitDirectory, "Wub_x64.exe"),
            Path.Combine(KitDirectory, "Wub.exe")
        ];
    }
}
