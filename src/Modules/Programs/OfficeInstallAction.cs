/*
 * Installs an office suite from a kit directory. When no local kit is found, it downloads a remote
 * zip and unpacks it into packages\Office-Volume beside the application. A kit is a directory
 * holding either Office\setup.exe or Run.exe. Office\setup.exe is run with a generated silent XML
 * configuration, while Run.exe is run through the shell, and setup.exe wins when both exist.
 * Progress runs 0 to 70 for the download and 75 to 85 for preparing. It then restarts at 5 and
 * climbs to at most 92 while setup runs, and reports 85 to 98 while polling up to 30 seconds for
 * detection. Detection and uninstall use the same three uninstall display names.
 */
using System.IO.Compression;
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

public sealed class OfficeInstallAction : IProgramAction
{
    public const string PackagesRelativePath = @"packages\Office-Volume";

    public const string RemoteKitZipUrl = "https://downloads.example/office.zip";

    private readonly ProgramInstallService _installer;

    public OfficeInstallAction(ProgramInstallService installer)
    {
        _installer = installer;
    }

    public string Id => "program-microsoft-office";

    public string Title => "Microsoft Office";

    public string Description =>
        "Opsiyonel yan paket: yerel packages\\Office-Volume veya uzaktan office.zip indirip kurar. Kuruluysa Word açar.";

    public string IconGlyph => "\uE8A5";

    public bool CanUninstall => true;

    public bool IsInstallReady => true;

    public string? UnavailableStatus => null;

    public bool IsInstalled()
    {
        // The Word paths are checked first. Uninstall entries are the fallback, so the suite can
        // count as installed even when GetLaunchPath is null.
        if (ProgramInstallService.FileExistsAny(WordExeCandidates()))
        {
            return true;
        }

        return ProgramInstallService.IsUninstallEntryPresent("Microsoft Office", "Microsoft 365", "Office 16 Click-to-Run");
    }

    public string? GetLaunchPath() => ProgramInstallService.FirstExisting(WordExeCandidates());

    public async Task UninstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        progress.Report(new ProgramInstallProgress("Kaldırılıyor…", 20));
        // Tries a silent uninstall under any of the three display names. A false result is only an
        // error if the suite is still detected afterwards. Otherwise removal is reported.
        var silent = await _installer.TrySilentUninstallAsync(cancellationToken, "Microsoft Office", "Microsoft 365", "Office 16 Click-to-Run").ConfigureAwait(false);
        if (!silent && IsInstalled())
        {
            throw new InvalidOperationException("Kaldırma başarısız veya desteklenmiyor.");
        }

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

        var kitRoot = ResolveKitRoot();
        // The remote download runs only when no candidate directory holds a kit. Non-cancellation
        // failures are wrapped in DirectoryNotFoundException with the original message appended,
        // while cancellation passes through unchanged.
        if (kitRoot is null)
        {
            try
            {
                kitRoot = await EnsureKitFromRemoteAsync(progress, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new DirectoryNotFoundException(
                    @"Office kurulum kiti bulunamadı. Beklenen: portable klasörde packages\Office-Volume (opsiyonel yan paket). " + ex.Message, ex);
            }
        }

        if (kitRoot is null)
        {
            throw new DirectoryNotFoundException(
                @"Office kurulum kiti bulunamadı. Beklenen: portable klasörde packages\Office-Volume (opsiyonel yan paket).");
        }

        var setupExe = Path.Combine(kitRoot, "Office", "setup.exe");
        var runExe = Path.Combine(kitRoot, "Run.exe");

        progress.Report(new ProgramInstallProgress("Kuruluyor…", 5));

        int exitCode;
        // With setup.exe, the Office folder is the working directory, no shell is used, and
        // /configure gets the quoted XML path. Run.exe is only used when setup.exe is absent; it
        // runs through the shell, from the kit root, with no arguments.
        if (File.Exists(setupExe))
        {
            var configPath = WriteSilentConfiguration(kitRoot);
            exitCode = await RunWithProgressAsync(
                    setupExe,
                    $"/configure \"{configPath}\"",
                    Path.Combine(kitRoot, "Office"),
                    useShellExecute: false,
                    progress,
                    cancellationToken)
                .ConfigureAwait(false);
        }
        else if (File.Exists(runExe))
        {
            exitCode = await RunWithProgressAsync(runExe, string.Empty, kitRoot, useShellExecute: true, progress, cancellationToken)
                .ConfigureAwait(false);
        }
        else
        {
            throw new FileNotFoundException(
                @"Office kurulum kiti bulunamadı. Beklenen: portable klasörde packages\Office-Volume (opsiyonel yan paket).");
        }

        // Any non-zero exit code fails the install before detection is checked.
        if (exitCode != 0)
        {
            throw new InvalidOperationException($"Kurulum çıkış kodu: {exitCode}");
        }

        // Polls once a second for up to 30 tries and stops as soon as IsInstalled is true. It
        // reports 85 + i, so i = 10 shows 95, capped at 98.
        for (var i = 0; i < 30 && !IsInstalled(); i++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            progress.Report(new ProgramInstallProgress("Kuruluyor…", Math.Min(98, 85 + i)));
            await Task.Delay(1000, cancellationToken).ConfigureAwait(false);
        }

        if (!IsInstalled())
        {
            throw new InvalidOperationException("Kurulum bitti ama program bulunamadı.");
        }

        progress.Report(new ProgramInstallProgress("Kurulum tamamlandı", 100));
    }

