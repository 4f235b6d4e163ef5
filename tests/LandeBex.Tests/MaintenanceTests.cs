/*
 * Exercises maintenance services on a Unix-like host. Temp cleanup runs on a real folder that
 * TMPDIR points to, and an immutable file set with chattr stands in for a file that cannot be
 * deleted. The stress run, the event and dump scan, and the device and driver scans run where
 * Windows sources are unavailable; the tests assert on their fallback text instead of an
 * exception. The runtime and boot checks are driven by uninstall and Session Manager values the
 * tests write and then delete in finally blocks.
 */
using System.Diagnostics;
using LandeBex.Resources;
using LandeBex.Services;
using Microsoft.Win32;
using Xunit;

namespace LandeBex.Tests;

public sealed class MaintenanceTests
{
    /// <summary>
    /// The trailing backslash lets a subkey name be appended directly, as SetDisplayName does.
    /// </summary>
    private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
    private const string SessionManagerKey = @"SYSTEM\CurrentControlSet\Control\Session Manager";

    [Fact]
    public async Task TempCleanupEmptiesTheTempFolderAndListsTheFileItCannotDelete()
    {
        // The folder is created under the current temp path, before TMPDIR is changed.
        string root = Directory.CreateTempSubdirectory("lbx-clean-").FullName;
        string locked = Path.Combine(root, "locked.tmp");
        string elsewhere = Directory.CreateTempSubdirectory("lbx-linked-").FullName;
        // Saved so the finally block can restore it; restoring null leaves the variable unset
        // again.
        string? savedTmp = Environment.GetEnvironmentVariable("TMPDIR");
        // On Unix, .NET's GetTempPath reads TMPDIR, so the Temp cleanup kind now targets root.
        Environment.SetEnvironmentVariable("TMPDIR", root);
        try
        {
            // The sizes add up on purpose: 1000 + 2000 + 500 = 3500 bytes are scanned, and 3000
            // are freed once the 500-byte locked file refuses deletion.
            File.WriteAllBytes(Path.Combine(root, "a.tmp"), new byte[1000]);
            Directory.CreateDirectory(Path.Combine(root, "sub", "deep"));
            File.WriteAllBytes(Path.Combine(root, "sub", "deep", "b.tmp"), new byte[2000]);
            File.WriteAllBytes(locked, new byte[500]);
            // A directory link to a folder outside Temp: neither counted nor followed by the clean.
            File.WriteAllBytes(Path.Combine(elsewhere, "kept.bin"), new byte[7000]);
            // If the scan followed this link, the Temp total would be 10500 instead of 3500.
            Directory.CreateSymbolicLink(Path.Combine(root, "link"), elsewhere);
            // Root ignores permissions, but not the immutable flag: the kernel refuses the delete.
            Assert.Equal(0, Chattr("+i", locked));
            // The clean must reach only the folder made here.
            Assert.StartsWith(root, Path.GetTempPath());

            // The scan must return one item per DiskCleanupKind, in enum order.
            var items = await AppServices.DiskCleanup.ScanAsync(CancellationToken.None);
            Assert.Equal(Enum.GetValues<DiskCleanupKind>(), items.Select(i => i.Kind));
            Assert.Equal(3500, items.Single(i => i.Kind == DiskCleanupKind.Temp).Bytes);

            var result = await AppServices.DiskCleanup.CleanAsync([DiskCleanupKind.Temp], CancellationToken.None);
            // 3000 = 1000 + 2000; the locked file's 500 bytes are not counted as freed.
            Assert.Equal(3000, result.BytesFreed);
            // The single error entry must begin with the locked file's path.
            Assert.StartsWith(locked, Assert.Single(result.Errors));
            Assert.Single(result.Details);
            // Only the locked file is left; the subfolders and the link are gone, while the file
            // behind the link survives.
            Assert.Equal([locked], Directory.GetFileSystemEntries(root));
            Assert.True(File.Exists(Path.Combine(elsewhere, "kept.bin")));
        }
        finally
        {
            // The flag must be cleared before the recursive delete below, which would otherwise
            // fail on the immutable file.
            Chattr("-i", locked);
            Environment.SetEnvironmentVariable("TMPDIR", savedTmp);
            Directory.Delete(root, recursive: true);
            Directory.Delete(elsewhere, recursive: true);
        }
    }

    [Fact]
    public async Task QuickStressComesBackHealthyAndReportsEachStage()
    {
        var stages = new StageLog();
        var report = await AppServices.Diagnostics.RunQuickStressAsync(stages, CancellationToken.None);

        // Details is passed as the failure message, so a failing run shows its stage output.
        Assert.True(report.StressHealthy, report.Details);
        Assert.Equal(Strings.Diag_StressOk, report.Summary);
        // Each stage line is compared by its first three characters: two CPU lines, then RAM, then
        // GPU, in report order.
        Assert.Equal(["CPU", "CPU", "RAM", "GPU"], stages.Lines.Select(s => s[..3]));
        // WMI is absent here: the GPU line says so instead of failing the run.
        Assert.Contains("GPU: durum okunamadı.", report.Details);
    }

