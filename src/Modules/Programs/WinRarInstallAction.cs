/*
 * Installs or removes an archiver through its setup executable, using the shared installer service
 * for download, process runs and cleanup. Detection looks for the executable in both Program Files
 * folders, then for an uninstall entry. Install does nothing when the program is already present.
 * Otherwise it downloads the setup, runs it with /S, waits and verifies. Uninstall hands off to
 * the service's silent uninstall, matched by entry name.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

public sealed class WinRarInstallAction : IProgramAction
{
    public const string DownloadUrl = "https://www.rarlab.com/rar/winrar-x64-711.exe";

    private readonly ProgramInstallService _installer;

    public WinRarInstallAction(ProgramInstallService installer) => _installer = installer;

    public string Id => "program-winrar";

    public string Title => "WinRAR";

    public string Description =>
        "Resmi rarlab kurucusu, sessiz kurulum. Kuruluysa uygulamayı açar.";

    public string IconGlyph => "\uE7B8";

    /// <summary>
    /// Advertises that UninstallAsync is available for this action.
    /// </summary>
    public bool CanUninstall => true;

    public bool IsInstalled()
    {
        if (ProgramInstallService.FileExistsAny(WinRarExeCandidates()))
            return true;
        return ProgramInstallService.IsUninstallEntryPresent("WinRAR");
    }

    public string? GetLaunchPath() => ProgramInstallService.FirstExisting(WinRarExeCandidates());

    public async Task UninstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        progress.Report(new ProgramInstallProgress("Kaldırılıyor…", 20));
        var ok = await _installer.TrySilentUninstallAsync(cancellationToken, "WinRAR").ConfigureAwait(false);
        // This throws only when the silent uninstall reports false and detection still finds the
        // program. A false result with nothing left installed counts as removed.
        if (!ok && IsInstalled())
            throw new InvalidOperationException("Kaldırma başarısız veya desteklenmiyor.");

        progress.Report(new ProgramInstallProgress("Kaldırıldı", 100));
    }

    public async Task InstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        if (IsInstalled())
        {
            progress.Report(new ProgramInstallProgress("Zaten kurulu", 100));
            ProgramInstallService.TryLaunch(GetLaunchPath());
            return;
        }

        var dest = Path.Combine(_installer.GetDownloadDirectory(), "winrar-x64-711.exe");
        try
        {
            progress.Report(new ProgramInstallProgress("İndiriliyor…", 0));
            var download = new Progress<double>(p =>
                progress.Report(new ProgramInstallProgress($"İndiriliyor… %{p:0}", p * 0.85)));

            await _installer.DownloadFileAsync(DownloadUrl, dest, download, cancellationToken).ConfigureAwait(false);

            progress.Report(new ProgramInstallProgress("Kuruluyor…", 90));
            var exit = await _installer.RunProcessAsync(dest, "/S", cancellationToken).ConfigureAwait(false);
            // Only exit code 0 is accepted from this setup executable; no restart-required code is
            // allowed, unlike the MSI path.
            if (exit != 0)
                throw new InvalidOperationException($"Kurulum çıkış kodu: {exit}");

            // A short wait before detection runs again; a success exit code alone does not finish
            // the install.
            await Task.Delay(1500, cancellationToken).ConfigureAwait(false);
            if (!IsInstalled())
                throw new InvalidOperationException("Kurulum bitti ama program bulunamadı.");

            // Unlike the already-installed path, a fresh install reports completion without
            // launching the program.
            progress.Report(new ProgramInstallProgress("Kurulum tamamlandı", 100));
        }
        finally
        {
            // Tries to remove the downloaded setup file whether installation succeeded, failed or
            // was cancelled.
            _installer.TryDelete(dest);
        }
    }

    private static string[] WinRarExeCandidates() =>
    [
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "WinRAR", "WinRAR.exe"),
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "WinRAR", "WinRAR.exe")
    ];
}