    /// <summary>
    /// Returns the first candidate directory that exists and contains Run.exe or Office\setup.exe.
    /// A directory with neither is skipped, and null means no kit was found anywhere.
    /// </summary>
    internal static string? ResolveKitRoot()
    {
        foreach (var candidate in KitRootCandidates())
        {
            if (!Directory.Exists(candidate))
            {
                continue;
            }

            if (File.Exists(Path.Combine(candidate, "Run.exe")) ||
                File.Exists(Path.Combine(candidate, "Office", "setup.exe")))
            {
                return candidate;
            }
        }

        return null;
    }

    /// <summary>
    /// Downloads the zip, extracts it into a scratch folder under packages beside the executable,
    /// and locates the kit inside. It then moves the kit to packages\Office-Volume, replacing any
    /// existing copy, and returns the resolved kit root or throws. The scratch folder is emptied
    /// first so files from an earlier extraction are not picked up as the kit.
    /// </summary>
    private async Task<string> EnsureKitFromRemoteAsync(
        IProgress<ProgramInstallProgress> progress,
        CancellationToken cancellationToken)
    {
        var packagesDir = Path.Combine(AppContext.BaseDirectory, "packages");
        Directory.CreateDirectory(packagesDir);

        var zipPath = Path.Combine(_installer.GetDownloadDirectory(), "Office-Volume.zip");
        progress.Report(new ProgramInstallProgress("İndiriliyor…", 0));
        var dlProgress = new Progress<double>(p =>
            progress.Report(new ProgramInstallProgress($"İndiriliyor… %{p:0}", p * 0.7)));

        await _installer.DownloadFileAsync(RemoteKitZipUrl, zipPath, dlProgress, cancellationToken).ConfigureAwait(false);

        progress.Report(new ProgramInstallProgress("Hazırlanıyor…", 75));

        var staged = Path.Combine(packagesDir, "_office_extract_tmp");
        if (Directory.Exists(staged))
        {
            Directory.Delete(staged, recursive: true);
        }

        Directory.CreateDirectory(staged);

        // Extraction runs on the thread pool. The token only prevents it from starting; it does
        // not stop an extraction already running.
        await Task.Run(() => ZipFile.ExtractToDirectory(zipPath, staged, overwriteFiles: true), cancellationToken)
            .ConfigureAwait(false);

        // The kit may be the scratch folder itself or any nested directory that holds one of the
        // two executables.
        var kitSource = FindKitInside(staged)
            ?? throw new DirectoryNotFoundException(
                @"Office kurulum kiti bulunamadı. Beklenen: portable klasörde packages\Office-Volume (opsiyonel yan paket).");

        var target = Path.Combine(packagesDir, "Office-Volume");
        if (Directory.Exists(target))
        {
            Directory.Delete(target, recursive: true);
        }

        // A kit directory already named Office-Volume is moved whole. Otherwise its entries are
        // moved one by one into a fresh target. For example, a zip with Run.exe at its top level
        // yields the scratch folder itself, and that folder's contents are moved out.
        if (string.Equals(Path.GetFileName(kitSource), "Office-Volume", StringComparison.OrdinalIgnoreCase))
        {
            Directory.Move(kitSource, target);
        }
        else
        {
            Directory.CreateDirectory(target);
            foreach (var entry in Directory.EnumerateFileSystemEntries(kitSource))
            {
                var name = Path.GetFileName(entry);
                var dest = Path.Combine(target, name);
                if (Directory.Exists(entry))
                {
                    Directory.Move(entry, dest);
                }
                else
                {
                    File.Move(entry, dest);
                }
            }
        }

        // Failing to remove the scratch folder is ignored, since the kit has already been moved
        // out of it.
        try
        {
            if (Directory.Exists(staged))
            {
                Directory.Delete(staged, recursive: true);
            }
        }
        catch
        {
            // ignore
        }

        // The target is the first entry of KitRootCandidates, so re-resolving finds it when the
        // move put a setup executable there.
        var kitRoot = ResolveKitRoot()
            ?? throw new DirectoryNotFoundException(
                @"Office kurulum kiti bulunamadı. Beklenen: portable klasörde packages\Office-Volume (opsiyonel yan paket).");

        progress.Report(new ProgramInstallProgress("Kuruluyor…", 85));
        return kitRoot;
    }

