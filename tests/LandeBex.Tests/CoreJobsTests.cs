/*
 * Drives tweaks through the same page view models the window builds from registered modules. It
 * checks the registry values each toggle or restore leaves and, for one tweak, the history entry
 * it records. Page builds a new CategoryPageViewModel on every call, so calling Tweak again after
 * a change gives a view model built after that change, and the tests use this to see state read
 * back. The history test checks newest-first order, the 500-record cap, and that a new service
 * instance reads the same records from its file. Each registry test deletes the keys it touched in
 * a finally block.
 */
using LandeBex.Core;
using LandeBex.Services;
using LandeBex.ViewModels;
using Microsoft.Win32;
using Xunit;

namespace LandeBex.Tests;

/// <summary>
/// The jobs the first commit completes once it builds: the operation history, desktop and privacy
/// tweaks, app permissions and the OEM support entry, each through the module the window shows.
/// </summary>
public sealed class CoreJobsTests
{
    /// <summary>
    /// The null-forgiving operator skips any check here, so an unknown module id is passed on to
    /// the constructor as null.
    /// </summary>
    private static CategoryPageViewModel Page(string moduleId) =>
        new(AppServices.Categories.GetById(moduleId)!);

    /// <summary>
    /// Single makes the test fail if the page has no tweak with this id, or more than one.
    /// </summary>
    private static TweakViewModel Tweak(string moduleId, string tweakId) =>
        Page(moduleId).TweakViewModels.Single(t => t.Id == tweakId);

    [Fact]
    public void HistoryKeepsNewestFirstCapsAt500AndReadsBackFromItsFile()
    {
        // Held until the test ends, so the history written below goes to this test's own home
        // folder.
        using var home = new TestHome();
        var history = new OperationHistoryService();
        // This records 501 entries, id0 through id500, one more than the cap, so exactly one (id0)
        // must be dropped.
        for (int i = 0; i < 501; i++)
        {
            history.Record("id" + i, "apply-on", true);
        }

        // The list is newest first: index 0 is the last recorded (id500), and the last index is
        // id1, the oldest that survives the cap.
        var records = history.GetRecords();
        Assert.Equal(500, records.Count);
        Assert.Equal("id500", records[0].TweakId);
        Assert.Equal("id1", records[^1].TweakId);
        // The test expects the title to equal the raw id when the id names no known tweak.
        Assert.Equal("id500", records[0].Title);

        // A fresh instance reads the records back from the file and must give the same ids in the
        // same order.
        var reread = new OperationHistoryService().GetRecords();
        Assert.Equal(records.Select(r => r.TweakId), reread.Select(r => r.TweakId));

        // Clear must empty the file as well as the instance, which a second new instance checks
        // below.
        history.Clear();
        Assert.Empty(history.GetRecords());
        Assert.Empty(new OperationHistoryService().GetRecords());
    }

    [Fact]
    public void DesktopAndPrivacyTweaksToggleRestoreAndRecordHistory()
    {
        const string advanced = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";
        const string advertising = @"Software\Microsoft\Windows\CurrentVersion\AdvertisingInfo";
        try
        {
            // Reading the page's states leaves desktop items that the user hid on purpose hidden.
            AppServices.Registry.WriteDword(RegistryHive.CurrentUser, advanced, "HideIcons", 1);
            var extensions = Tweak("desktop-appearance", "desktop.show-file-extensions");
            Assert.Equal(1, AppServices.Registry.ReadDword(RegistryHive.CurrentUser, advanced, "HideIcons").Value);
            // No HideFileExt value exists yet, so the show-extensions tweak must read as off.
            Assert.False(extensions.IsEnabled);
            // Toggle returns null on success and an error message otherwise. Turning this tweak on
            // writes HideFileExt = 0 and puts a history record at index 0.
            Assert.Null(extensions.Toggle(true));
            Assert.Equal(0, AppServices.Registry.ReadDword(RegistryHive.CurrentUser, advanced, "HideFileExt").Value);
            Assert.Equal("desktop.show-file-extensions", AppServices.History.GetRecords()[0].TweakId);
            // Restore writes HideFileExt = 1 (extensions hidden) instead of deleting the value.
            Assert.Null(extensions.RestoreDefault());
            Assert.Equal(1, AppServices.Registry.ReadDword(RegistryHive.CurrentUser, advanced, "HideFileExt").Value);
            Assert.False(extensions.IsEnabled);

            // The advertising-ID tweak sits on the same page as the desktop tweaks.
            var advertisingId = Tweak("desktop-appearance", "privacy.disable-advertising-id");
            Assert.Null(advertisingId.Toggle(true));
            // The tweak counts as on when Enabled is 0, the inverse of the value's name.
            Assert.Equal(0, AppServices.Registry.ReadDword(RegistryHive.CurrentUser, advertising, "Enabled").Value);
            // A freshly built view model confirms the on state is read back from the registry.
            Assert.True(Tweak("desktop-appearance", "privacy.disable-advertising-id").IsEnabled);
            Assert.Null(advertisingId.RestoreDefault());
            Assert.Equal(1, AppServices.Registry.ReadDword(RegistryHive.CurrentUser, advertising, "Enabled").Value);
        }
        finally
        {
            // This runs even when an assertion above fails, so later tests see these keys absent.
            AppServices.Registry.DeleteSubKeyTree(RegistryHive.CurrentUser, advanced);
            AppServices.Registry.DeleteSubKeyTree(RegistryHive.CurrentUser, advertising);
        }
    }

