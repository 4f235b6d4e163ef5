namespace LandeBex.Core;

/// <summary>
/// A bundle of program actions installed or removed together from one card.
/// </summary>
public interface IProgramPack
{
    string Id { get; }
    string Title { get; }
    string Description { get; }
    string IconGlyph { get; }
    int ItemCount { get; }
    IReadOnlyList<string> ItemTitles { get; }
    int CountInstalled();
    Task InstallPackAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken);
    Task UninstallPackAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken);
}
