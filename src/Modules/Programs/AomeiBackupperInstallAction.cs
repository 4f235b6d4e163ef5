using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

// SKELETON (issue 6): replaced by the real action.
public sealed class AomeiBackupperInstallAction : IProgramAction
{
    private readonly ProgramInstallService _installer;
    public AomeiBackupperInstallAction(ProgramInstallService installer) => _installer = installer;
    public string Id => "program-aomeibackupper";
    public string Title => "AomeiBackupper";
    public string Description => "";
    public string IconGlyph => "";
    public bool IsInstalled() => false;
    public string? GetLaunchPath() => null;
    public Task InstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken) => throw new NotImplementedException();
}
