/*
 * Checks performance tweaks and startup entries through the view models the window uses, and the
 * overview's prep pack that applies several modules at once and then undoes them. Startup entries
 * are switched through binary values under StartupApproved, whose first byte holds the state,
 * while the Run values stay in place; ApprovedFirstByte reads that byte back. Each of the four
 * tests ends in Cleanup, which deletes every registry key they touch in both hives.
 */
using LandeBex.Modules.Overview;
using LandeBex.Modules.Startup;
using LandeBex.Resources;
using LandeBex.Services;
using LandeBex.ViewModels;
using Microsoft.Win32;
using Xunit;

namespace LandeBex.Tests;

public sealed class PerformanceStartupTests
{
    private const string Explorer = @"Software\Microsoft\Windows\CurrentVersion\Explorer";
    private const string GameBar = @"Software\Microsoft\GameBar";
    private const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
    /// <summary>
    /// The same StartupApproved path is read under both CurrentUser and LocalMachine.
    /// </summary>
    private const string Approved = Explorer + @"\StartupApproved";
    private const string ChromeEntry = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Google Chrome";

    [Fact]
    public void PerformanceTweaks_ToggleAndRestoreThroughModule()
    {
        try
        {
            var page = new CategoryPageViewModel(AppServices.Categories.GetById("windows-performance")!);
            var visual = page.TweakViewModels.Single(t => t.Id == "perf.visual-effects-best");
            var gameMode = page.TweakViewModels.Single(t => t.Id == "perf.game-mode");
            var power = page.TweakViewModels.Single(t => t.Id == "perf.high-performance-power");

            // No VisualFXSetting value exists yet, so the best-performance tweak reads as off.
            Assert.False(visual.IsEnabled);
            Assert.Null(visual.Toggle(true));
            // On writes 2; off writes 0.
            Assert.Equal(2, Dword(Explorer + @"\VisualEffects", "VisualFXSetting"));
            Assert.Null(visual.Toggle(false));
            Assert.Equal(0, Dword(Explorer + @"\VisualEffects", "VisualFXSetting"));
            // Turned on again so restore has a change to undo; the return value of this call is
            // not checked.
            visual.Toggle(true);
            Assert.Null(visual.RestoreDefault());
            // The default is 0, the same value as off.
            Assert.Equal(0, Dword(Explorer + @"\VisualEffects", "VisualFXSetting"));
            Assert.False(visual.IsEnabled);

            // No value is Windows' default: Game Mode on.
            Assert.True(gameMode.IsEnabled);
            // Off writes AutoGameModeEnabled = 0, and restore writes 1 instead of deleting the
            // value.
            Assert.Null(gameMode.Toggle(false));
            Assert.Equal(0, Dword(GameBar, "AutoGameModeEnabled"));
            Assert.Null(gameMode.RestoreDefault());
            Assert.Equal(1, Dword(GameBar, "AutoGameModeEnabled"));
            Assert.True(gameMode.IsEnabled);

            // powercfg is absent here: the failure comes back as the toggle's message.
            Assert.False(string.IsNullOrWhiteSpace(power.Toggle(true)));
            // A failed apply must leave the tweak off.
            Assert.False(power.IsEnabled);
            Assert.False(string.IsNullOrWhiteSpace(power.RestoreDefault()));
        }
        finally
        {
            Cleanup();
        }
    }

