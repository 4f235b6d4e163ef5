/*
 * Turns off four ContentDeliveryManager DWORD values for the current user by passing them to
 * MultiDwordOffTweak. The base writes 0 to each value when the tweak is enabled and 1 when it is
 * disabled, and reports the tweak as on only while all four read 0.
 */
using LandeBex.Services;

namespace LandeBex.Modules.DesktopAppearance;

internal sealed class DisableSettingsAdsTweak : MultiDwordOffTweak
{
    /// <summary>
    /// Each tuple is (subkey, value name, value when on, value when off), and the base reads and
    /// writes them in this order.
    /// </summary>
    public DisableSettingsAdsTweak(RegistryPolicyService registry, ExplorerRestartService explorer)
        : base(
            registry,
            explorer,
            (@"Software\Microsoft\Windows\CurrentVersion\ContentDeliveryManager", "SubscribedContent-338393Enabled", 0, 1),
            (@"Software\Microsoft\Windows\CurrentVersion\ContentDeliveryManager", "SubscribedContent-353694Enabled", 0, 1),
            (@"Software\Microsoft\Windows\CurrentVersion\ContentDeliveryManager", "SubscribedContent-353696Enabled", 0, 1),
            (@"Software\Microsoft\Windows\CurrentVersion\ContentDeliveryManager", "SubscribedContent-353698Enabled", 0, 1))
    {
    }

    public override string Id => "privacy.disable-settings-ads";

    public override string Title => "Ayarlar uygulaması reklamlarını kapat";

    public override string Description =>
        "Ayarlar’daki önerilen içerik ve teklif kartlarını kapatır.";

    public override string IconGlyph => "\uE713";
}
