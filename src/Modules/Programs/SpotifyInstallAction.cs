/*
 * Downloads the program's full x64 setup, installs it silently and then opens it. When the app
 * runs elevated, the setup is started through runas.exe with a lower trust level. If that does not
 * yield a detected install, the setup's /extract option unpacks it into the tool folder instead.
 * Detection accepts an executable in the roaming or local app data folders or in the tool folder,
 * or an uninstall entry found by name. The downloaded setup is passed for deletion in a finally
 * block.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

public sealed class SpotifyInstallAction : IProgramAction
{
    public const string DownloadUrl = "https://download.scdn.co/SpotifyFullSetupX64.exe";

    private readonly ProgramInstallService _installer;

    public SpotifyInstallAction(ProgramInstallService installer) => _installer = installer;

    public string Id => "program-spotify";
    public string Title => "Spotify";
    public string Description =>
        "Resmi Spotify Full Setup (x64). İndirip sessiz kurar; varsa açar. Zip’e gömülmez.";
    public string IconGlyph => "\uE8D6";

    /// <summary>
    /// An uninstall entry alone counts as installed, so IsInstalled can be true while GetLaunchPath
    /// finds no executable.
    /// </summary>
    public bool IsInstalled() =>
        ProgramInstallService.FileExistsAny(ExeCandidates())
        || ProgramInstallService.IsUninstallEntryPresent("Spotify");

    public string? GetLaunchPath() => ProgramInstallService.FirstExisting(ExeCandidates());

    /// <summary>
    /// Yönetici olarak çalışılıyorsa kurulum normal kullanıcı yetkisiyle denenir, olmazsa araçlar klasörüne çıkarılır.
    /// /skip-app-launch ile kurulum sonrası başlatma atlanır.
    /// </summary>
    public async Task InstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        if (IsInstalled())
        {
            progress.Report(new ProgramInstallProgress("Zaten kurulu", 100));
            ProgramInstallService.TryLaunch(GetLaunchPath());
            return;
        }

        var setupPath = Path.Combine(_installer.GetDownloadDirectory(), "SpotifyFullSetupX64.exe");
        try
        {
            progress.Report(new ProgramInstallProgress("İndiriliyor…", 0));
            // The download fills 0–85 of the bar, and 90 is reported before the setup runs.
            var dlProgress = new Progress<double>(p =>
                progress.Report(new ProgramInstallProgress($"İndiriliyor… %{p:0}", p * 0.85)));

            await _installer.DownloadFileAsync(
                DownloadUrl,
                setupPath,
                dlProgress,
                cancellationToken).ConfigureAwait(false);

            progress.Report(new ProgramInstallProgress("Kuruluyor…", 90));

            if (ElevationService.IsRunningAsAdministrator())
            {
                var exit = await RunDeelevatedSilentAsync(setupPath, cancellationToken).ConfigureAwait(false);
                // The polling wait runs only after exit code 0; any other code goes straight to
                // the extract fallback.
                bool installed = exit == 0 && await WaitUntilInstalledAsync(cancellationToken).ConfigureAwait(false);

                if (!installed)
                {
                    var toolsDir = _installer.GetToolsDirectory("Spotify");
                    // The fallback runs the setup from this elevated process with /extract into
                    // the tool folder, which is the third ExeCandidates location. It then waits
                    // 1.5 s before the final check.
                    exit = await _installer.RunProcessAsync(
                        setupPath,
                        $"/extract \"{toolsDir}\"",
                        cancellationToken).ConfigureAwait(false);
                    if (exit != 0)
                        throw new InvalidOperationException($"Kurulum çıkış kodu: {exit}");
                    await Task.Delay(1500, cancellationToken).ConfigureAwait(false);
                }
            }
            else
            {
                var exit = await _installer.RunProcessAsync(
                    setupPath,
                    "/silent /skip-app-launch",
                    cancellationToken).ConfigureAwait(false);
                // Without elevation, a non-zero exit fails at once. The wait's result is ignored
                // because the check below throws if nothing was detected.
                if (exit != 0)
                    throw new InvalidOperationException($"Kurulum çıkış kodu: {exit}");
                await WaitUntilInstalledAsync(cancellationToken).ConfigureAwait(false);
            }

            if (!IsInstalled())
                throw new InvalidOperationException("Kurulum bitti ama program bulunamadı.");

            progress.Report(new ProgramInstallProgress("Kurulum tamamlandı", 100));
            ProgramInstallService.TryLaunch(GetLaunchPath());
        }
        finally
        {
            _installer.TryDelete(setupPath);
        }
    }

    /// <summary>
    /// runas.exe /trustlevel:0x20000 ile normal kullanıcı token'ıyla sessiz kurulum başlatır.
    /// /skip-app-launch sayesinde kurulum sonrası Spotify açılmaz.
    /// </summary>
    private async Task<int> RunDeelevatedSilentAsync(
        string setupPath, CancellationToken ct)
    {
        // The setup path is quoted inside the command that runas.exe receives.
        var inner     = $"\"{setupPath}\" /silent /skip-app-launch";
        var startInfo = new System.Diagnostics.ProcessStartInfo
        {
            FileName               = "runas.exe",
            Arguments              = $"/trustlevel:0x20000 {inner}",
            UseShellExecute        = false,
            CreateNoWindow         = true,
            RedirectStandardOutput = true,
            RedirectStandardError  = true,
        };

        using var process = System.Diagnostics.Process.Start(startInfo)
                         ?? throw new InvalidOperationException($"Başlatılamadı: {setupPath}");
        // The returned code is the exit code of the runas.exe process that was started. Cancelling
        // ends the wait with an exception but does not stop that process.
        await process.WaitForExitAsync(ct).ConfigureAwait(false);
        return process.ExitCode;
    }

    /// <summary>Kurulum sessiz çalıştığından dosyanın ortaya çıkmasını bekler (max 60 sn).</summary>
    private async Task<bool> WaitUntilInstalledAsync(CancellationToken cancellationToken)
    {
        for (int i = 0; i < 40; i++) // 40 × 1.5 s = 60 s
        {
            // This makes up to 40 checks 1.5 s apart plus one last check after the final delay, so
            // at most 41 checks in about 60 s.
            if (IsInstalled())
                return true;
            await Task.Delay(1500, cancellationToken).ConfigureAwait(false);
        }

        return IsInstalled();
    }

    private string[] ExeCandidates()
    {
        // Order matters only for GetLaunchPath: roaming app data comes first, then local app data,
        // then the tool folder in two casings.
        var toolsDir = _installer.GetToolsDirectory("Spotify");
        return new[]
        {
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Spotify", "Spotify.exe"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Spotify", "Spotify.exe"),
            Path.Combine(toolsDir, "Spotify.exe"),
            Path.Combine(toolsDir, "spotify.exe"),
        };
    }
}
