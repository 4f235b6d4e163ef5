using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Overview;

/// <summary>
/// Overview page module; it exposes no tweaks or program actions of its own and only holds the
/// shared services for its page.
/// </summary>
public sealed class OverviewModule : ICategoryModule
{
    public OverviewModule(RegistryPolicyService registry, ExplorerRestartService explorer, ProgramInstallService installer)
    {
        Registry = registry;
        Explorer = explorer;
        Installer = installer;
    }

    /// <summary>
    /// Internal accessors let the page reach the services passed in by the constructor.
    /// </summary>
    internal RegistryPolicyService Registry { get; }

    internal ExplorerRestartService Explorer { get; }

    internal ProgramInstallService Installer { get; }

    public string Id => "overview";

    public string NavTitle => "Genel Bakış";

    public string NavIconGlyph => "\uE80F";

    public string PageTitle => "Genel Bakış";

    public string PageSubtitle => "Format sonrası bilgisayarı tek tıkla hazırlayın.";

    public bool IsImplemented => true;

    public string? ComingSoonLabel => null;

    public IReadOnlyList<ITweak> Tweaks { get; } = Array.Empty<ITweak>();

    public IReadOnlyList<IProgramAction> ProgramActions { get; } = Array.Empty<IProgramAction>();
}
