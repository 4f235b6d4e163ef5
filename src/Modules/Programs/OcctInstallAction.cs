/*
 * Installs a portable tool by downloading a single executable straight into the service's tools
 * folder for it, with no setup step. The tool counts as installed when the executable exists in
 * any of four known places or when an uninstall entry matches the name. GetLaunchPath returns the
 * first of those places that exists. InstallAsync launches an existing copy instead of
 * downloading, and checks detection again after the download before reporting success.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

/// <summary>OCCT Personal installer from the official site (not bundled in the zip).</summary>
public sealed class OcctInstallAction : IProgramAction
{
    /// <summary>
    /// Pins one edition and version, so a newer release is only fetched if this constant changes.
    /// </summary>
    public const string DownloadUrl =
        "https://www.ocbase.com/download/edition:Personal/version:17.2.3/os:Windows";

    private readonly ProgramInstallService _installer;

    public OcctInstallAction(ProgramInstallService installer)
    {
        _installer = installer;
    }

    public string Id => "program-occt";

    public string Title => "OCCT";

    public string Description =>
        "Resmi OCCT Personal (taşınabilir). LocalAppData’ya indirir; varsa açar. Zip’e gömülmez.";

    public string IconGlyph => "\uE9D9";

    /// <summary>
    /// An uninstall entry alone makes this true, in which case GetLaunchPath can still return null
    /// when no candidate file exists.
    /// </summary>
    public bool IsInstalled() =>
        ProgramInstallService.FileExistsAny(ExeCandidates()) ||
        ProgramInstallService.IsUninstallEntryPresent("OCCT");

    public string? GetLaunchPath() => ProgramInstallService.FirstExisting(ExeCandidates());

    public async Task InstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        if (IsInstalled())
        {
            progress.Report(new ProgramInstallProgress("Zaten kurulu", 100));
            ProgramInstallService.TryLaunch(GetLaunchPath());
            return;
        }

        var toolsDir = _installer.GetToolsDirectory("OCCT");
        var exePath = Path.Combine(toolsDir, "OCCT.exe");

        progress.Report(new ProgramInstallProgress("İndiriliyor…", 0));
        // The download fills 0 to 95 percent. For example, p = 40 reports 38.
        var dlProgress = new Progress<double>(p =>
            progress.Report(new ProgramInstallProgress($"İndiriliyor… %{p:0}", p * 0.95)));

        // The file is written directly as OCCT.exe in the tools folder. That path is the first
        // entry of ExeCandidates, so a completed download satisfies the check below.
        await _installer.DownloadFileAsync(DownloadUrl, exePath, dlProgress, cancellationToken).ConfigureAwait(false);

        if (!IsInstalled())
        {
            throw new InvalidOperationException("Kurulum bitti ama program bulunamadı.");
        }

        progress.Report(new ProgramInstallProgress("Kurulum tamamlandı", 100));
        ProgramInstallService.TryLaunch(GetLaunchPath());
    }

    /// <summary>
    /// Order matters: GetLaunchPath takes the first existing path, so the tools-folder copy wins
    /// over the LocalAppData and Program Files copies.
    /// </summary>
    private string[] ExeCandidates()
    {
        var toolsDir = _installer.GetToolsDirectory("OCCT");
        return
        [
            Path.Combine(toolsDir, "OCCT.exe"),
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "OCCT",
                "OCCT.exe"),
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                "OCCT",
                "OCCT.exe"),
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                "OCCT",
                "OCCT.exe")
        ];
    }
}
