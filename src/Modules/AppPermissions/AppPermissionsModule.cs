/*
 * Builds the app-permissions category from eleven consent-store toggles and one background-apps
 * toggle, all writing per-user registry values and none needing an Explorer restart. The first
 * five consent toggles restore to allowed and the other six to denied. The module has no program
 * actions, and RecordToggle forwards each toggle result to the shared history with the tweak id as
 * the title.
 */
using LandeBex.Core;
using LandeBex.Services;
using Microsoft.Win32;

namespace LandeBex.Modules.AppPermissions;

public sealed class AppPermissionsModule : ICategoryModule
{
    private readonly OperationHistoryService _history;

    public IReadOnlyList<IProgramAction> ProgramActions { get; } = Array.Empty<IProgramAction>();

    public AppPermissionsModule(
        RegistryPolicyService registry,
        ExplorerRestartService explorer,
        OperationHistoryService history)
    {
        _history = history;
        // Tweaks keeps this order. The boolean before the capability names is what RestoreDefault
        // applies: true writes Allow and false writes Deny.
        Tweaks =
        [
            new ConsentStorePermissionTweak(registry, explorer, "perm.camera",
                "Kamera", "Uygulamaların kamerayı kullanmasına izin ver.", "\uE714", true, "webcam"),
            new ConsentStorePermissionTweak(registry, explorer, "perm.microphone",
                "Mikrofon", "Uygulamaların mikrofonu kullanmasına izin ver. Discord için açık tutun.", "\uE720", true, "microphone"),
            new ConsentStorePermissionTweak(registry, explorer, "perm.notifications",
                "Bildirimler", "Uygulamaların bildirim erişimine izin ver. Discord için açık tutun.", "\uE7E7", true, "userNotificationListener"),
            new ConsentStorePermissionTweak(registry, explorer, "perm.bluetooth",
                "Bluetooth", "Bluetooth ve diğer cihaz erişimi. Kulaklık / gamepad için açık tutun.", "\uE702", true, "bluetooth", "bluetoothSync"),
            new ConsentStorePermissionTweak(registry, explorer, "perm.usb",
                "USB", "USB cihaz erişimi. Donanım / kulaklık için açık tutun.", "\uE88E", true, "usb"),
            new ConsentStorePermissionTweak(registry, explorer, "perm.location",
                "Konum", "Uygulamaların konumunuza erişmesine izin ver.", "\uE707", false, "location"),
            new ConsentStorePermissionTweak(registry, explorer, "perm.contacts",
                "Kişiler", "Uygulamaların kişilere erişmesine izin ver.", "\uE779", false, "contacts"),
            new ConsentStorePermissionTweak(registry, explorer, "perm.calendar",
                "Takvim", "Uygulamaların takvime erişmesine izin ver.", "\uE787", false, "appointments"),
            new ConsentStorePermissionTweak(registry, explorer, "perm.email",
                "E-posta", "Uygulamaların e-posta erişimine izin ver.", "\uE715", false, "email"),
            new ConsentStorePermissionTweak(registry, explorer, "perm.wifi",
                "Wi‑Fi bilgisi", "Uygulamaların Wi‑Fi bilgisine erişmesine izin ver.", "\uE701", false, "wifiData"),
            new ConsentStorePermissionTweak(registry, explorer, "perm.messages",
                "Mesajlar", "Uygulamaların mesajlaşmaya erişmesine izin ver.", "\uE8BD", false, "chat"),
            new BackgroundAppsPermissionTweak(registry, explorer),
        ];
    }

    /// <summary>
    /// CategoryRegistry.GetById matches this id without regard to case.
    /// </summary>
    public string Id => "app-permissions";
    public string NavTitle => "Uygulama İzinleri";
    public string NavIconGlyph => "\uE72E";
    public string PageTitle => "Windows uygulama izinleri";
    public string PageSubtitle => "Her izin ayrı açılır/kapanır. Discord ve oyunlar için Mikrofon, Kamera, USB, Bluetooth ve Bildirimler varsayılan açık.";
    public bool IsImplemented => true;
    public string? ComingSoonLabel => null;
    public IReadOnlyList<ITweak> Tweaks { get; }

    /// <summary>
    /// The history action is apply-on or apply-off, and the stored title is the tweak id, not the
    /// tweak's display title.
    /// </summary>
    public void RecordToggle(string tweakId, bool enabled, bool success, string? detail = null) =>
        _history.Record(tweakId, enabled ? "apply-on" : "apply-off", success, detail, tweakId);
}

