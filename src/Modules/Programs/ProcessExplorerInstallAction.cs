/*
 * Installs a portable tool by downloading a zip into the download directory, extracting it into
 * the service's tools folder for it, and launching the extracted executable. Detection is
 * file-only: any of three executable paths counts, with no uninstall-entry check, and the first
 * existing path is the one launched. The zip is removed whether extraction succeeds or fails.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

/// <summary>Resmi Sysinternals ZIP — portable. İndirip araç klasörüne kurar; varsa açar.</summary>
public sealed class ProcessExplorerInstallAction : IProgramAction
{
    public const string DownloadUrl =
        "https://download.sysinternals.com/files/ProcessExplorer.zip";

    private readonly ProgramInstallService _installer;

    public ProcessExplorerInstallAction(ProgramInstallService installer)
    {
        _installer = installer;
    }

    public string Id => "program-process-explorer";

    public string Title => "Process Explorer";

    public string Description =>
        "Resmi Sysinternals ZIP (taşınabilir). İndirip LocalAppData’ya kurar; varsa açar.";

    public string IconGlyph => "\uE7F4";

    public bool IsInstalled() => ProgramInstallService.FileExistsAny(ExeCandidates());

    public string? GetLaunchPath() => ProgramInstallService.FirstExisting(ExeCandidates());

    public async Task InstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        if (IsInstalled())
        {
            progress.Report(new ProgramInstallProgress("Zaten kurulu", 100));
            ProgramInstallService.TryLaunch(GetLaunchPath());
            return;
        }

        var zipPath = Path.Combine(_installer.GetDownloadDirectory(), "ProcessExplorer.zip");
        var toolsDir = _installer.GetToolsDirectory("ProcessExplorer");

        try
        {
            progress.Report(new ProgramInstallProgress("İndiriliyor…", 0));
            // The download fills 0 to 80 percent. For example, p = 50 reports 40, and the bar then
            // jumps to 85 for extraction.
            var dlProgress = new Progress<double>(p =>
                progress.Report(new ProgramInstallProgress($"İndiriliyor… %{p:0}", p * 0.8)));

            await _installer.DownloadFileAsync(DownloadUrl, zipPath, dlProgress, cancellationToken).ConfigureAwait(false);

            progress.Report(new ProgramInstallProgress("Kuruluyor…", 85));
            // Extraction runs on the thread pool. The token only prevents it from starting; it
            // does not stop an extraction already running.
            await Task.Run(() => _installer.ExtractZip(zipPath, toolsDir), cancellationToken).ConfigureAwait(false);

            // Since detection failed before the download, this fails when extraction produced
            // neither tools-folder executable, unless the LocalAppData path has since appeared.
            if (!IsInstalled())
            {
                throw new InvalidOperationException("Kurulum bitti ama program bulunamadı.");
            }

            progress.Report(new ProgramInstallProgress("Kurulum tamamlandı", 100));
            ProgramInstallService.TryLaunch(GetLaunchPath());
        }
        finally
        {
            _installer.TryDelete(zipPath);
        }
    }

    /// <summary>
    /// procexp64.exe is listed before procexp.exe, so GetLaunchPath picks it when both are
    /// extracted.
    /// </summary>
    private string[] ExeCandidates()
    {
        var toolsDir = _installer.GetToolsDirectory("ProcessExplorer");
        return
        [
            Path.Combine(toolsDir, "procexp64.exe"),
            Path.Combine(toolsDir, "procexp.exe"),
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Programs",
                "ProcessExplorer",
                "procexp64.exe")
        ];
    }
}
