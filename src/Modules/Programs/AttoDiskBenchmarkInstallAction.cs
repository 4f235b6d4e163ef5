using LandeBex.Resources;
using LandeBex.Services;
using static LandeBex.Modules.Programs.ProgramCatalog;

namespace LandeBex.Modules.Programs;

/// <summary>
/// ATTO Disk Benchmark v5.00.3: downloads ATTO's package zip and runs the installer inside it. No
/// silent switch is passed, so the installer opens for the user.
/// </summary>
public sealed class AttoDiskBenchmarkInstallAction : DelegatingProgramAction
{
    public const string DownloadUrl =
        "https://www.atto.com/software/files/utilities/ATTO_DiskBenchmark_v5.00.3.zip";

    public AttoDiskBenchmarkInstallAction(ProgramInstallService installer)
        : base(new SimpleSilentInstallAction(
            installer,
            "program-atto",
            Strings.Program_Atto,
            Strings.Program_Atto_Desc,
            "\uEDA2",
            DownloadUrl,
            "ATTO_DiskBenchmark_v5.00.3.zip",
            "",
            () => IsPresentOnDisk(ExeCandidates()) || IsUninstallPresent("ATTO Disk Benchmark"),
            () => FirstExisting(ExeCandidates())))
    {
    }

    private static string[] ExeCandidates() =>
    [
        Px86("ATTO Technology", "Disk Benchmark", "ATTODiskBenchmark.exe"),
        Pf("ATTO Technology", "Disk Benchmark", "ATTODiskBenchmark.exe")
    ];
}
