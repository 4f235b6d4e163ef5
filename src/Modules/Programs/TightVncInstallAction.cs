/*
 * Installs a remote desktop viewer from an MSI downloaded into the installer service's download
 * directory, or launches the viewer if it is already present. Install reports progress from 0 to
 * 100 and runs msiexec silently. It then checks detection again and launches the program. Every
 * outcome tries to delete the downloaded MSI.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

public sealed class TightVncInstallAction : IProgramAction
{
    public const string DownloadUrl =
        "https://www.tightvnc.com/download/2.8.91/tightvnc-2.8.91-gpl-setup-64bit.msi";

    private readonly ProgramInstallService _installer;

    public TightVncInstallAction(ProgramInstallService installer) => _installer = installer;

    public string Id => "program-tightvnc";

    public string Title => "TightVNC";

    public string Description =>
        "Resmi TightVNC MSI, sessiz kurulum. Kuruluysa Viewer açar.";

    public string IconGlyph => "\uE8AF";

    /// <summary>
    /// Returns true if any candidate executable exists or an uninstall entry with this name is
    /// found. The uninstall entry alone is enough, and in that case GetLaunchPath can return null.
    /// </summary>
    public bool IsInstalled() =>
        ProgramInstallService.FileExistsAny(ExeCandidates())
        || ProgramInstallService.IsUninstallEntryPresent("TightVNC");

    public string? GetLaunchPath() => ProgramInstallService.FirstExisting(ExeCandidates());

    public async Task InstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        if (IsInstalled())
        {
            progress.Report(new ProgramInstallProgress("Zaten kurulu", 100));
            ProgramInstallService.TryLaunch(GetLaunchPath());
            return;
        }

        var msiPath = Path.Combine(_installer.GetDownloadDirectory(), "tightvnc-2.8.91-gpl-setup-64bit.msi");
        try
        {
            progress.Report(new ProgramInstallProgress("İndiriliyor…", 0));
            // Download progress p is shown as a whole percent but scaled into the 0–85 range of
            // the overall bar. For example, p = 50 reports 42.5, and the install step then jumps
            // to 90.
            var download = new Progress<double>(p =>
                progress.Report(new ProgramInstallProgress($"İndiriliyor… %{p:0}", p * 0.85)));

            await _installer.DownloadFileAsync(DownloadUrl, msiPath, download, cancellationToken).ConfigureAwait(false);

            progress.Report(new ProgramInstallProgress("Kuruluyor…", 90));
            var exit = await _installer
                .RunProcessAsync("msiexec.exe", $"/i \"{msiPath}\" /qn /norestart", cancellationToken)
                .ConfigureAwait(false);

            // 0 means success, and 3010 is the Windows Installer code for success with a restart
            // required. Any other exit code fails the install.
            if (exit != 0 && exit != 3010)
                throw new InvalidOperationException($"Kurulum çıkış kodu: {exit}");

            // Waits 1.5 seconds, honouring cancellation, before running detection again; a good
            // exit code alone is not taken as proof of installation.
            await Task.Delay(1500, cancellationToken).ConfigureAwait(false);
            if (!IsInstalled())
                throw new InvalidOperationException("Kurulum bitti ama program bulunamadı.");

            progress.Report(new ProgramInstallProgress("Kurulum tamamlandı", 100));
            ProgramInstallService.TryLaunch(GetLaunchPath());
        }
        finally
        {
            // Runs on success, failure and cancellation alike, so every outcome tries to remove
            // the MSI.
            _installer.TryDelete(msiPath);
        }
    }

    private static string[] ExeCandidates() =>
    [
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "TightVNC", "tvnviewer.exe"),
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "TightVNC", "tvnviewer.exe"),
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "TightVNC", "tvnserver.exe"),
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "TightVNC", "tvnserver.exe")
    ];
}
