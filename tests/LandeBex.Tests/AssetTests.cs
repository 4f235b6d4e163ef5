/*
 * Each test switches one tweak through a view model built from the shared AppServices catalog,
 * then checks the keys it writes through AppServices.Registry. It switches the tweak off or
 * restores it and checks that the values are gone. A finally block deletes every key the test
 * touched, because the registry and AppServices live for the whole process and later tests expect
 * them untouched.
 */
using LandeBex.Services;
using LandeBex.ViewModels;
using Microsoft.Win32;
using Xunit;

namespace LandeBex.Tests;

/// <summary>
/// The jobs that read files shipped beside the program: the blank icon, the icon pack and the
/// share script.
/// </summary>
public sealed class AssetTests
{
    /// <summary>
    /// Builds a new view model on each call, so an IsEnabled check made this way comes from a fresh
    /// instance, not from the one that was toggled; Single throws when the module has no tweak with
    /// that id, or more than one.
    /// </summary>
    private static TweakViewModel Tweak(string moduleId, string tweakId) =>
        new CategoryPageViewModel(AppServices.Categories.GetById(moduleId)!).TweakViewModels.Single(t => t.Id == tweakId);

    [Fact]
    public void HidingShortcutArrowsCopiesTheBlankIconAndWritesShellIcons29()
    {
        const string shellIcons = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Icons";
        var oldDirectory = Environment.CurrentDirectory;
        // %SystemRoot% is blank here, so the icon lands in the working directory.
        var work = Directory.CreateTempSubdirectory("landebex-arrows-").FullName;
        Environment.CurrentDirectory = work;
        try
        {
            var arrows = Tweak("desktop-appearance", "desktop.hide-shortcut-arrows");
            // A null result from Toggle or RestoreDefault is what these tests treat as success.
            Assert.Null(arrows.Toggle(true));
            // The value is compared as written, with %SystemRoot% still unexpanded, and the copied
            // file must match the shipped blank.ico byte for byte.
            Assert.Equal(@"%SystemRoot%\Boş Simge.ico", AppServices.Registry.ReadString(RegistryHive.LocalMachine, shellIcons, "29").Value);
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Assets", "blank.ico")), File.ReadAllBytes(Path.Combine(work, "Boş Simge.ico")));
            Assert.True(Tweak("desktop-appearance", "desktop.hide-shortcut-arrows").IsEnabled);

            Assert.Null(arrows.Toggle(false));
            Assert.True(AppServices.Registry.ReadString(RegistryHive.LocalMachine, shellIcons, "29").ValueMissing);
        }
        finally
        {
            // The old working directory is restored before the temporary one is deleted, so the
            // process is not left sitting in a folder that no longer exists.
            Environment.CurrentDirectory = oldDirectory;
            Directory.Delete(work, recursive: true);
            AppServices.Registry.DeleteSubKeyTree(RegistryHive.LocalMachine, shellIcons);
            // Also clears lnkfile and InternetShortcut under ClassesRoot.
            AppServices.Registry.DeleteSubKeyTree(RegistryHive.ClassesRoot, "lnkfile");
            AppServices.Registry.DeleteSubKeyTree(RegistryHive.ClassesRoot, "InternetShortcut");
        }
    }

    [Fact]
    public void IconPackDeploysItsIconsAndRestoringRemovesTheOverrides()
    {
        const string thisPc = @"Software\Microsoft\Windows\CurrentVersion\Explorer\CLSID\{20D04FE0-3AEA-1069-A2D8-08002B30309D}\DefaultIcon";
        const string shellIcons = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Icons";
        // The using disposes the home only after the finally block below has run.
        using var home = new TestHome();
        try
        {
            var pack = Tweak("desktop-appearance", "desktop.modern-icon-pack");
            Assert.Null(pack.Toggle(true));
            var deployed = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Icons");
            // The pack is expected to place exactly sixteen .ico files in Documents\Icons.
            Assert.Equal(16, Directory.GetFiles(deployed, "*.ico").Length);
            Assert.Equal(Path.Combine(deployed, "BuBilgisayar.ico"), AppServices.Registry.ReadString(RegistryHive.CurrentUser, thisPc, "").Value);
            // The machine-wide override goes to the Recycle Bin's shell icons (31 empty, 32 full),
            // not to the generic file icons 0 and 1.
            Assert.Equal(Path.Combine(deployed, "GeriDonusum-Bos.ico"), AppServices.Registry.ReadString(RegistryHive.LocalMachine, shellIcons, "31").Value);
            Assert.True(AppServices.Registry.ReadString(RegistryHive.LocalMachine, shellIcons, "0").ValueMissing);
            Assert.True(pack.IsEnabled);

            // Restoring must remove both the per-user This PC icon and the machine-wide Recycle
            // Bin entries, and leave the tweak reported as off.
            Assert.Null(pack.RestoreDefault());
            Assert.True(AppServices.Registry.ReadString(RegistryHive.CurrentUser, thisPc, "").ValueMissing);
            Assert.True(AppServices.Registry.ReadString(RegistryHive.LocalMachine, shellIcons, "32").ValueMissing);
            Assert.False(pack.IsEnabled);
        }
        finally
        {
            // Removes the whole per-user Explorer key and the per-user CLSID classes, not just the
            // values checked above.
            AppServices.Registry.DeleteSubKeyTree(RegistryHive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Explorer");
            AppServices.Registry.DeleteSubKeyTree(RegistryHive.CurrentUser, @"Software\Classes\CLSID");
            AppServices.Registry.DeleteSubKeyTree(RegistryHive.LocalMachine, shellIcons);
        }
    }

    [Fact]
    public void ShareMenuHoldsTheScriptCommandOnlyWhileEnabled()
    {
        const string command = @"Software\Classes\Directory\shell\SelletixAgPaylasim\command";
        try
        {
            var share = Tweak("network", "network.share-context-menu");
            Assert.Null(share.Toggle(true));
            var script = Path.Combine(AppContext.BaseDirectory, "Assets", "Scripts", "Share-Folder.ps1");
            // Only a substring is checked: the quoted script path followed by the quoted "%1\."
            // argument, so the rest of the command line is not pinned by this test.
            Assert.Contains($"-File \"{script}\" \"%1\\.\"", AppServices.Registry.ReadString(RegistryHive.CurrentUser, command, "").Value);
            Assert.True(share.IsEnabled);

            Assert.Null(share.Toggle(false));
            Assert.True(AppServices.Registry.ReadString(RegistryHive.CurrentUser, command, "").ValueMissing);
            // Turning the tweak off must leave no default value under the Folder shell key either.
            Assert.True(AppServices.Registry.ReadString(RegistryHive.CurrentUser, @"Software\Classes\Folder\shell\SelletixAgPaylasim", "").ValueMissing);
        }
        finally
        {
            // Deletes all per-user Software\Classes keys, which covers both shell keys checked
            // above.
            AppServices.Registry.DeleteSubKeyTree(RegistryHive.CurrentUser, @"Software\Classes");
        }
    }
}
