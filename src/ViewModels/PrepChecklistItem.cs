/*
 * Describes one prep checklist row. Its identity and text are fixed at creation. Its check,
 * visibility, enabled, state and result fields can change; they start checked, visible and enabled
 * with an empty result label.
 */
namespace LandeBex.ViewModels;

public sealed class PrepChecklistItem
{
    public required string Id { get; init; }
    public required string Title { get; init; }
    public string? Description { get; init; }
    public bool IsChecked { get; set; } = true;
    public bool IsVisible { get; set; } = true;
    public bool IsEnabled { get; set; } = true;
    public bool IsProgramPick { get; init; }
    public PrepStepState State { get; set; }
    public string ResultLabel { get; set; } = string.Empty;
}
