namespace LandeBex.Services;

/// <summary>Presets de DNS disponibles.</summary>
public enum DnsPresetKind
{
    /// <summary>
    /// Automatic is the zero value, so default(DnsPresetKind) selects Automatic, not a fixed
    /// preset.
    /// </summary>
    Automatic,
    Google,
    OpenDns,
    Yandex
}
