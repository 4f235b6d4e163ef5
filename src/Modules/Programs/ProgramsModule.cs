/*
 * Describes the programs page as a category module with no tweaks, exposing the individual program
 * actions and the packs that the catalog builds from one shared install service.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

public sealed class ProgramsModule : ICategoryModule
{
    public ProgramsModule(ProgramInstallService installer)
    {
        // Both lists are built once here, so every read of the properties returns the same
        // instances.
        ProgramActions = ProgramCatalog.BuildIndividualActions(installer);
        ProgramPacks = ProgramCatalog.BuildPacks(installer);
    }

    public string Id => "programs";
    public string NavTitle => "Programlar";
    public string NavIconGlyph => "\uE71D";
    public string PageTitle => "Programlar";
    public string PageSubtitle => "Sık kullanılan programları tek tıkla indirip kurun.";
    public bool IsImplemented => true;
    public string? ComingSoonLabel => null;
    public IReadOnlyList<ITweak> Tweaks { get; } = Array.Empty<ITweak>();
    public IReadOnlyList<IProgramAction> ProgramActions { get; }
    public IReadOnlyList<IProgramPack> ProgramPacks { get; }
}
