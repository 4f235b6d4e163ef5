/*
 * Turns off Start menu recommendation and suggestion values by handing three current-user DWORDs
 * to MultiDwordOffTweak: one under Explorer\Advanced and two under ContentDeliveryManager, each
 * set to 0 when enabled and 1 when disabled.
 */
using LandeBex.Services;

namespace LandeBex.Modules.DesktopAppearance;

internal sealed class DisableStartMenuAdsTweak : MultiDwordOffTweak
{
    /// <summary>
    /// The tweak counts as enabled only while all three values read 0, and a missing value counts
    /// as off.
    /// </summary>
    public DisableStartMenuAdsTweak(RegistryPolicyService registry, ExplorerRestartService explorer)
        : base(
            registry,
            explorer,
            (@"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "Start_IrisRecommendations", 0, 1),
            (@"Software\Microsoft\Windows\CurrentVersion\ContentDeliveryManager", "SubscribedContent-338388Enabled", 0, 1),
            (@"Software\Microsoft\Windows\CurrentVersion\ContentDeliveryManager", "SystemPaneSuggestionsEnabled", 0, 1))
    {
    }

    public override string Id => "privacy.disable-start-menu-ads";

    public override string Title => "Başlat menüsü reklamlarını kapat";

    public override string Description =>
        "Başlat’taki Iris / önerilen içerik reklamlarını kapatır.";

    public override string IconGlyph => "\uE8A5";
}
