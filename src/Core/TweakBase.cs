/*
 * Shared base for registry tweaks that holds the registry and Explorer services for subclasses and
 * supplies defaults: Description is null and an Explorer restart is assumed unless a subclass
 * overrides it.
 */
using LandeBex.Services;

namespace LandeBex.Core;

public abstract class TweakBase : ITweak
{
    protected readonly RegistryPolicyService Registry;
    protected readonly ExplorerRestartService Explorer;

    protected TweakBase(RegistryPolicyService registry, ExplorerRestartService explorer)
    {
        Registry = registry;
        Explorer = explorer;
    }

    public abstract string Id { get; }
    public abstract string Title { get; }
    public virtual string? Description => null;
    public abstract string IconGlyph { get; }
    public virtual bool RequiresExplorerRestart => true;
    public virtual bool IsToggleLocked => false;

    public abstract bool ReadIsEnabled();
    public abstract void Apply(bool enabled);
    public abstract void RestoreDefault();

    /// <summary>
    /// Restarts Explorer only when RequiresExplorerRestart is true, which is the case for any
    /// subclass that doesn't override it.
    /// </summary>
    protected void MaybeRestartExplorer()
    {
        if (RequiresExplorerRestart)
        {
            Explorer.RestartExplorer();
        }
    }
}
