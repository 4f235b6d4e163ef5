namespace LandeBex.Core;

/// <summary>
/// One sidebar entry: its navigation and page texts, and the tweaks and programs its page lists.
/// </summary>
public interface ICategoryModule
{
    string Id { get; }
    string NavTitle { get; }
    string NavIconGlyph { get; }
    string PageTitle { get; }
    string PageSubtitle { get; }
    bool IsImplemented { get; }
    string? ComingSoonLabel { get; }
    IReadOnlyList<ITweak> Tweaks { get; }
    IReadOnlyList<IProgramAction> ProgramActions { get; }
}
