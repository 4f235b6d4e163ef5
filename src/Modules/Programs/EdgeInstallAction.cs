using LandeBex.Resources;
using LandeBex.Services;
using static LandeBex.Modules.Programs.ProgramCatalog;

namespace LandeBex.Modules.Programs;

/// <summary>
/// Microsoft Edge from the Enterprise x64 MSI, installed silently. Edge is part of Windows, so it
/// offers no uninstall.
/// </summary>
public sealed class EdgeInstallAction : DelegatingProgramAction
{
    public const string DownloadUrl = "https://go.microsoft.com/fwlink/?LinkID=2093437";

    public EdgeInstallAction(ProgramInstallService installer)
        : base(new SimpleSilentInstallAction(
            installer,
            "program-microsoft-edge",
            Strings.Program_Edge,
            Strings.Program_Edge_Desc,
            "\uE909",
            DownloadUrl,
            "MicrosoftEdgeEnterpriseX64.msi",
            "",
            // By msedge.exe alone: the uninstall name "Microsoft Edge" also matches the WebView2 Runtime.
            () => IsPresentOnDisk(ExeCandidates()),
            () => FirstExisting(ExeCandidates()),
            uninstallNameFragments: []))
    {
    }

    private static string[] ExeCandidates() =>
    [
        Px86("Microsoft", "Edge", "Application", "msedge.exe"),
        Pf("Microsoft", "Edge", "Application", "msedge.exe")
    ];
}
