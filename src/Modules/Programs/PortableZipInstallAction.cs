/*
 * Installs a portable tool by downloading one file into the download folder and then placing an
 * executable with the configured exe name in the tool's own folder under the tools directory. It
 * gets there either by extracting an archive or by copying the downloaded file directly. That
 * single top-level executable is the only installed check, and IsInstalled, GetLaunchPath and the
 * post-install check all depend on it. A finally block asks for the download to be deleted.
 * Uninstalling deletes the executable and then the whole tool folder.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

/// <summary>Zip içeriğini araçlar klasöründeki &lt;ToolFolder&gt;/ altına çıkarır.</summary>
public sealed class PortableZipInstallAction : IProgramAction
{
    private readonly ProgramInstallService _installer;
    private readonly string _id;
    private readonly string _title;
    private readonly string _description;
    private readonly string _icon;
    private readonly string _downloadUrl;
    private readonly string _zipFileName;
    private readonly string _toolFolder;
    private readonly string _exeName;

    public PortableZipInstallAction(
        ProgramInstallService installer,
        string id,
        string title,
        string description,
        string iconGlyph,
        string downloadUrl,
        string zipFileName,
        string toolFolder,
        string exeName)
    {
        _installer = installer;
        _id = id;
        _title = title;
        _description = description;
        _icon = iconGlyph;
        _downloadUrl = downloadUrl;
        _zipFileName = zipFileName;
        _toolFolder = toolFolder;
        _exeName = exeName;
    }

    public string Id => _id;
    public string Title => _title;
    public string Description => _description;
    public string IconGlyph => _icon;
    public bool RequiresAdministrator => false;
    public bool CanUninstall => true;

    public bool IsInstalled() => GetLaunchPath() != null;

    public string? GetLaunchPath()
    {
        // Only the top level of the tool folder is checked, so an executable nested deeper does
        // not count until it is copied up.
        var path = Path.Combine(_installer.GetToolsDirectory(_toolFolder), _exeName);
        return File.Exists(path) ? path : null;
    }

    public async Task InstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        // An installed tool is not downloaded again; it is opened instead, and progress jumps
        // straight to 100.
        if (IsInstalled())
        {
            progress.Report(new ProgramInstallProgress("Zaten kurulu", 100));
            ProgramInstallService.TryLaunch(GetLaunchPath());
            return;
        }

        var zipPath = Path.Combine(_installer.GetDownloadDirectory(), _zipFileName);
        var destDir = _installer.GetToolsDirectory(_toolFolder);
        try
        {
            progress.Report(new ProgramInstallProgress("İndiriliyor…", 0));
            // Download progress is scaled to 0–85 of the overall bar, e.g. 50 percent downloaded
            // reports 42.5, which leaves room for the fixed 90 reported before extraction.
            var dlProgress = new Progress<double>(p =>
                progress.Report(new ProgramInstallProgress($"İndiriliyor… %{p:0}", p * 0.85)));

            await _installer.DownloadFileAsync(
                _downloadUrl,
                zipPath,
                dlProgress,
                cancellationToken).ConfigureAwait(false);

            progress.Report(new ProgramInstallProgress("Kuruluyor…", 90));
            if (_zipFileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
            {
                _installer.ExtractZip(zipPath, destDir);
                // If an archive keeps the executable in a subfolder, the check below would fail,
                // so the first match found recursively is copied up to the tool folder's top
                // level.
                if (GetLaunchPath() == null)
                {
                    var found = Directory.EnumerateFiles(destDir, _exeName, SearchOption.AllDirectories).FirstOrDefault();
                    if (found != null)
                        File.Copy(found, Path.Combine(destDir, _exeName), overwrite: true);
                }
            }
            else
            {
                // Düz exe indirildi (ör. Rufus)
                File.Copy(zipPath, Path.Combine(destDir, _exeName), overwrite: true);
            }

            if (GetLaunchPath() == null)
                throw new InvalidOperationException("Kurulum bitti ama program bulunamadı.");

            progress.Report(new ProgramInstallProgress("Kurulum tamamlandı", 100));
        }
        finally
        {
            // This runs after success, failure or cancellation, so a partial or finished download
            // is removed in every case.
            _installer.TryDelete(zipPath);
        }
    }

    public Task UninstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        progress.Report(new ProgramInstallProgress("Kaldırılıyor…", 40));
        var exe = GetLaunchPath();
        if (exe != null && File.Exists(exe))
            File.Delete(exe);
        // Errors while deleting the folder are swallowed, but a failing delete of the executable
        // above still reaches the caller.
        try
        {
            var dir = _installer.GetToolsDirectory(_toolFolder);
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }
        catch
        {
            /* ignore */
        }

        progress.Report(new ProgramInstallProgress("Kaldırıldı", 100));
        return Task.CompletedTask;
    }
}