    [Fact]
    public void PermissionWithTwoCapabilityKeysChangesBoth()
    {
        const string store = @"Software\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore";
        try
        {
            // With neither capability key present, the permission reads as allowed.
            var bluetooth = Tweak("app-permissions", "perm.bluetooth");
            Assert.True(bluetooth.IsEnabled);
            // Turning the permission off must write Deny to both capability subkeys.
            Assert.Null(bluetooth.Toggle(false));
            foreach (var capability in new[] { "bluetooth", "bluetoothSync" })
            {
                Assert.Equal("Deny", AppServices.Registry.ReadString(RegistryHive.CurrentUser, store + @"\" + capability, "Value").Value);
            }

            // One key allowed again by hand still leaves the permission off.
            AppServices.Registry.WriteString(RegistryHive.CurrentUser, store + @"\bluetooth", "Value", "Allow");
            // The permission counts as on only when every key says Allow; bluetoothSync still says
            // Deny, so it reads off.
            Assert.False(Tweak("app-permissions", "perm.bluetooth").IsEnabled);

            // Turning the permission on rewrites both keys, including bluetoothSync, which still
            // held Deny.
            Assert.Null(bluetooth.Toggle(true));
            Assert.Equal("Allow", AppServices.Registry.ReadString(RegistryHive.CurrentUser, store + @"\bluetoothSync", "Value").Value);
            Assert.True(Tweak("app-permissions", "perm.bluetooth").IsEnabled);
        }
        finally
        {
            AppServices.Registry.DeleteSubKeyTree(RegistryHive.CurrentUser, store);
        }
    }

    [Fact]
    public void OemSupportEntryIsWrittenAndReadBack()
    {
        const string oem = @"SOFTWARE\Microsoft\Windows\CurrentVersion\OEMInformation";
        try
        {
            // No SupportURL value exists at the start, so this tweak reads as off.
            var support = Tweak("desktop-appearance", "desktop.oem-deniz-kaya");
            Assert.False(support.IsEnabled);
            Assert.Null(support.Toggle(true));
            Assert.True(Tweak("desktop-appearance", "desktop.oem-deniz-kaya").IsEnabled);
            // Turning the tweak on writes SupportURL under the machine's OEM information key.
            Assert.Equal("https://wa.me/905550000000", AppServices.Registry.ReadString(RegistryHive.LocalMachine, oem, "SupportURL").Value);

            Assert.Null(support.RestoreDefault());
            // Restore removes the value instead of writing an empty one, so ValueMissing is true.
            Assert.True(AppServices.Registry.ReadString(RegistryHive.LocalMachine, oem, "SupportURL").ValueMissing);
            Assert.False(support.IsEnabled);
        }
        finally
        {
            // Three keys are deleted, the 32-bit-view copy and SystemInformation included, so
            // nothing written there carries into other tests.
            AppServices.Registry.DeleteSubKeyTree(RegistryHive.LocalMachine, oem);
            AppServices.Registry.DeleteSubKeyTree(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\OEMInformation");
            AppServices.Registry.DeleteSubKeyTree(RegistryHive.LocalMachine, @"SYSTEM\CurrentControlSet\Control\SystemInformation");
        }
    }
}
