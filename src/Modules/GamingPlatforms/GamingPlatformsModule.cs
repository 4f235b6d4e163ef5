/*
 * Describes the gaming platforms category, whose only content is its program actions. The catalog
 * builds these once in the constructor from the shared installer service, so the list stays fixed
 * for the module's lifetime. The category has no tweaks.
 */
using LandeBex.Core;
using LandeBex.Modules.Programs;
using LandeBex.Services;

namespace LandeBex.Modules.GamingPlatforms;

public sealed class GamingPlatformsModule : ICategoryModule
{
    public GamingPlatformsModule(ProgramInstallService installer)
    {
        ProgramActions = ProgramCatalog.BuildGamingPlatformActions(installer);
    }

    public string Id => "gaming-platforms";

    public string NavTitle => "Oyun Platformları";

    public string NavIconGlyph => "\uE7FC";

    public string PageTitle => "Oyun Platformları";

    public string PageSubtitle => "Steam, EA App ve Epic Games — her biri ayrı kur.";

    public bool IsImplemented => true;

    public string? ComingSoonLabel => null;

    public IReadOnlyList<ITweak> Tweaks { get; } = Array.Empty<ITweak>();

    public IReadOnlyList<IProgramAction> ProgramActions { get; }
}
