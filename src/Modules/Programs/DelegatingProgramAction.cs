using LandeBex.Core;

namespace LandeBex.Modules.Programs;

/// <summary>
/// Base for the named actions that are only a configured SimpleSilentInstallAction,
/// PortableZipInstallAction or bundled kit: every member forwards to that inner action, so the
/// download, extract and run logic lives in one place while callers keep their own class names.
/// </summary>
public abstract class DelegatingProgramAction : IProgramAction
{
    private readonly IProgramAction _inner;

    protected DelegatingProgramAction(IProgramAction inner) => _inner = inner;

    public string Id => _inner.Id;
    public string Title => _inner.Title;
    public string Description => _inner.Description;
    public string IconGlyph => _inner.IconGlyph;
    public bool RequiresAdministrator => _inner.RequiresAdministrator;
    public bool IsInstallReady => _inner.IsInstallReady;
    public string? UnavailableStatus => _inner.UnavailableStatus;
    public bool CanUninstall => _inner.CanUninstall;

    public bool IsInstalled() => _inner.IsInstalled();

    public string? GetLaunchPath() => _inner.GetLaunchPath();

    public Task InstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken) =>
        _inner.InstallAsync(progress, cancellationToken);

    public Task UninstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken) =>
        _inner.UninstallAsync(progress, cancellationToken);
}