    [Fact]
    public async Task WindowsSourcesThatCannotBeReadAreReportedNotThrown()
    {
        var events = await AppServices.Diagnostics.ScanEventsAndDumpsAsync(CancellationToken.None);
        // Both the summary and the likely cause must report the read failure, and the cause must
        // not be the no-crashes message.
        Assert.Contains("okunamadı", events.Summary);
        Assert.Contains("okunamadı", events.LikelyCause);
        Assert.NotEqual(Strings.Diag_NoCrashes, events.LikelyCause);

        var devices = await AppServices.SystemTools.ScanUnknownDevicesAsync();
        // Device and driver scans fall back to the generic unknown-detail body, and unknown
        // devices raise no attention.
        Assert.Equal(Strings.Health_UnknownDetail, devices.Body);
        Assert.False(devices.HasAttention);

        var drivers = await AppServices.SystemTools.ScanDriversAsync();
        Assert.Equal(Strings.Health_UnknownDetail, drivers.Body);
    }

    [Fact]
    public async Task RuntimesAreReadFromUninstallEntriesAndMissingOnesNeedAttention()
    {
        const string vc = "Microsoft Visual C++ 2015-2022 Redistributable (x64) - 14.40.33810";
        const string desktop = "Microsoft Windows Desktop Runtime - 8.0.11 (x64)";
        try
        {
            SetDisplayName("lbx-vc", vc);
            SetDisplayName("lbx-other", "Some Game");

            // With only the C++ entry present, the body must show its display name and the .NET
            // label but not the C++ label, and attention is raised; the unrelated display name is
            // ignored.
            var partial = await AppServices.SystemTools.ScanRuntimesAsync();
            Assert.Contains(vc, partial.Body);
            Assert.DoesNotContain("Some Game", partial.Body);
            Assert.Contains(Strings.Health_DotNet, partial.Body);
            Assert.DoesNotContain(Strings.Health_VcRedist, partial.Body);
            Assert.True(partial.HasAttention);

            // Adding the desktop runtime entry leaves no missing marker and no attention.
            SetDisplayName("lbx-desktop", desktop);
            var complete = await AppServices.SystemTools.ScanRuntimesAsync();
            Assert.Contains(desktop, complete.Body);
            Assert.DoesNotContain(Strings.Health_Missing, complete.Body);
            Assert.False(complete.HasAttention);
        }
        finally
        {
            foreach (string name in new[] { "lbx-vc", "lbx-other", "lbx-desktop" })
            {
                // Only the three subkeys written here are deleted, not the whole Uninstall key.
                AppServices.Registry.DeleteSubKeyTree(RegistryHive.LocalMachine, UninstallKey + name);
            }
        }
    }

    [Fact]
    public async Task BootInfoNeedsAttentionOnlyWhileFileRenamesArePending()
    {
        try
        {
            // With no PendingFileRenameOperations value, the body reports no pending rename and
            // raises no attention.
            var clean = await AppServices.SystemTools.ReadBootInfoAsync();
            Assert.Contains(Strings.Tools_NoPendingRename, clean.Body);
            // Formatting the last-boot template with an empty argument keeps only its fixed text,
            // which must appear whatever the boot time is.
            Assert.Contains(string.Format(Strings.Tools_LastBoot, ""), clean.Body);
            Assert.False(clean.HasAttention);

            // Windows stores a list of paths; only the value's presence counts.
            AppServices.Registry.WriteString(RegistryHive.LocalMachine, SessionManagerKey, "PendingFileRenameOperations", @"\??\C:\old.dll");

            // A single path string is enough to raise attention.
            var pending = await AppServices.SystemTools.ReadBootInfoAsync();
            Assert.Contains(Strings.Tools_PendingRename, pending.Body);
            Assert.True(pending.HasAttention);
        }
        finally
        {
            // Removes the whole key, value included, so later boot reads see no pending renames.
            AppServices.Registry.DeleteSubKeyTree(RegistryHive.LocalMachine, SessionManagerKey);
        }
    }

    private static void SetDisplayName(string subKey, string displayName) =>
        AppServices.Registry.WriteString(RegistryHive.LocalMachine, UninstallKey + subKey, "DisplayName", displayName);

    /// <summary>
    /// Runs chattr and returns its exit code; 0 means the flag change succeeded.
    /// </summary>
    private static int Chattr(string flag, string path)
    {
        using var process = Process.Start("chattr", [flag, path]);
        process.WaitForExit();
        return process.ExitCode;
    }

    /// <summary>Keeps the stages in the order reported; Progress&lt;T&gt; would post them later.</summary>
    private sealed class StageLog : IProgress<string>
    {
        public List<string> Lines { get; } = [];

        public void Report(string value) => Lines.Add(value);
    }
}
