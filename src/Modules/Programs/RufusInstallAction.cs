/*
 * Downloads a portable executable straight into its tool folder, with no separate setup step, and
 * opens it afterwards. Any of three file names in that folder counts as installed.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

public sealed class RufusInstallAction : IProgramAction
{
    public const string DownloadUrl = "https://github.com/pbatard/rufus/releases/download/v4.16/rufus-4.16p.exe";

    private readonly ProgramInstallService _installer;

    public RufusInstallAction(ProgramInstallService installer) => _installer = installer;

    public string Id => "program-rufus";
    public string Title => "Rufus";

    public string Description =>
        "Resmi taşınabilir Rufus (GitHub). LocalAppData’ya indirir; varsa açar.";

    public string IconGlyph => "\uE88E";

    public bool IsInstalled() => ProgramInstallService.FileExistsAny(ExeCandidates());

    public string? GetLaunchPath() => ProgramInstallService.FirstExisting(ExeCandidates());

    public async Task InstallAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        if (IsInstalled())
        {
            progress.Report(new ProgramInstallProgress("Zaten kurulu", 100));
            ProgramInstallService.TryLaunch(GetLaunchPath());
            return;
        }

        // The download target is also the first name ExeCandidates checks, so a finished download
        // is detected by IsInstalled below.
        var dest = Path.Combine(_installer.GetToolsDirectory("Rufus"), "rufus-4.16p.exe");
        progress.Report(new ProgramInstallProgress("İndiriliyor…", 0));
        // Download progress fills 0–95 of the bar, e.g. 40 percent reports 38.
        var dlProgress = new Progress<double>(p =>
            progress.Report(new ProgramInstallProgress($"İndiriliyor… %{p:0}", p * 0.95)));

        await _installer.DownloadFileAsync(
            DownloadUrl,
            dest,
            dlProgress,
            cancellationToken).ConfigureAwait(false);

        // Nothing is deleted afterwards, because the downloaded file is itself the installed
        // program.
        if (!IsInstalled())
            throw new InvalidOperationException("Kurulum bitti ama program bulunamadı.");

        progress.Report(new ProgramInstallProgress("Kurulum tamamlandı", 100));
        ProgramInstallService.TryLaunch(GetLaunchPath());
    }

    private string[] ExeCandidates()
    {
        // Candidates are checked in this order, so the first one that exists becomes the launch
        // path.
        var tools = _installer.GetToolsDirectory("Rufus");
        return new[]
        {
            Path.Combine(tools, "rufus-4.16p.exe"),
            Path.Combine(tools, "rufus.exe"),
            Path.Combine(tools, "rufus-4.16.exe"),
        };
    }
}
