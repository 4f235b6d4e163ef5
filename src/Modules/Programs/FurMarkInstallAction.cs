/*
 * FurMark as a configured PortableZipInstallAction: the download is saved as FurMark_win64.zip and
 * unpacked into the FurMark tools folder, where FurMark_GUI.exe is the program's exe.
 */
using LandeBex.Resources;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

/// <summary>
/// FurMark 2 from Geeks3D's portable zip, unpacked to LocalAppData\LandeBex\Tools\FurMark.
/// </summary>
public sealed class FurMarkInstallAction : DelegatingProgramAction
{
    public const string DownloadUrl = "https://geeks3d.com/dl/get/748";

    /// <summary>
    /// The URL can be passed in, so another source can replace the default without a new class.
    /// </summary>
    public FurMarkInstallAction(ProgramInstallService installer, string downloadUrl = DownloadUrl)
        : base(new PortableZipInstallAction(
            installer,
            "program-furmark",
            Strings.Program_FurMark,
            Strings.Program_FurMark_Desc,
            "\uE7F3",
            downloadUrl,
            "FurMark_win64.zip",
            "FurMark",
            "FurMark_GUI.exe"))
    {
    }
}
