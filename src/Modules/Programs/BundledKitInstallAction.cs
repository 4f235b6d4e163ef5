using LandeBex.Core;
using LandeBex.Resources;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

/// <summary>
/// A program shipped beside the app under Assets\Bundled\&lt;kit&gt;: installing copies its exe to
/// the tools folder and opens it, nothing is downloaded, and uninstall deletes that copy.
/// </summary>
internal sealed class BundledKitInstallAction : IProgramAction
{
    private readonly ProgramInstallService _installer;
    private readonly string _kitFolder;
    private readonly string _exeName;
    private readonly string _missingMessage;

    public BundledKitInstallAction(
        ProgramInstallService installer,
        string id,
        string title,
        string description,
        string iconGlyph,
        string kitFolder,
        string exeName,
        string missingMessage)
    {
        _installer = installer;
        Id = id;
        Title = title;
        Description = description;
        IconGlyph = iconGlyph;
        _kitFolder = kitFolder;
        _exeName = exeName;
        _missingMessage = missingMessage;
    }

    public string Id { get; }
    public string Title { get; }
    public string Description { get; }
    public string IconGlyph { get; }
    public bool CanUninstall => true;

    /// <summary>The kit is not part of every build; without it the card reads "Kit yok".</summary>
    public bool IsInstallReady => File.Exists(KitPath);

    public string? UnavailableStatus => Strings.Program_Status_KitMissing;

    /// <summary>Separate segments, so the path is built right on any platform.</summary>
    private string KitPath => Path.Combine(AppContext.BaseDirectory, "Assets", "Bundled", _kitFolder, _exeName);

    private string CopyPath => Path.Combine(_installer.GetToolsDirectory(_kitFolder), _exeName);

    /// <summary>Installed means the copy in the tools folder exists.</summary>
    public bool IsInstalled() => File.Exists(CopyPath);

    public string? GetLaunchPath() => IsInstalled() ? CopyPath : null;

    public async Task InstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        if (IsInstalled())
        {
            progress.Report(new ProgramInstallProgress(Strings.Program_AlreadyInstalled, 100));
            ProgramInstallService.TryLaunch(CopyPath);
            return;
        }

        if (!IsInstallReady)
            throw new FileNotFoundException(_missingMessage, KitPath);

        progress.Report(new ProgramInstallProgress(Strings.Program_Status_Installing, 50));
        await Task.Run(() => File.Copy(KitPath, CopyPath, overwrite: true), cancellationToken).ConfigureAwait(false);

        progress.Report(new ProgramInstallProgress(Strings.Program_Status_Done, 100));
        ProgramInstallService.TryLaunch(CopyPath);
    }

    public Task UninstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        progress.Report(new ProgramInstallProgress(Strings.Program_Status_Uninstalling, 40));
        // Only the copy is removed; the bundled kit stays, so the program can be copied again.
        if (File.Exists(CopyPath))
            File.Delete(CopyPath);
        progress.Report(new ProgramInstallProgress(Strings.Program_Status_Uninstalled, 100));
        return Task.CompletedTask;
    }
}
