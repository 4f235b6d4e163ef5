/*
 * Installs a program by downloading a setup file and running it without user interaction: through
 * msiexec for .msi names, directly for other executables, or after unpacking a .zip and choosing
 * an executable from it. The caller supplies install detection, the launch path and the processes
 * to wait for, so this action only decides how to run the setup and how to judge the outcome. A
 * setup with no silent arguments whose launch path lies under the tools folder is copied there
 * instead of run. Uninstall combines a silent uninstall by name fragments with deleting such a
 * copied file.
 */
using System.Diagnostics;
using LandeBex.Core;
using LandeBex.Resources;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

/// <summary>
/// EXE/MSI indirir ve arka planda kurar. A .zip download is unpacked and the setup inside it is
/// run the same way.
/// </summary>
public sealed class SimpleSilentInstallAction : IProgramAction
{
    private readonly ProgramInstallService _installer;
    private readonly string _id;
    private readonly string _title;
    private readonly string _description;
    private readonly string _icon;
    private readonly string _downloadUrl;
    private readonly string _fileName;
    private readonly string _silentArgs;
    private readonly Func<bool> _isInstalled;
    private readonly Func<string?> _launchPath;
    private readonly bool _requiresAdmin;
    private readonly bool _useShellExecute;
    private readonly string[] _uninstallNameFragments;
    private readonly bool _verifyAuthenticode;
    private readonly bool _launchAfterInstall;
    private readonly string[] _processNamesToWaitFor;

    public SimpleSilentInstallAction(
        ProgramInstallService installer,
        string id,
        string title,
        string description,
        string iconGlyph,
        string downloadUrl,
        string fileName,
        string silentArgs,
        Func<bool> isInstalled,
        Func<string?> launchPath,
        bool requiresAdmin = true,
        bool useShellExecute = false,
        string[]? uninstallNameFragments = null,
        bool verifyAuthenticode = false,
        bool launchAfterInstall = false,
        string[]? processNamesToWaitFor = null)
    {
        _installer = installer;
        _id = id;
        _title = title;
        _description = description;
        _icon = iconGlyph;
        _downloadUrl = downloadUrl;
        _fileName = fileName;
        _silentArgs = silentArgs;
        _isInstalled = isInstalled;
        _launchPath = launchPath;
        _requiresAdmin = requiresAdmin;
        _useShellExecute = useShellExecute;
        // Defaults to the title, so CanUninstall is true unless the caller passes an empty array.
        _uninstallNameFragments = uninstallNameFragments ?? new[] { title };
        _verifyAuthenticode = verifyAuthenticode;
        _launchAfterInstall = launchAfterInstall;
        // An empty list makes the wait loop after the setup end immediately.
        _processNamesToWaitFor = processNamesToWaitFor ?? [];
    }

    public string Id => _id;
    public string Title => _title;
    public string Description => _description;
    public string IconGlyph => _icon;
    public bool RequiresAdministrator => _requiresAdmin;
    public bool CanUninstall => _uninstallNameFragments.Length > 0;

    public bool IsInstalled()
    {
        // An exception from the caller's check means not installed, so a failing check leads to a
        // fresh install rather than an error.
        try { return _isInstalled(); }
        catch { return false; }
    }

    public string? GetLaunchPath()
    {
        try { return _launchPath(); }
        catch { return null; }
    }

    public async Task InstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        if (IsInstalled())
        {
            progress.Report(new ProgramInstallProgress("Zaten kurulu", 100));
            ProgramInstallService.TryLaunch(GetLaunchPath());
            return;
        }

