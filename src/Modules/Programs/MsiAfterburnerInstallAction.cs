using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

// SKELETON (issue 6): replaced by the real action.
public sealed class MsiAfterburnerInstallAction : IProgramAction
{
    private readonly ProgramInstallService _installer;
    public MsiAfterburnerInstallAction(ProgramInstallService installer) => _installer = installer;
    public string Id => "program-msiafterburner";
    public string Title => "MsiAfterburner";
    public string Description => "";
    public string IconGlyph => "";
    public bool IsInstalled() => false;
    public string? GetLaunchPath() => null;
    public Task InstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken) => throw new NotImplementedException();
}
