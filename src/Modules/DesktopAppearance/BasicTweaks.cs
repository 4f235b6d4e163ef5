/*
 * Defines per-setting tweaks for Windows tips, suggested and silent app installs, Explorer
 * sync-provider notices, account notifications, feedback requests and the advertising ID. Six of
 * the seven derive from MultiDwordOffTweak and only declare their identity text plus a list of
 * registry entries; each tuple gives a key path, a value name and two DWORD numbers for the base
 * class to use. The feedback tweak instead reads and writes its own values under the Siuf rules
 * key, and it opts out of the Explorer restart that TweakBase assumes by default.
 */
using LandeBex.Core;
using LandeBex.Services;
using Microsoft.Win32;

namespace LandeBex.Modules.DesktopAppearance;

internal sealed class DisableWindowsTipsTweak : MultiDwordOffTweak
{
    /// <summary>
    /// Both values sit under the same content-delivery key and are handed over as one list, so this
    /// single toggle governs the pair.
    /// </summary>
    public DisableWindowsTipsTweak(RegistryPolicyService registry, ExplorerRestartService explorer)
        : base(registry, explorer,
        [
            (@"Software\Microsoft\Windows\CurrentVersion\ContentDeliveryManager", "SubscribedContent-338389Enabled", 0, 1),
            (@"Software\Microsoft\Windows\CurrentVersion\ContentDeliveryManager", "SoftLandingEnabled", 0, 1)])
    {
    }
    public override string Id => "privacy.disable-windows-tips";
    public override string Title => "Windows ipuçlarını kapat";
    public override string Description => "Kullanırken gösterilen ipucu ve öneri bildirimlerini kapatır.";
    public override string IconGlyph => "\uE82F";
}

internal sealed class BlockSilentAppInstallTweak : MultiDwordOffTweak
{
    /// <summary>
    /// Only one entry, passed in the list form the base constructor takes.
    /// </summary>
    public BlockSilentAppInstallTweak(RegistryPolicyService registry, ExplorerRestartService explorer)
        : base(registry, explorer,
        [
            (@"Software\Microsoft\Windows\CurrentVersion\ContentDeliveryManager", "SilentInstalledAppsEnabled", 0, 1)])
    {
    }
    public override string Id => "privacy.block-silent-app-install";
    public override string Title => "Önerilen uygulamaların otomatik kurulumunu engelle";
    public override string Description => "Content Delivery ile sessiz önerilen uygulama kurulumunu engeller.";
    public override string IconGlyph => "\uE74C";
}