        // The installer goes to the download folder and the finally block deletes it (and what a
        // zip unpacked) whether the install succeeds, fails or is refused.
        var dest = Path.Combine(_installer.GetDownloadDirectory(), _fileName);
        var isZip = _fileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase);
        // The unpack folder is named after the download without its extension, e.g. tool.zip
        // unpacks into a folder named tool beside it.
        var unpackDir = Path.Combine(_installer.GetDownloadDirectory(), Path.GetFileNameWithoutExtension(_fileName));
        try
        {
            progress.Report(new ProgramInstallProgress("İndiriliyor…", 0));
            var dlProgress = new Progress<double>(p =>
                progress.Report(new ProgramInstallProgress($"İndiriliyor… %{p:0}", p * 0.85)));

            await _installer.DownloadFileAsync(
                _downloadUrl,
                dest,
                dlProgress,
                cancellationToken).ConfigureAwait(false);

            progress.Report(new ProgramInstallProgress("Kuruluyor…", 90));

            // From a zip, the first exe whose name says setup is run, else the first exe at all.
            var setup = dest;
            if (isZip)
            {
                _installer.ExtractZip(dest, unpackDir);
                // Ordering by the boolean puts names containing setup first and keeps enumeration
                // order within each group. If no executable exists at all, a FileNotFoundException
                // stops the install.
                setup = Directory.EnumerateFiles(unpackDir, "*.exe", SearchOption.AllDirectories)
                    .OrderByDescending(f => Path.GetFileName(f).Contains("setup", StringComparison.OrdinalIgnoreCase))
                    .FirstOrDefault() ?? throw new FileNotFoundException(Strings.Program_Error_Install, dest);
            }

            // An installer whose signature does not verify, or cannot be verified, is never run;
            // the finally block deletes it.
            if (_verifyAuthenticode && !AuthenticodeVerifier.IsTrusted(setup))
                throw new InvalidOperationException("Kurucunun dijital imzası doğrulanamadı; kurulum durduruldu.");

            int exit;
            if (_fileName.EndsWith(".msi", StringComparison.OrdinalIgnoreCase))
            {
                // Empty arguments give /i "<setup>" /qn /norestart. Arguments without /i are
                // appended after /i "<setup>", e.g. /qn becomes /i "<setup>" /qn. Arguments that
                // already contain /i are used as they are, and the setup path is not inserted.
                var args = string.IsNullOrWhiteSpace(_silentArgs)
                    ? $"/i \"{setup}\" /qn /norestart"
                    : _silentArgs.Contains("/i", StringComparison.OrdinalIgnoreCase)
                        ? _silentArgs
                        : $"/i \"{setup}\" {_silentArgs}";
                exit = await _installer.RunProcessAsync("msiexec.exe", args, cancellationToken)
                    .ConfigureAwait(false);
            }
            else if (string.IsNullOrWhiteSpace(_silentArgs))
            {
                // With no silent arguments, a launch path under the tools folder marks a portable
                // program: the downloaded file is copied there and treated as exit code 0.
                // Otherwise the file is started with true in the position that the last branch
                // fills from _useShellExecute.
                var toolsCopyPath = GuessToolsDestination();
                if (toolsCopyPath != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(toolsCopyPath)!);
                    File.Copy(setup, toolsCopyPath, overwrite: true);
                    exit = 0;
                }
                else
                {
                    exit = await _installer.RunProcessAsync(setup, string.Empty, cancellationToken, null, true)
                        .ConfigureAwait(false);
                }
            }
            else
            {
                exit = await _installer.RunProcessAsync(setup, _silentArgs, cancellationToken, null, _useShellExecute)
                    .ConfigureAwait(false);
            }

            // Some installers hand the work to another process and exit early: while such a
            // process still runs and the program is not detected yet, wait at most 60 s
            // (40 × 1.5 s, like SpotifyInstallAction).
            for (int i = 0; i < 40 && IsWaitedProcessRunning() && !IsInstalled(); i++)
                await Task.Delay(1500, cancellationToken).ConfigureAwait(false);

            // Only 0, 3010 and 1641 count as success. Any other code is still accepted if the
            // program is detected after a further 2 s wait, and a success waits 1.5 s before
            // completing.
            bool exitOk = exit is 0 or 3010 or 1641;
            if (!exitOk)
            {
                await Task.Delay(2000, cancellationToken).ConfigureAwait(false);
                if (!IsInstalled())
                    throw new InvalidOperationException($"Kurulum çıkış kodu: {exit}");
            }
            else
                await Task.Delay(1500, cancellationToken).ConfigureAwait(false);

            progress.Report(new ProgramInstallProgress("Kurulum tamamlandı", 100));
            // Launching after a new install is opt-in, while an existing install is always opened
            // at the top of this method.
            if (_launchAfterInstall)
                ProgramInstallService.TryLaunch(GetLaunchPath());
        }
        finally
        {
            _installer.TryDelete(dest);
            if (isZip)
            {
                // Failures while removing the unpack folder are ignored so they cannot replace the
                // install's own result or exception.
                try
                {
                    if (Directory.Exists(unpackDir))
                        Directory.Delete(unpackDir, true);
                }
                catch
                {
                    /* ignore */
                }
            }
        }
    }

    public async Task UninstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        progress.Report(new ProgramInstallProgress("Kaldırılıyor…", 20));
        // ok starts as the silent uninstall's result and is set to true when a copied portable
        // file is deleted.
        var ok = await _installer.TrySilentUninstallAsync(cancellationToken, _uninstallNameFragments)
            .ConfigureAwait(false);
        var portable = GuessToolsDestination() ?? GetLaunchPath();
        var root = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "LandeBex",
            "Tools");
        // Only a file inside the tools folder under local application data is deleted, whether its
        // path came from the copy guess or from the caller's launch path.
        if (portable != null
            && portable.StartsWith(root, StringComparison.OrdinalIgnoreCase)
            && File.Exists(portable))
        {
            try
            {
                File.Delete(portable);
                ok = true;
            }
            catch
            {
                /* ignore */
            }
        }

        // Failure is reported only when neither step succeeded and the program is still detected.
        if (!ok && IsInstalled())
            throw new InvalidOperationException("Kaldırma başarısız veya desteklenmiyor.");

        progress.Report(new ProgramInstallProgress("Kaldırıldı", 100));
    }

    /// <summary>True while a process with one of the names to wait for is running.</summary>
    private bool IsWaitedProcessRunning() =>
        _processNamesToWaitFor.Any(name =>
        {
            var found = Process.GetProcessesByName(name);
            // Each returned Process holds a handle, so all of them are disposed; only the count is
            // needed.
            foreach (var p in found)
                p.Dispose();
            return found.Length > 0;
        });

    /// <summary>Başlatma yolu Tools klasörü altındaysa o yolu döndürür.</summary>
    private string? GuessToolsDestination()
    {
        try
        {
            // The delegate is called directly here, and any exception falls to the catch below,
            // giving null.
            var path = _launchPath();
            if (string.IsNullOrWhiteSpace(path))
                return null;
            var root = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "LandeBex",
                "Tools");
            if (path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                return path;
        }
        catch
        {
            /* ignore */
        }

        return null;
    }
}
