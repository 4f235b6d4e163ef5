/*
 * Describes an installable program through its identity and display text, an installed check, a
 * launch path, and an async install that reports progress, with uninstall left opt-in.
 */
namespace LandeBex.Core;

public interface IProgramAction
{
    string Id { get; }
    string Title { get; }
    string Description { get; }
    string IconGlyph { get; }

    bool RequiresAdministrator => true;

    /// <summary>True when the installer is ready.</summary>
    bool IsInstallReady => true;

    /// <summary>Shown when <see cref="IsInstallReady"/> is false.</summary>
    string? UnavailableStatus => null;

    bool IsInstalled();
    string? GetLaunchPath();
    Task InstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken);

    /// <summary>Optional removal.</summary>
    bool CanUninstall => false;

    /// <summary>
    /// The default throws NotSupportedException, so an implementer that turns on CanUninstall must
    /// also override this method.
    /// </summary>
    Task UninstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken) =>
        throw new NotSupportedException();
}

public sealed class ProgramInstallProgress
{
    public ProgramInstallProgress(string statusText, double? percent = null)
    {
        StatusText = statusText;
        Percent = percent;
    }

    public string StatusText { get; }
    /// <summary>
    /// Null when the constructor was given no percentage.
    /// </summary>
    public double? Percent { get; }
}
