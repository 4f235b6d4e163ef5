using LandeBex.Core;
using LandeBex.Resources;
using LandeBex.Services;

namespace LandeBex.Modules.Startup;

/// <summary>
/// One startup program. On/off is kept the way Task Manager keeps it, in a 12-byte StartupApproved
/// value named after the entry whose first byte has its lowest bit set when the entry is disabled
/// (02 on, 03 off; some entries use 06/07). The Run value or file itself is never touched, so the
/// entry can always be switched back on.
/// </summary>
public sealed class StartupEntryTweak : TweakBase
{
    /// <summary>
    /// Windows Security's tray icon (SecurityHealth, and MSASCuiL on older Windows 10) and the text
    /// input service ctfmon. Matched anywhere in the name or command, ignoring case.
    /// </summary>
    private static readonly string[] CriticalMarkers = ["SecurityHealth", "MSASCuiL", "ctfmon"];

    /// <summary>
    /// Programs the prep pack leaves running: Edge (MicrosoftEdgeAutoLaunch_…, msedge.exe), Steam
    /// and Discord.
    /// </summary>
    private static readonly string[] KeptMarkers = ["MicrosoftEdge", "msedge", "Steam", "Discord"];

    private readonly StartupSource _source;
    private readonly string _name;

    internal StartupEntryTweak(
        RegistryPolicyService registry,
        ExplorerRestartService explorer,
        StartupSource source,
        string name,
        string command)
        : base(registry, explorer)
    {
        _source = source;
        _name = name;
        // Built only from the source and the entry name, lower-cased because registry value and
        // file names ignore case, so a later discovery gives the same entry the same Id.
        Id = $"startup.{source.Key}.{name.ToLowerInvariant()}";
        IsToggleLocked = Matches(CriticalMarkers, name, command);
        IsRecommendedDisableCandidate = source.IsUserRun && !IsToggleLocked && !Matches(KeptMarkers, name, command);
        var origin = $"{source.Label} — {command}";
        Description = IsToggleLocked ? $"{Strings.Startup_Critical_Desc} {origin}" : origin;
    }

    /// <summary>
    /// True for non-critical per-user Run entries other than Edge, Steam and Discord: the ones the
    /// prep pack's startup step switches off.
    /// </summary>
    public bool IsRecommendedDisableCandidate { get; }

    public override string Id { get; }
    public override string Title => _name;
    public override string Description { get; }
    public override string IconGlyph => "\uE768";
    public override bool IsToggleLocked { get; }

    /// <summary>
    /// Windows reads StartupApproved at the next sign-in; Explorer need not restart.
    /// </summary>
    public override bool RequiresExplorerRestart => false;

    /// <summary>
    /// No value means the entry was never switched off, so it runs.
    /// </summary>
    public override bool ReadIsEnabled()
    {
        var r = Registry.ReadBinary(_source.ApprovedHive, _source.ApprovedSubKey, _name);
        if (!r.Success)
        {
            throw new InvalidOperationException(Strings.Error_ReadFailed);
        }

        return r.Value is not { Length: > 0 } bytes || (bytes[0] & 1) == 0;
    }

    /// <summary>
    /// Writes what Task Manager writes: switching off sets the low bit and stores the time it was
    /// switched off (a FILETIME in bytes 4–11); switching on clears both. An existing 06/07 flavour
    /// is kept, otherwise 02/03 is used.
    /// </summary>
    public override void Apply(bool enabled)
    {
        var current = Registry.ReadBinary(_source.ApprovedHive, _source.ApprovedSubKey, _name).Value;
        var flags = current is { Length: > 0 } ? current[0] & ~1 : 2;

        var value = new byte[12];
        value[0] = (byte)(enabled ? flags : flags | 1);
        if (!enabled)
        {
            BitConverter.GetBytes(DateTime.UtcNow.ToFileTimeUtc()).CopyTo(value, 4);
        }

        if (!Registry.WriteBinary(_source.ApprovedHive, _source.ApprovedSubKey, _name, value).Success)
        {
            throw new InvalidOperationException(Strings.Error_ApplyFailed);
        }
    }

    /// <summary>
    /// Every startup entry runs by default.
    /// </summary>
    public override void RestoreDefault() => Apply(true);

    private static bool Matches(string[] markers, string name, string command) =>
        markers.Any(m => name.Contains(m, StringComparison.OrdinalIgnoreCase)
            || command.Contains(m, StringComparison.OrdinalIgnoreCase));
}
