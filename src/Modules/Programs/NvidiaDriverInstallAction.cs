/*
 * Installs the graphics driver for the first GPU the resolver detects. The resolver picks the
 * latest driver offer for that GPU, and the shared install service downloads it into its download
 * directory. The setup is run silently first. If that does not succeed, it is started elevated so
 * the user can finish it. Progress climbs from 5 to 100 through detection, resolution, download
 * (28 to 83) and installation. The downloaded setup is deleted after a silent success or any
 * failure, but it is kept when the interactive installer is started.
 */
using System.Diagnostics;
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

public sealed class NvidiaDriverInstallAction : IProgramAction
{
    private readonly ProgramInstallService _installer;
    private readonly NvidiaDriverResolver _resolver;

    /// <summary>
    /// Builds its own resolver. The second constructor lets a caller supply one instead.
    /// </summary>
    public NvidiaDriverInstallAction(ProgramInstallService installer) : this(installer, new NvidiaDriverResolver())
    {
    }

    public NvidiaDriverInstallAction(ProgramInstallService installer, NvidiaDriverResolver resolver)
    {
        _installer = installer;
        _resolver = resolver;
    }

    public string Id => "program-nvidia-driver";
    public string Title => "NVIDIA Sürücü";

    public string Description =>
        "NVIDIA GPU’yu tespit eder, doğru Game Ready/Studio sürücüyü indirir ve kurar. Sürücü zip’e gömülmez.";

    public string IconGlyph => "\uE7F3";

    public bool RequiresAdministrator => true;

    /// <summary>
    /// Always reports not installed, so InstallAsync never skips to launching, and GetLaunchPath
    /// has nothing to offer.
    /// </summary>
    public bool IsInstalled() => false;

    public string? GetLaunchPath() => null;

    public async Task InstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        progress.Report(new ProgramInstallProgress("NVIDIA GPU tespit ediliyor…", 5));
        var gpus = _resolver.DetectGpus();
        // An empty list aborts before any network access. Otherwise only the first GPU in the list
        // is used.
        if (gpus.Count == 0)
        {
            throw new InvalidOperationException("NVIDIA GPU bulunamadı (PnP ekran bağdaştırıcıları).");
        }

        var gpu = gpus[0];
        progress.Report(new ProgramInstallProgress($"Tespit: {gpu.Name}", 12));
        progress.Report(new ProgramInstallProgress("Uygun sürücü çözümleniyor…", 18));

        // Resolves the offer for that one GPU. Its version, product id, product name, channel flag
        // and download URL drive every later step.
        var offer = await _resolver.ResolveLatestAsync(gpu, cancellationToken).ConfigureAwait(false);
        var channel = offer.IsStudio ? "Studio" : "Game Ready";
        progress.Report(new ProgramInstallProgress($"Sürücü {offer.Version} ({channel}) — {offer.ProductName}", 25));

        // The version and product id come from the resolved offer, so characters that are invalid
        // in file names are replaced before the path is built.
        var fileName = SanitizeFileName($"NVIDIA_{offer.Version}_{offer.ProductId}.exe");
        var setupPath = Path.Combine(_installer.GetDownloadDirectory(), fileName);

        try
        {
            progress.Report(new ProgramInstallProgress("İndiriliyor…", 28));
            // Maps the download percentage p (0 to 100) onto 28 to 83 overall. For example, p = 50
            // reports 28 + 27.5 = 55.5.
            var dlProgress = new Progress<double>(p =>
                progress.Report(new ProgramInstallProgress($"İndiriliyor… %{p:0}", 28 + p * 0.55)));
            await _installer.DownloadFileAsync(offer.DownloadUrl, setupPath, dlProgress, cancellationToken).ConfigureAwait(false);

            // A missing file, or one smaller than 1,000,000 bytes, counts as a failed download
            // whatever DownloadFileAsync did.
            if (!File.Exists(setupPath) || new FileInfo(setupPath).Length < 1_000_000)
            {
                throw new InvalidOperationException("İndirme başarısız oldu. İnternet bağlantınızı kontrol edin.");
            }

            progress.Report(new ProgramInstallProgress("Kuruluyor…", 88));
            var silentExitCode = await TrySilentInstallAsync(setupPath, cancellationToken).ConfigureAwait(false);
            // Exit codes 0 and 1 both count as success. Any other code, or null when the process
            // could not be run, falls through to the interactive installer.
            if (silentExitCode is 0 or 1)
            {
                _installer.TryDelete(setupPath);
                progress.Report(new ProgramInstallProgress("Kurulum tamamlandı", 100));
                return;
            }

            progress.Report(new ProgramInstallProgress("Sessiz kurulum uygun değil; kurucu açılıyor…", 92));
            // The elevated installer is only started, not waited on. So the 100 report means
            // launched, not finished, and the setup file is left on disk.
            await LaunchInteractiveAsync(setupPath, cancellationToken).ConfigureAwait(false);
            progress.Report(new ProgramInstallProgress("Kurucu başlatıldı — kurulumu tamamlayın", 100));
        }
        catch
        {
            // Any failure, cancellation included, removes the downloaded file before rethrowing.
            _installer.TryDelete(setupPath);
            throw;
        }
    }

    /// <summary>
    /// Returns the installer's exit code, or null when running it throws anything other than
    /// cancellation. Cancellation is rethrown so the caller's cleanup and rethrow still happen.
    /// </summary>
    private async Task<int?> TrySilentInstallAsync(string setupPath, CancellationToken cancellationToken)
    {
        try
        {
            return await _installer.RunProcessAsync(setupPath, "-s -noreboot", cancellationToken).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Starts the setup through the shell with the runas verb, which requests elevation. A null
    /// Process becomes an error. The method then waits two seconds, which cancellation can cut
    /// short, and disposes the handle without waiting for the installer to exit.
    /// </summary>
    private static async Task LaunchInteractiveAsync(string setupPath, CancellationToken cancellationToken)
    {
        var startInfo = new ProcessStartInfo
        {
            FileName = setupPath,
            UseShellExecute = true,
            Verb = "runas"
        };
        using var process = Process.Start(startInfo) ?? throw new InvalidOperationException("Kurulum başarısız oldu.");
        await Task.Delay(2000, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Replaces every character invalid in a file name with an underscore. For example,
    /// NVIDIA_1/2_X.exe becomes NVIDIA_1_2_X.exe.
    /// </summary>
    private static string SanitizeFileName(string name)
    {
        foreach (var c in Path.GetInvalidFileNameChars())
        {
            name = name.Replace(c, '_');
        }

        return name;
    }
}