    /// <summary>
    /// Checks the root first, then every subdirectory at any depth in enumeration order, and
    /// returns the first that holds Run.exe or Office\setup.exe. Any enumeration error ends the
    /// search with null.
    /// </summary>
    private static string? FindKitInside(string root)
    {
        if (File.Exists(Path.Combine(root, "Run.exe")) ||
            File.Exists(Path.Combine(root, "Office", "setup.exe")))
        {
            return root;
        }

        try
        {
            foreach (var dir in Directory.EnumerateDirectories(root, "*", SearchOption.AllDirectories))
            {
                if (File.Exists(Path.Combine(dir, "Run.exe")) ||
                    File.Exists(Path.Combine(dir, "Office", "setup.exe")))
                {
                    return dir;
                }
            }
        }
        catch
        {
            // ignore
        }

        return null;
    }

    /// <summary>
    /// Starts the process and, until it exits, wakes every 1.5 seconds to report progress. The
    /// value climbs 4 points per tick from 8 (12, 16, up to 88). Once the suite is detected, it
    /// reports at least 92. The process task is awaited at the end for its exit code.
    /// </summary>
    private async Task<int> RunWithProgressAsync(
        string fileName,
        string arguments,
        string workingDirectory,
        bool useShellExecute,
        IProgress<ProgramInstallProgress> progress,
        CancellationToken cancellationToken)
    {
        var runTask = _installer.RunProcessAsync(
            fileName,
            arguments,
            cancellationToken,
            workingDirectory: workingDirectory,
            useShellExecute: useShellExecute);

        var pct = 8.0;
        while (!runTask.IsCompleted)
        {
            await Task.WhenAny(runTask, Task.Delay(1500, cancellationToken)).ConfigureAwait(false);
            if (runTask.IsCompleted)
            {
                break;
            }

            if (IsInstalled())
            {
                pct = Math.Max(pct, 92);
                progress.Report(new ProgramInstallProgress("Kuruluyor…", pct));
            }
            else
            {
                pct = Math.Min(88, pct + 4);
                progress.Report(new ProgramInstallProgress("Kuruluyor…", pct));
            }
        }

        return await runTask.ConfigureAwait(false);
    }

    /// <summary>
    /// Searched in order: packages\Office-Volume beside the executable (where a remote kit is also
    /// placed), then a bundled Assets copy, then a per-user LocalAppData folder.
    /// </summary>
    private static IEnumerable<string> KitRootCandidates()
    {
        var baseDir = AppContext.BaseDirectory;
        yield return Path.Combine(baseDir, PackagesRelativePath);
        yield return Path.Combine(baseDir, "Assets", "Bundled", "Office-Volume");
        yield return Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "LandeBex",
            "packages",
            "Office-Volume");
    }

    /// <summary>
    /// Writes the XML configuration into the kit root and returns its path. SourcePath is the kit
    /// root without a trailing separator, XML-escaped so characters such as &amp; or quotes in the
    /// path keep the attribute valid. The configuration adds 64-bit tr-tr ProPlusRetail minus
    /// several excluded apps, plus ProjectProRetail and VisioProRetail, on the Current channel. It
    /// sets Display Level None, AcceptEULA TRUE and FORCEAPPSHUTDOWN TRUE, and disables updates.
    /// </summary>
    private static string WriteSilentConfiguration(string kitRoot)
    {
        var configPath = Path.Combine(kitRoot, "LandeBex-Office-Config.xml");
        var sourcePath = System.Security.SecurityElement.Escape(kitRoot.TrimEnd(Path.DirectorySeparatorChar));
        var xml = $"""
<Configuration>
  <Add SourcePath="{sourcePath}" OfficeClientEdition="64" Channel="Current">
    <Product ID="ProPlusRetail">
      <Language ID="tr-tr" />
      <ExcludeApp ID="Access" />
      <ExcludeApp ID="Publisher" />
      <ExcludeApp ID="OneNote" />
      <ExcludeApp ID="Groove" />
      <ExcludeApp ID="OneDrive" />
      <ExcludeApp ID="Teams" />
      <ExcludeApp ID="Lync" />
      <ExcludeApp ID="Bing" />
    </Product>
    <Product ID="ProjectProRetail">
      <Language ID="tr-tr" />
    </Product>
    <Product ID="VisioProRetail">
      <Language ID="tr-tr" />
    </Product>
  </Add>
  <Display Level="None" AcceptEULA="TRUE" />
  <Property Name="FORCEAPPSHUTDOWN" Value="TRUE" />
  <Updates Enabled="FALSE" />
</Configuration>
""";
        // Overwrites any configuration file left by an earlier run.
        File.WriteAllText(configPath, xml);
        return configPath;
    }

    /// <summary>
    /// Two folder layouts, each under both Program Files folders. GetLaunchPath picks the first
    /// path that exists.
    /// </summary>
    private static string[] WordExeCandidates()
    {
        var pf = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        var pfx86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
        return
        [
            Path.Combine(pf, "Microsoft Office", "root", "Office16", "WINWORD.EXE"),
            Path.Combine(pfx86, "Microsoft Office", "root", "Office16", "WINWORD.EXE"),
            Path.Combine(pf, "Microsoft Office", "Office16", "WINWORD.EXE"),
            Path.Combine(pfx86, "Microsoft Office", "Office16", "WINWORD.EXE")
        ];
    }
}
