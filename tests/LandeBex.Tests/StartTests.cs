/*
 * Checks the parts of the main window that run without showing it: the ordered module list, the
 * access gate and title search. All of them call static MainWindow members, so no window is
 * created.
 */
using LandeBex.Services;
using LandeBex.ViewModels;
using Microsoft.Win32;
using Xunit;

namespace LandeBex.Tests;

/// <summary>
/// What the main window joins: its module list, the access gate and the search box.
/// </summary>
public sealed class StartTests
{
    [Fact]
    public void WindowListsEveryModuleInOrderAndGatesAllButTheOverview()
    {
        var modules = AppServices.Categories.GetAll();
        // Equal on sequences compares by position, so the module order is checked too.
        Assert.Equal(
            new[]
            {
                "overview", "desktop-appearance", "programs", "gaming-platforms", "windows-performance", "startup",
                "network", "app-permissions", "health", "system-tools", "diagnostics", "history", "backup", "disk-cleanup"
            },
            modules.Select(m => m.Id));

        foreach (var module in modules)
        {
            var page = new CategoryPageViewModel(module);
            // Each page must hold one view model per tweak and one per program action.
            Assert.Equal(module.Tweaks.Count, page.TweakViewModels.Count);
            Assert.Equal(module.ProgramActions.Count, page.ProgramViewModels.Count);
            Assert.False(string.IsNullOrWhiteSpace(module.NavTitle));
            // Only the overview module is ungated.
            Assert.Equal(module.Id != "overview", MainWindow.IsGated(module));
        }
    }

    [Fact]
    public void GateRefusesEmptyAndWrongPassphrasesAndRemembersNothing()
    {
        // Neither an empty nor a wrong passphrase may unlock, even with remember set, and nothing
        // may be stored under AccessUnlock.
        Assert.False(MainWindow.TryOpenGate("", remember: true));
        Assert.False(MainWindow.TryOpenGate("yanlis-parola", remember: true));
        Assert.False(AppAccessGate.IsUnlocked);
        Assert.True(AppServices.Registry.ReadBinary(RegistryHive.CurrentUser, @"Software\LandeBex", "AccessUnlock").ValueMissing);
        // With nothing stored, restoring a remembered unlock fails.
        Assert.False(AppAccessGate.TryRestoreRememberedUnlock());
    }

    [Fact]
    public void SearchFindsModulesTweaksAndProgramsByTitle()
    {
        var modules = AppServices.Categories.GetAll();

        var dns = MainWindow.Search(modules, "ağ");
        // A null TargetId marks a hit on the module itself rather than on one of its items.
        Assert.Contains(dns, r => r.Module.Id == "network" && r.TargetId is null);
        Assert.Contains(MainWindow.Search(modules, "dns"), r => r.Module.Id == "network" && r.TargetId is null);

        // The upper-case query still finds the program, so matching ignores case.
        var steam = MainWindow.Search(modules, "STEAM").Single(r => r.TargetId == "program-steam");
        Assert.Equal("gaming-platforms", steam.Module.Id);

        // Single requires that only one entry across all modules matches this word.
        var tweak = MainWindow.Search(modules, "uzantı").Single();
        Assert.Equal("desktop.show-file-extensions", tweak.TargetId);

        Assert.Empty(MainWindow.Search(modules, "zzzz"));
        // A whitespace-only query returns nothing rather than every title.
        Assert.Empty(MainWindow.Search(modules, "  "));
    }
}
