using LandeBex.Resources;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

/// <summary>
/// AnyDesk from the bundled kit Assets\Bundled\AnyDesk\Anydesk.exe: copied to the tools folder and
/// opened; no other version is downloaded.
/// </summary>
public sealed class AnyDeskInstallAction : DelegatingProgramAction
{
    public AnyDeskInstallAction(ProgramInstallService installer)
        : base(new BundledKitInstallAction(
            installer,
            "program-anydesk",
            Strings.Program_AnyDesk,
            Strings.Program_AnyDesk_Desc,
            "\uE8AF",
            "AnyDesk",
            "Anydesk.exe",
            Strings.Program_Error_AnyDeskMissing))
    {
    }
}
