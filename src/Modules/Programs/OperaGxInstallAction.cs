/*
 * Installs a browser by downloading its setup into the shared download directory and running it
 * with --silent and both the launch and default-browser switches set to 0. It then polls up to 20
 * seconds for the executable or an uninstall entry before launching it. An existing install is
 * only launched. The downloaded setup is deleted in every outcome after the download starts,
 * including failure and cancellation.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

public sealed class OperaGxInstallAction : IProgramAction
{
    public const string DownloadUrl =
        "https://net.geo.opera.com/opera_gx/stable/windows";

    private readonly ProgramInstallService _installer;

    public OperaGxInstallAction(ProgramInstallService installer)
    {
        _installer = installer;
    }

    public string Id => "program-opera-gx";

    public string Title => "Opera GX";

    public string Description =>
        "Resmi Opera GX kurucusu, sessiz kurulum. Kuruluysa açar. Zip’e gömülmez.";

    public string IconGlyph => "\uE12B";

    public bool IsInstalled() =>
        ProgramInstallService.FileExistsAny(ExeCandidates()) ||
        ProgramInstallService.IsUninstallEntryPresent("Opera GX");

    public string? GetLaunchPath() => ProgramInstallService.FirstExisting(ExeCandidates());

    public async Task InstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        if (IsInstalled())
        {
            progress.Report(new ProgramInstallProgress("Zaten kurulu", 100));
            ProgramInstallService.TryLaunch(GetLaunchPath());
            return;
        }

        var setupPath = Path.Combine(_installer.GetDownloadDirectory(), "Opera_GX_Setup_x64.exe");

        try
        {
            progress.Report(new ProgramInstallProgress("İndiriliyor…", 0));
            // The download fills 0 to 85 percent. For example, p = 60 reports 51.
            var dlProgress = new Progress<double>(p =>
                progress.Report(new ProgramInstallProgress($"İndiriliyor… %{p:0}", p * 0.85)));

            await _installer.DownloadFileAsync(DownloadUrl, setupPath, dlProgress, cancellationToken).ConfigureAwait(false);

            progress.Report(new ProgramInstallProgress("Kuruluyor…", 90));
            var exitCode = await _installer.RunProcessAsync(
                setupPath,
                "--silent --launchopera=0 --setdefaultbrowser=0",
                cancellationToken).ConfigureAwait(false);

            // A non-zero exit code fails immediately, before the detection poll.
            if (exitCode != 0)
            {
                throw new InvalidOperationException($"Kurulum çıkış kodu: {exitCode}");
            }

            // Waits one second per try and stops early once the browser is detected. Cancellation
            // throws out of the wait and still reaches the finally block.
            for (var i = 0; i < 20 && !IsInstalled(); i++)
            {
                await Task.Delay(1000, cancellationToken).ConfigureAwait(false);
            }

            if (!IsInstalled())
            {
                throw new InvalidOperationException("Kurulum bitti ama program bulunamadı.");
            }

            progress.Report(new ProgramInstallProgress("Kurulum tamamlandı", 100));
            ProgramInstallService.TryLaunch(GetLaunchPath());
        }
        finally
        {
            // Runs after success, failure and cancellation alike.
            _installer.TryDelete(setupPath);
        }
    }

    /// <summary>
    /// The per-user LocalAppData path is listed first, so GetLaunchPath prefers it over the Program
    /// Files copies.
    /// </summary>
    private static string[] ExeCandidates()
    {
        return
        [
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Programs",
                "Opera GX",
                "opera.exe"),
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                "Opera GX",
                "opera.exe"),
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                "Opera GX",
                "opera.exe")
        ];
    }
}