    [Fact]
    public void StartupEntries_DisabledAndEnabledThroughStartupApproved_CriticalLocked()
    {
        try
        {
            // One ordinary user entry and one machine entry that the module treats as critical.
            Reg.WriteString(RegistryHive.CurrentUser, RunKey, "TestApp", @"C:\Test\app.exe");
            Reg.WriteString(RegistryHive.LocalMachine, RunKey, "SecurityHealth", @"%windir%\system32\SecurityHealthSystray.exe");

            // A new module is built here, after the Run values are written, instead of being taken
            // from the category list, so its entries come from those values.
            var page = new CategoryPageViewModel(new StartupModule(AppServices.Registry, AppServices.Explorer, AppServices.History));
            // Ids take the form startup.<hive-run>.<lowercased value name>, so TestApp becomes
            // testapp.
            var app = page.TweakViewModels.Single(t => t.Id == "startup.hkcu-run.testapp");
            var security = page.TweakViewModels.Single(t => t.Id == "startup.hklm-run.securityhealth");
            // There is no StartupApproved value yet, so the entry reads as enabled.
            Assert.True(app.IsEnabled);

            Assert.Null(app.Toggle(false));
            // Disabling writes a StartupApproved binary whose first byte is 3.
            Assert.Equal(3, ApprovedFirstByte(RegistryHive.CurrentUser, "Run", "TestApp"));
            // A fresh discovery reads the entry back as disabled; the Run value itself stays.
            Assert.False(StartupCatalog.Discover(AppServices.Registry, AppServices.Explorer)
                .Single(t => t.Id == app.Id).ReadIsEnabled());
            Assert.False(Reg.ReadString(RegistryHive.CurrentUser, RunKey, "TestApp").ValueMissing);

            Assert.Null(app.Toggle(true));
            // Enabling rewrites the first byte to 2 instead of removing the value.
            Assert.Equal(2, ApprovedFirstByte(RegistryHive.CurrentUser, "Run", "TestApp"));

            // The critical entry returns the locked message and writes nothing under
            // StartupApproved.
            Assert.Equal(Strings.Error_StartupCriticalLocked, security.Toggle(false));
            Assert.Null(ApprovedFirstByte(RegistryHive.LocalMachine, "Run", "SecurityHealth"));
        }
        finally
        {
            Cleanup();
        }
    }

    [Fact]
    public void StartupEntry_DisabledFlavourSixSeven_ReadAndEnabledByLowBit()
    {
        try
        {
            Reg.WriteString(RegistryHive.CurrentUser, RunKey, "Other", @"C:\Other\o.exe");
            // First byte 7 (binary 111) reads as disabled; enabling clears only the low bit,
            // giving 6. The remaining eleven bytes are not checked.
            Reg.WriteBinary(RegistryHive.CurrentUser, Approved + @"\Run", "Other", [7, 0, 0, 0, 1, 2, 3, 4, 5, 6, 7, 8]);

            var entry = StartupCatalog.Discover(AppServices.Registry, AppServices.Explorer).Single(t => t.Id == "startup.hkcu-run.other");
            Assert.False(entry.ReadIsEnabled());
            entry.Apply(true);
            Assert.Equal(6, ApprovedFirstByte(RegistryHive.CurrentUser, "Run", "Other"));
            Assert.True(entry.ReadIsEnabled());
        }
        finally
        {
            Cleanup();
        }
    }