/// <summary>
/// Registry-backed permission using CapabilityAccessManager\ConsentStore.
/// </summary>
internal sealed class ConsentStorePermissionTweak : TweakBase
{
    /// <summary>
    /// One toggle may span several consent-store keys, and all of them are read and written
    /// together.
    /// </summary>
    private readonly string[] _capabilityKeys;
    private readonly bool _restoreAllow;

    public ConsentStorePermissionTweak(
        RegistryPolicyService registry,
        ExplorerRestartService explorer,
        string id,
        string title,
        string description,
        string iconGlyph,
        bool restoreAllow,
        params string[] capabilityKeys)
        : base(registry, explorer)
    {
        Id = id;
        Title = title;
        Description = description;
        IconGlyph = iconGlyph;
        _restoreAllow = restoreAllow;
        // Stored as given, and ReadIsEnabled and Apply walk it in order; an empty array reads as
        // enabled and writes nothing.
        _capabilityKeys = capabilityKeys;
    }

    public override string Id { get; }
    public override string Title { get; }
    public override string Description { get; }
    public override string IconGlyph { get; }
    /// <summary>
    /// Consent changes are written without restarting Explorer.
    /// </summary>
    public override bool RequiresExplorerRestart => false;

    /// <summary>
    /// The path is relative to HKEY_CURRENT_USER, and each capability is a subkey of ConsentStore.
    /// </summary>
    private static string ConsentPath(string capability) =>
        @$"Software\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\{capability}";

    /// <summary>
    /// Reads off if any key cannot be read or holds Deny in any letter case; a missing, blank or
    /// other value counts as allowed. For bluetooth, Deny on bluetoothSync alone makes the whole
    /// toggle read off.
    /// </summary>
    public override bool ReadIsEnabled()
    {
        foreach (var cap in _capabilityKeys)
        {
            var v = Registry.ReadString(RegistryHive.CurrentUser, ConsentPath(cap), "Value");
            if (!v.Success)
            {
                return false;
            }

            if (!v.ValueMissing && !string.IsNullOrWhiteSpace(v.Value) &&
                v.Value.Equals("Deny", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Writes the same string to every key, so a mixed state becomes uniform; for example, enabling
    /// bluetooth writes Allow to both bluetooth and bluetoothSync.
    /// </summary>
    public override void Apply(bool enabled)
    {
        var value = enabled ? "Allow" : "Deny";
        foreach (var cap in _capabilityKeys)
        {
            Registry.WriteString(RegistryHive.CurrentUser, ConsentPath(cap), "Value", value);
        }
    }

    /// <summary>
    /// Camera, microphone, notifications, bluetooth and USB restore to Allow, and the rest restore
    /// to Deny.
    /// </summary>
    public override void RestoreDefault() => Apply(_restoreAllow);
}

internal sealed class BackgroundAppsPermissionTweak : TweakBase
{
    /// <summary>
    /// Key under HKEY_CURRENT_USER that holds GlobalUserDisabled.
    /// </summary>
    private const string Path = @"Software\Microsoft\Windows\CurrentVersion\BackgroundAccessApplications";

    public BackgroundAppsPermissionTweak(RegistryPolicyService registry, ExplorerRestartService explorer)
        : base(registry, explorer) { }

    public override string Id => "perm.background";
    public override string Title => "Arka plan";
    public override string Description => "Uygulamaların arka planda çalışmasına izin ver. Kapatmak Discord bildirimlerini bozabilir.";
    public override string IconGlyph => "\uE946";
    public override bool RequiresExplorerRestart => false;

    /// <summary>
    /// The value is inverted, so 0 means enabled and any nonzero value means disabled; a failed
    /// read or a missing value also reads as enabled.
    /// </summary>
    public override bool ReadIsEnabled()
    {
        var d = Registry.ReadDword(RegistryHive.CurrentUser, Path, "GlobalUserDisabled");
        if (!d.Success || d.ValueMissing)
        {
            return true;
        }

        return d.Value == 0;
    }

    /// <summary>
    /// Writes 0 to enable or 1 to disable, matching the inversion in ReadIsEnabled.
    /// </summary>
    public override void Apply(bool enabled) =>
        Registry.WriteDword(RegistryHive.CurrentUser, Path, "GlobalUserDisabled", enabled ? 0 : 1);

    /// <summary>
    /// The default is enabled, written as an explicit 0 rather than by deleting the value.
    /// </summary>
    public override void RestoreDefault() => Apply(true);
}
