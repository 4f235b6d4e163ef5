/*
 * Builds the desktop and appearance category. The constructor creates twenty tweak objects, and
 * all of them share the same registry and Explorer-restart services. The module exposes those
 * tweaks with fixed navigation and page text. Toggles and restores of the tweaks are logged to the
 * operation history under action names chosen here. The category offers no program actions.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.DesktopAppearance;

public sealed class DesktopAppearanceModule : ICategoryModule
{
    /// <summary>
    /// Only the two Record methods below use this history service.
    /// </summary>
    private readonly OperationHistoryService _history;

    public IReadOnlyList<IProgramAction> ProgramActions { get; } = Array.Empty<IProgramAction>();

    public DesktopAppearanceModule(
        RegistryPolicyService registry,
        ExplorerRestartService explorer,
        OperationHistoryService history)
    {
        _history = history;
        // The Tweaks property returns the tweaks in this list order. Each tweak receives the same
        // registry and explorer instances, so all of them read and write through one shared pair
        // of services.
        Tweaks =
        [
            new HideShortcutArrowsTweak(registry, explorer),
            new ClassicContextMenuTweak(registry, explorer),
            new ShowFileExtensionsTweak(registry, explorer),
            new ShowHiddenFilesTweak(registry, explorer),
            new TaskbarAlignLeftTweak(registry, explorer),
            new ShowSearchBoxTweak(registry, explorer),
            new WidgetButtonTweak(registry, explorer),
            new DesktopIconsTweak(registry, explorer),
            new ModernDesktopIconPackTweak(registry, explorer),
            new TransparencyEffectsTweak(registry, explorer),
            new OemBrandingTweak(registry, explorer),
            new DisableStartMenuAdsTweak(registry, explorer),
            new DisableSettingsAdsTweak(registry, explorer),
            new DisableWindowsTipsTweak(registry, explorer),
            new BlockSilentAppInstallTweak(registry, explorer),
            new DisableExplorerOneDriveAdsTweak(registry, explorer),
            new DisableAccountNotificationsTweak(registry, explorer),
            new DisableFeedbackRequestsTweak(registry, explorer),
            new DisableStartAppSuggestionsTweak(registry, explorer),
            new DisableAdvertisingIdTweak(registry, explorer)
        ];
    }

    public string Id => "desktop-appearance";

    public string NavTitle => "Masaüstü ve Görünüm";

    public string NavIconGlyph => "\uE771";

    public string PageTitle => "Masaüstü ve Görünüm";

    public string PageSubtitle => "Windows görünümünü kişiselleştirin.";

    public bool IsImplemented => true;

    public string? ComingSoonLabel => null;

    public IReadOnlyList<ITweak> Tweaks { get; }

    public void RecordToggle(string tweakId, bool enabled, bool success, string? detail = null)
    {
        // The action name depends only on the requested state, so a failed attempt to turn a tweak
        // off is still logged as "apply-off", with success set to false.
        _history.Record(tweakId, enabled ? "apply-on" : "apply-off", success, detail);
    }

    public void RecordRestore(string tweakId, bool success, string? detail = null)
    {
        // Every restore is logged under one action name, whatever state the tweak was in before.
        _history.Record(tweakId, "restore-default", success, detail);
    }
}
