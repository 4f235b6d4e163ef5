using LandeBex.Resources;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

/// <summary>
/// AOMEI Backupper from the bundled kit Assets\Bundled\AOMEI\AOMEI Backupper.exe: copied to the
/// tools folder and opened; uninstall deletes that copy.
/// </summary>
public sealed class AomeiBackupperInstallAction : DelegatingProgramAction
{
    public AomeiBackupperInstallAction(ProgramInstallService installer)
        : base(new BundledKitInstallAction(
            installer,
            "program-aomei",
            Strings.Program_Aomei,
            Strings.Program_Aomei_Desc,
            "\uE8C5",
            "AOMEI",
            "AOMEI Backupper.exe",
            Strings.Program_Error_AomeiMissing))
    {
    }
}
