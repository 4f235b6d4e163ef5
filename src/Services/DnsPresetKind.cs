namespace LandeBex.Services;

/// <summary>The available DNS presets.</summary>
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
