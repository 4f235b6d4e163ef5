/*
 * Installs Hard Disk Sentinel from an installer that must already be in the user's Downloads
 * folder, and implements IProgramAction itself rather than through a delegating wrapper. Installed
 * state and the launch path share one candidate list. InstallAsync checks installed state first,
 * then the package, then runs it, waits, and checks installed state again before reporting done.
 */
using LandeBex.Core;
using LandeBex.Resources;
using LandeBex.Services;
using static LandeBex.Modules.Programs.ProgramCatalog;

namespace LandeBex.Modules.Programs;

/// <summary>
/// Hard Disk Sentinel Pro from the local package in the user's Downloads folder, run silently;
/// nothing is downloaded.
/// </summary>
public sealed class HardDiskSentinelInstallAction : IProgramAction
{
    private readonly ProgramInstallService _installer;

    public HardDiskSentinelInstallAction(ProgramInstallService installer) => _installer = installer;

    public string Id => "program-hdsentinel";
    public string Title => Strings.Program_HdSentinel;
    public string Description => Strings.Program_HdSentinel_Desc;
    public string IconGlyph => "\uEDA2";

    /// <summary>Downloads\Hard Disk Sentinel Pro 6.20\Hard Disk Sentinel Pro 6.20.exe.</summary>
    private static string PackagePath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
        "Downloads",
        "Hard Disk Sentinel Pro 6.20",
        "Hard Disk Sentinel Pro 6.20.exe");

    public bool IsInstalled() => IsPresentOnDisk(ExeCandidates()) || IsUninstallPresent("Hard Disk Sentinel");

    public string? GetLaunchPath() => FirstExisting(ExeCandidates());

    /// <summary>
    /// Progress reaches 50 before the run and 100 only once the install is detected; every failure
    /// is thrown, not reported.
    /// </summary>
    public async Task InstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        if (IsInstalled())
        {
            progress.Report(new ProgramInstallProgress(Strings.Program_AlreadyInstalled, 100));
            // When Hard Disk Sentinel was found only by its uninstall entry, no candidate exe may
            // exist to open.
            ProgramInstallService.TryLaunch(GetLaunchPath());
            return;
        }

        if (!File.Exists(PackagePath))
            throw new FileNotFoundException(Strings.Program_Error_HdSentinelPackageMissing, PackagePath);

        progress.Report(new ProgramInstallProgress(Strings.Program_Status_Installing, 50));
        // The package is an Inno Setup installer.
        var exit = await _installer.RunProcessAsync(PackagePath, "/VERYSILENT /NORESTART", cancellationToken)
            .ConfigureAwait(false);
        // A non-zero exit code ends the install with that code in the message; for example, 2
        // gives the install-exit error formatted with 2.
        if (exit != 0)
            throw new InvalidOperationException(string.Format(Strings.Program_Error_InstallExit, exit));

        // A short wait before checking again, in case files or the uninstall entry appear just
        // after the installer exits; cancelling during the wait throws.
        await Task.Delay(1500, cancellationToken).ConfigureAwait(false);
        if (!IsInstalled())
            throw new InvalidOperationException(Strings.Program_Error_NotDetected);

        progress.Report(new ProgramInstallProgress(Strings.Program_Status_Done, 100));
    }

    private static string[] ExeCandidates() =>
    [
        Px86("Hard Disk Sentinel", "HDSentinel.exe"),
        Pf("Hard Disk Sentinel", "HDSentinel.exe")
    ];
}
