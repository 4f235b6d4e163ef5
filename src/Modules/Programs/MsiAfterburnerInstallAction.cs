/*
 * MSI Afterburner as a configured SimpleSilentInstallAction: the download is saved as
 * MSIAfterburnerSetup.zip and the argument string is /S. It counts as installed when either
 * candidate exe exists or an uninstall entry matching MSI Afterburner is found.
 */
using LandeBex.Resources;
using LandeBex.Services;
using static LandeBex.Modules.Programs.ProgramCatalog;

namespace LandeBex.Modules.Programs;

/// <summary>
/// MSI Afterburner: downloads MSI's installer zip, unpacks it and runs the setup inside with /S.
/// </summary>
public sealed class MsiAfterburnerInstallAction : DelegatingProgramAction
{
    public const string DownloadUrl = "https://download.msi.com/uti_exe/vga/MSIAfterburnerSetup.zip";

    public MsiAfterburnerInstallAction(ProgramInstallService installer)
        : base(new SimpleSilentInstallAction(
            installer,
            "program-afterburner",
            Strings.Program_Afterburner,
            Strings.Program_Afterburner_Desc,
            "\uE7F3",
            DownloadUrl,
            "MSIAfterburnerSetup.zip",
            "/S",
            () => IsPresentOnDisk(ExeCandidates()) || IsUninstallPresent("MSI Afterburner"),
            () => FirstExisting(ExeCandidates())))
    {
    }

    /// <summary>
    /// The same list serves the installed check and the launch path, so a path added here is both
    /// detected and opened.
    /// </summary>
    private static string[] ExeCandidates() =>
    [
        Px86("MSI Afterburner", "MSIAfterburner.exe"),
        Pf("MSI Afterburner", "MSIAfterburner.exe")
    ];
}
