/*
 * Contract for one on/off setting, covering reading its state, applying a state and returning it
 * to its default.
 */
namespace LandeBex.Core;

public interface ITweak
{
    string Id { get; }
    string Title { get; }
    string Description { get; }
    string IconGlyph { get; }
    bool RequiresExplorerRestart { get; }
    bool IsToggleLocked => false;

    bool ReadIsEnabled();
    void Apply(bool enabled);
    void RestoreDefault();
}
