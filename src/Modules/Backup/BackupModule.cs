/*
 * Defines the backup category, which offers no tweaks and a single program install action.
 */
using LandeBex.Core;
using LandeBex.Modules.Programs;
using LandeBex.Services;

namespace LandeBex.Modules.Backup;

public sealed class BackupModule : ICategoryModule
{
    public IReadOnlyList<ITweak> Tweaks { get; } = Array.Empty<ITweak>();

    public BackupModule(ProgramInstallService installer)
    {
        // The action receives the injected ProgramInstallService, and the list holds only this one
        // action.
        ProgramActions = [new AomeiBackupperInstallAction(installer)];
    }

    public string Id => "backup";
    public string NavTitle => "Yedekleme";
    public string NavIconGlyph => "\uE8C5";
    public string PageTitle => "Yedekleme";
    public string PageSubtitle => "AOMEI Backupper Technician Plus 6.9.1 gömülü. Harici indirme yok.";
    public bool IsImplemented => true;
    public string? ComingSoonLabel => null;
    public IReadOnlyList<IProgramAction> ProgramActions { get; }
}