    [Fact]
    public async Task PrepPack_DesktopPerfStartup_AppliesAndUndoes()
    {
        using var home = new TestHome();
        // Chrome is installed before the run, so undo must leave it: its uninstaller would leave a mark.
        string mark = Path.Combine(home.Path, "removed");
        // The browser is registered as already installed, with an uninstall script that creates
        // the mark file if it ever runs.
        Reg.WriteString(RegistryHive.LocalMachine, ChromeEntry, "DisplayName", "Google Chrome");
        Reg.WriteString(RegistryHive.LocalMachine, ChromeEntry, "UninstallString", TestHome.Script(Path.Combine(home.Path, "uninstall"), $"touch '{mark}'"));
        try
        {
            // Run entries for each rule: an ordinary app to disable, three the pack keeps by name
            // or by command, a critical one and a machine-wide one.
            Reg.WriteString(RegistryHive.CurrentUser, RunKey, "TestApp", @"C:\Test\app.exe");
            Reg.WriteString(RegistryHive.CurrentUser, RunKey, "MicrosoftEdgeAutoLaunch_ABC", @"C:\Edge\msedge.exe --no-startup-window");
            Reg.WriteString(RegistryHive.CurrentUser, RunKey, "Steam", @"C:\Steam\steam.exe -silent");
            Reg.WriteString(RegistryHive.CurrentUser, RunKey, "Updater", @"C:\Users\u\AppData\Local\Discord\Update.exe --processStart Discord.exe");
            Reg.WriteString(RegistryHive.CurrentUser, RunKey, "ctfmon", @"C:\Windows\System32\ctfmon.exe");
            Reg.WriteString(RegistryHive.LocalMachine, RunKey, "MachineApp", @"C:\M\m.exe");
            // Game Mode starts off, so the perf step has to turn it on.
            Reg.WriteDword(RegistryHive.CurrentUser, GameBar, "AutoGameModeEnabled", 0);

            var prep = new OverviewPrepPackViewModel((OverviewModule)AppServices.Categories.GetById("overview")!);
            foreach (var item in prep.Checklist)
            {
                // Four items are checked; every other item is explicitly unchecked.
                item.IsChecked = item.Id is "desktop" or "perf" or "startup" or "program-chrome";
            }

            // Null means the run reported no error.
            Assert.Null(await prep.RunAsync());
            // Every checked item except the browser one must end Succeeded; the browser item's
            // state is not asserted.
            Assert.All(prep.Checklist.Where(i => i.IsChecked && i.Id != "program-chrome"), i => Assert.Equal(PrepStepState.Succeeded, i.State));
            Assert.Equal(0, Dword(Explorer + @"\Advanced", "HideFileExt"));
            Assert.Equal(0, Dword(Explorer + @"\Advanced", "TaskbarAl"));
            Assert.Equal(2, Dword(Explorer + @"\VisualEffects", "VisualFXSetting"));
            Assert.Equal(1, Dword(GameBar, "AutoGameModeEnabled"));
            // Of the user entries, only TestApp gets a disabled marker.
            Assert.Equal(3, ApprovedFirstByte(RegistryHive.CurrentUser, "Run", "TestApp"));
            // Edge, Steam, Discord (matched by command), critical and machine-wide entries stay on.
            foreach (var kept in new[] { "MicrosoftEdgeAutoLaunch_ABC", "Steam", "Updater", "ctfmon" })
            {
                Assert.Null(ApprovedFirstByte(RegistryHive.CurrentUser, "Run", kept));
            }

            // The machine-wide entry gets no StartupApproved value.
            Assert.Null(ApprovedFirstByte(RegistryHive.LocalMachine, "Run", "MachineApp"));

            Assert.Null(await prep.UndoAsync());
            // Undo brings HideFileExt and TaskbarAl back to 1 and VisualFXSetting back to 0.
            Assert.Equal(1, Dword(Explorer + @"\Advanced", "HideFileExt"));
            Assert.Equal(1, Dword(Explorer + @"\Advanced", "TaskbarAl"));
            Assert.Equal(0, Dword(Explorer + @"\VisualEffects", "VisualFXSetting"));
            // Game Mode stays 1, so undo does not bring back the 0 written before the run.
            Assert.Equal(1, Dword(GameBar, "AutoGameModeEnabled"));
            Assert.Equal(2, ApprovedFirstByte(RegistryHive.CurrentUser, "Run", "TestApp"));
            // No mark file means undo never ran the browser's uninstaller.
            Assert.False(File.Exists(mark));
        }
        finally
        {
            Cleanup();
        }
    }

    private static RegistryPolicyService Reg => AppServices.Registry;

    /// <summary>
    /// Reads only from CurrentUser, and requires the value to exist.
    /// </summary>
    private static int Dword(string path, string name) =>
        Reg.ReadDword(RegistryHive.CurrentUser, path, name).Value;

    /// <summary>
    /// Returns null when the value is absent; otherwise its first byte, which holds the enabled or
    /// disabled state.
    /// </summary>
    private static int? ApprovedFirstByte(RegistryHive hive, string sub, string name) =>
        Reg.ReadBinary(hive, $@"{Approved}\{sub}", name).Value?[0];

    /// <summary>
    /// Whole keys are deleted, so any value under Explorer or GameBar goes with them, including
    /// ones these tests did not write.
    /// </summary>
    private static void Cleanup()
    {
        // The prep pack's desktop step also writes the classic context menu's CLSID key.
        foreach (var path in new[] { Explorer, GameBar, RunKey, @"Software\Classes\CLSID\{86ca1aa0-34aa-4e46-b21e-2fe724986be0}" })
        {
            Reg.DeleteSubKeyTree(RegistryHive.CurrentUser, path);
        }

        Reg.DeleteSubKeyTree(RegistryHive.LocalMachine, RunKey);
        // The machine's StartupApproved key is deleted too, in case a test wrote a marker there.
        Reg.DeleteSubKeyTree(RegistryHive.LocalMachine, Approved);
        Reg.DeleteSubKeyTree(RegistryHive.LocalMachine, ChromeEntry);
    }
}