internal sealed class DisableExplorerOneDriveAdsTweak : MultiDwordOffTweak
{
    /// <summary>
    /// Only one value, under Explorer's Advanced key; ReadIsEnabled, Apply and RestoreDefault all
    /// come from the base class, since this class overrides none of them.
    /// </summary>
    public DisableExplorerOneDriveAdsTweak(RegistryPolicyService registry, ExplorerRestartService explorer)
        : base(registry, explorer,
        [
            (@"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "ShowSyncProviderNotifications", 0, 1)])
    {
    }
    public override string Id => "privacy.disable-explorer-onedrive-ads";
    public override string Title => "Dosya Gezgini OneDrive reklamlarını kapat";
    public override string Description => "Gezgin’deki senkron sağlayıcı / OneDrive bildirim reklamlarını kapatır.";
    public override string IconGlyph => "\uE8B7";
}

internal sealed class DisableAccountNotificationsTweak : MultiDwordOffTweak
{
    /// <summary>
    /// The two entries live under different keys, one for system settings and one for Explorer's
    /// Advanced key, yet they form one toggle.
    /// </summary>
    public DisableAccountNotificationsTweak(RegistryPolicyService registry, ExplorerRestartService explorer)
        : base(registry, explorer,
        [
            (@"Software\Microsoft\Windows\CurrentVersion\SystemSettings\AccountNotifications", "EnableAccountNotifications", 0, 1),
            (@"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced", "Start_AccountNotifications", 0, 1)])
    {
    }
    public override string Id => "privacy.disable-account-notifications";
    public override string Title => "Microsoft hesap bildirimlerini kapat";
    public override string Description => "Ayarlar ve Başlat’taki Microsoft hesap bildirimlerini kapatır.";
    public override string IconGlyph => "\uE715";
}

/// <summary>
/// Handled by hand: enabling writes one value and deletes another, and disabling deletes both
/// instead of writing numbers.
/// </summary>
internal sealed class DisableFeedbackRequestsTweak : TweakBase
{
    public DisableFeedbackRequestsTweak(RegistryPolicyService registry, ExplorerRestartService explorer)
        : base(registry, explorer) { }

    public override string Id => "privacy.disable-feedback-requests";
    public override string Title => "Windows geri bildirim isteklerini kapat";
    public override string Description => "SIUF geri bildirim sıklığını Hiçbir zaman yapar.";
    public override string IconGlyph => "\uE76E";
    public override bool RequiresExplorerRestart => false;

    /// <summary>
    /// On only when the read succeeds and NumberOfSIUFInPeriod exists with the value 0; a missing
    /// value, a failed read or a count such as 1 reads as off.
    /// </summary>
    public override bool ReadIsEnabled()
    {
        var siufCount = Registry.ReadDword(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Siuf\Rules", "NumberOfSIUFInPeriod", 1);
        return siufCount.Success && !siufCount.ValueMissing && siufCount.Value == 0;
    }

    public override void Apply(bool enabled)
    {
        // Enabling writes a count of 0 and removes PeriodInNanoSeconds, leaving the count as the
        // only one of the two values that is set.
        if (enabled)
        {
            Registry.WriteDword(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Siuf\Rules", "NumberOfSIUFInPeriod", 0);
            Registry.DeleteValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Siuf\Rules", "PeriodInNanoSeconds");
        }
        else
        {
            // Disabling removes both values rather than writing a nonzero count, so a later read
            // finds the count missing and reports off.
            Registry.DeleteValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Siuf\Rules", "NumberOfSIUFInPeriod");
            Registry.DeleteValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Siuf\Rules", "PeriodInNanoSeconds");
        }
    }

    /// <summary>
    /// Restoring is the same as disabling, so the key ends with neither value.
    /// </summary>
    public override void RestoreDefault() => Apply(false);
}

internal sealed class DisableStartAppSuggestionsTweak : MultiDwordOffTweak
{
    /// <summary>
    /// Two content-delivery values, switched together by this one toggle.
    /// </summary>
    public DisableStartAppSuggestionsTweak(RegistryPolicyService registry, ExplorerRestartService explorer)
        : base(registry, explorer,
        [
            (@"Software\Microsoft\Windows\CurrentVersion\ContentDeliveryManager", "SubscribedContent-338381Enabled", 0, 1),
            (@"Software\Microsoft\Windows\CurrentVersion\ContentDeliveryManager", "SubscribedContent-310093Enabled", 0, 1)])
    {
    }
    public override string Id => "privacy.disable-start-app-suggestions";
    public override string Title => "Başlat menüsü uygulama önerilerini kapat";
    public override string Description => "Başlat’taki uygulama önerileri ve karşılama deneyimi önerilerini kapatır.";
    public override string IconGlyph => "\uE8A9";
}

internal sealed class DisableAdvertisingIdTweak : MultiDwordOffTweak
{
    /// <summary>
    /// A single value under AdvertisingInfo; the base class does the reading and writing.
    /// </summary>
    public DisableAdvertisingIdTweak(RegistryPolicyService registry, ExplorerRestartService explorer)
        : base(registry, explorer,
        [
            (@"Software\Microsoft\Windows\CurrentVersion\AdvertisingInfo", "Enabled", 0, 1)])
    {
    }
    public override string Id => "privacy.disable-advertising-id";
    public override string Title => "Reklam kimliği kullanımını kapat";
    public override string Description => "Uygulamaların reklam kimliği (Advertising ID) kullanmasını kapatır.";
    public override string IconGlyph => "\uE72E";
}
