/*
 * Builds the view models for one category page. It wraps each of the module's tweaks and program
 * actions, and, only when the module is a programs module, each program pack. RefreshAll then
 * updates all of them together.
 */
using LandeBex.Core;
using LandeBex.Modules.DesktopAppearance;
using LandeBex.Modules.Programs;

namespace LandeBex.ViewModels;

public sealed class CategoryPageViewModel
{
    public CategoryPageViewModel(ICategoryModule module)
    {
        Module = module;
        // This is null unless the module is a desktop appearance module. Every TweakViewModel
        // receives it, null or not.
        DesktopModule = module as DesktopAppearanceModule;
        TweakViewModels = module.Tweaks.Select(t => new TweakViewModel(t, DesktopModule)).ToList();
        ProgramViewModels = module.ProgramActions.Select(a => new ProgramActionViewModel(a)).ToList();
        // Modules other than programs get an empty pack list, so callers can read PackViewModels
        // without a null check.
        PackViewModels = module is ProgramsModule pm
            ? pm.ProgramPacks.Select(p => new ProgramPackViewModel(p)).ToList()
            : [];
    }

    public ICategoryModule Module { get; }
    public DesktopAppearanceModule? DesktopModule { get; }
    public IReadOnlyList<TweakViewModel> TweakViewModels { get; }
    public IReadOnlyList<ProgramActionViewModel> ProgramViewModels { get; }
    public IReadOnlyList<ProgramPackViewModel> PackViewModels { get; }

    /// <summary>
    /// Refreshes tweaks, then program actions, then packs, and returns nothing.
    /// </summary>
    public void RefreshAll()
    {
        foreach (var t in TweakViewModels)
            t.RefreshState();
        foreach (var p in ProgramViewModels)
            p.RefreshState();
        foreach (var p in PackViewModels)
            p.RefreshState();
    }
}
