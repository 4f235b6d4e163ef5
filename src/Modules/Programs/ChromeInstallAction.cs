/*
 * Declares Chrome as a configured SimpleSilentInstallAction, to which every IProgramAction member
 * forwards. It is given the MSI's URL and file name, an empty argument string, and two delegates,
 * one for the installed check and one for the launch path.
 */
using LandeBex.Resources;
using LandeBex.Services;
using static LandeBex.Modules.Programs.ProgramCatalog;

namespace LandeBex.Modules.Programs;

/// <summary>
/// Google Chrome from Google's Enterprise x64 MSI, installed silently through msiexec; an
/// installed Chrome is opened instead.
/// </summary>
public sealed class ChromeInstallAction : DelegatingProgramAction
{
    public const string DownloadUrl =
        "https://dl.google.com/dl/chrome/install/googlechromestandaloneenterprise64.msi";

    public ChromeInstallAction(ProgramInstallService installer)
        : base(new SimpleSilentInstallAction(
            installer,
            "program-chrome",
            Strings.Program_Chrome,
            Strings.Program_Chrome_Desc,
            "\uE774",
            DownloadUrl,
            "googlechromestandaloneenterprise64.msi",
            "",
            () => IsPresentOnDisk(ExeCandidates()) || IsUninstallPresent("Google Chrome"),
            () => FirstExisting(ExeCandidates())))
    {
    }

    /// <summary>
    /// Built anew on each call, so the paths are resolved when they are checked. The list order is
    /// the order handed to FirstExisting.
    /// </summary>
    private static string[] ExeCandidates() =>
    [
        Pf("Google", "Chrome", "Application", "chrome.exe"),
        Px86("Google", "Chrome", "Application", "chrome.exe"),
        Lp("Google", "Chrome", "Application", "chrome.exe")
    ];
}
