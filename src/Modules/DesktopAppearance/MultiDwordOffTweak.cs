/*
 * Base for tweaks that are a fixed set of current-user DWORDs, each with one value for on and
 * another for off. Derived classes pass the tuples to the constructor, and ReadIsEnabled, Apply
 * and RestoreDefault each walk them in that order.
 */
using Microsoft.Win32;
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.DesktopAppearance;

internal abstract class MultiDwordOffTweak : TweakBase
{
    private readonly (string SubKey, string ValueName, int ActiveValue, int InactiveValue)[] _values;

    protected MultiDwordOffTweak(
        RegistryPolicyService registry,
        ExplorerRestartService explorer,
        params (string SubKey, string ValueName, int ActiveValue, int InactiveValue)[] values)
        : base(registry, explorer)
    {
        _values = values;
    }

    public override bool RequiresExplorerRestart => false;

    public override bool ReadIsEnabled()
    {
        foreach (var item in _values)
        {
            // The fallback is the opposite of ActiveValue, and a failed or missing read returns
            // false, so any absent value makes the tweak read as off. For example, (…, 0, 1) reads
            // with fallback 1.
            var r = Registry.ReadDword(RegistryHive.CurrentUser, item.SubKey, item.ValueName, item.ActiveValue == 0 ? 1 : 0);
            if (!r.Success || r.ValueMissing || r.Value != item.ActiveValue)
                return false;
        }

        return true;
    }

    public override void Apply(bool enabled)
    {
        foreach (var item in _values)
        {
            Registry.WriteDword(
                RegistryHive.CurrentUser,
                item.SubKey,
                item.ValueName,
                enabled ? item.ActiveValue : item.InactiveValue);
        }
    }

    public override void RestoreDefault() => Apply(false);
}
