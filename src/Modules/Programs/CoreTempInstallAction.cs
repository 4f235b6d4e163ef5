/*
 * Core Temp as a configured SimpleSilentInstallAction: the downloaded setup gets /VERYSILENT
 * /NORESTART. It counts as installed when a candidate exe is present or an uninstall entry
 * matching Core Temp is found.
 */
using LandeBex.Resources;
using LandeBex.Services;
using static LandeBex.Modules.Programs.ProgramCatalog;

namespace LandeBex.Modules.Programs;

/// <summary>ALCPU's Core Temp installer, run silently; an installed Core Temp is opened.</summary>
public sealed class CoreTempInstallAction : DelegatingProgramAction
{
    public const string DownloadUrl = "https://www.alcpu.com/CoreTemp/Core-Temp-setup.exe";

    public CoreTempInstallAction(ProgramInstallService installer)
        : base(new SimpleSilentInstallAction(
            installer,
            "program-coretemp",
            Strings.Program_CoreTemp,
            Strings.Program_CoreTemp_Desc,
            "\uE950",
            DownloadUrl,
            "Core-Temp-setup.exe",
            "/VERYSILENT /NORESTART",
            () => IsPresentOnDisk(ExeCandidates()) || IsUninstallPresent("Core Temp"),
            () => FirstExisting(ExeCandidates())))
    {
    }

    /// <summary>
    /// The launch path is looked up among these paths only, never through the uninstall entry.
    /// </summary>
    private static string[] ExeCandidates() =>
    [
        Pf("Core Temp", "Core Temp.exe"),
        Px86("Core Temp", "Core Temp.exe")
    ];
}
