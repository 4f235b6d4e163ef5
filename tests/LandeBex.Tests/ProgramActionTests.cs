/*
 * Runs program install and uninstall actions against a local HTTP listener and a per-test home, so
 * downloads, extraction and uninstall commands are checked without leaving the machine. xUnit
 * creates a new instance for each test, so every test gets its own listener and home. The
 * constructor picks a free port, starts the listener and starts ServeAsync, which answers requests
 * until Dispose closes the listener. Recorder collects progress texts under a lock because pack
 * items may report from other threads.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using LandeBex.Core;
using LandeBex.Modules.Programs;
using LandeBex.Resources;
using LandeBex.Services;
using LandeBex.ViewModels;
using Xunit;

namespace LandeBex.Tests;

/// <summary>
/// Program actions as the UI drives them. Each test gets its own HOME (so the tools folder and
/// Downloads land in a temp folder) and a listener on 127.0.0.1 that serves /furmark.zip (a zip
/// holding FurMark_GUI.exe), /setup.exe (an unsigned stand-in) and 404 for anything else.
/// </summary>
public sealed class ProgramActionTests : IDisposable
{
    private readonly TestHome _testHome = new();
    private readonly HttpListener _listener = new();
    private readonly string _baseUrl;

    public ProgramActionTests()
    {
        // Binding to port 0 lets the OS pick a free port; the probe is stopped at once so the
        // HttpListener can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        _baseUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        _listener.Prefixes.Add(_baseUrl);
        _listener.Start();
        // The discarded task keeps serving in the background until the listener closes.
        _ = ServeAsync();
    }

    public void Dispose()
    {
        // Closing the listener makes GetContextAsync throw, which ends ServeAsync.
        _listener.Close();
        _testHome.Dispose();
    }

    [Fact]
    public async Task PortableZipInstallsFromServedZipThenUninstalls()
    {
        var vm = new ProgramActionViewModel(new FurMarkInstallAction(AppServices.ProgramInstaller, _baseUrl + "furmark.zip"));

        Assert.Null(await vm.ExecuteAsync());
        Assert.True(vm.IsInstalled);
        Assert.True(vm.ShowUninstall);
        // The executable from the served zip must land in the tools folder under the test home.
        Assert.True(File.Exists(Path.Combine(_testHome.Path, ".local", "share", "LandeBex", "Tools", "FurMark", "FurMark_GUI.exe")));

        Assert.Null(await vm.UninstallAsync());
        Assert.False(vm.IsInstalled);
    }

    [Fact]
    public async Task SilentUninstallRunsAnUnquotedPathWithSpacesAndRemovesAnMsiProduct()
    {
        // An unquoted path under a folder with spaces, and the /I switch that MSI entries often give.
        string log = Path.Combine(_testHome.Path, "args.txt");
        // A script named like the installer tool writes its arguments to log, so the test can read
        // the rewritten command line.
        string exe = TestHome.Script(Path.Combine(_testHome.Path, "Program Files", "Windows Installer", "msiexec.exe"), $"echo \"$@\" > '{log}'");
        const string entry = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\TestApp";
        AppServices.Registry.WriteString(Microsoft.Win32.RegistryHive.LocalMachine, entry, "DisplayName", "Test App");
        AppServices.Registry.WriteString(Microsoft.Win32.RegistryHive.LocalMachine, entry, "UninstallString", exe + " /I{1234}");
        try
        {
            Assert.True(await AppServices.ProgramInstaller.TrySilentUninstallAsync(CancellationToken.None, "Test App"));
            // The install switch is turned into a quiet removal: /I{1234} becomes /X{1234} /qn
            // /norestart.
            Assert.Equal("/X{1234} /qn /norestart", File.ReadAllText(log).Trim());
        }
        finally
        {
            AppServices.Registry.DeleteSubKeyTree(Microsoft.Win32.RegistryHive.LocalMachine, entry);
        }
    }

    [Fact]
    public async Task MissingLocalKitsAreReportedAndNothingIsInstalled()
    {
        var modules = AppServices.Categories.GetAll();
        // Single also checks that this id appears exactly once across all modules.
        var anyDesk = modules.SelectMany(m => m.ProgramActions).Single(a => a.Id == "program-anydesk");
        var anyDeskRow = new ProgramActionViewModel(anyDesk);
        Assert.Equal(Strings.Program_Status_KitMissing, anyDeskRow.StatusLabel);
        // Executing without the local kit returns the kit-missing status as its error.
        Assert.Equal(Strings.Program_Status_KitMissing, await anyDeskRow.ExecuteAsync());
        Assert.False(anyDesk.IsInstalled());
        // Called directly instead of through the view model, the action throws
        // FileNotFoundException with its own message.
        var error = await Assert.ThrowsAsync<FileNotFoundException>(
            () => anyDesk.InstallAsync(new Recorder(), CancellationToken.None));
        Assert.Equal(Strings.Program_Error_AnyDeskMissing, error.Message);

        // The backup module must have exactly one program action.
        var aomeiRow = new ProgramActionViewModel(modules.Single(m => m.Id == "backup").ProgramActions.Single());
        Assert.Equal(Strings.Program_Status_KitMissing, aomeiRow.StatusLabel);

        // The Hard Disk Sentinel package is looked up in the (empty) Downloads folder.
        var hdsRow = new ProgramActionViewModel(new HardDiskSentinelInstallAction(AppServices.ProgramInstaller));
        Assert.Equal(Strings.Program_Error_HdSentinelPackageMissing, await hdsRow.ExecuteAsync());
    }

    [Fact]
    public async Task PackCountsItsFailedItems()
    {
        // The first item asks for a path the listener answers with 404, so it fails; the second
        // installs.
        var pack = new ProgramPack("pack-test", "Test", "", "",
        [
            SignedSetup(_baseUrl + "missing.exe"),
            new FurMarkInstallAction(AppServices.ProgramInstaller, _baseUrl + "furmark.zip")
        ]);
        var recorder = new Recorder();

        await pack.InstallPackAsync(recorder, CancellationToken.None);

        // Item reports may reach the recorder after the pack's own final one, so check receipt, not order.
        Assert.Contains("Paket bitti — 1 öğe başarısız", recorder.Received());
        // Only the zip item counts as installed.
        Assert.Equal(1, pack.CountInstalled());
    }

    [Fact]
    public void CatalogActionsHaveUniqueIdsIncludingThoseCallersUse()
    {
        var ids = AppServices.Categories.GetAll().SelectMany(m => m.ProgramActions).Select(a => a.Id).ToList();

        // A duplicate id would make Distinct shrink the count.
        Assert.Equal(ids.Count, ids.Distinct().Count());
        // The four ids that callers look up by id must all exist in the catalog.
        Assert.Subset(ids.ToHashSet(),
            new HashSet<string> { "program-anydesk", "program-chrome", "program-discord", "program-microsoft-edge" });
    }

    [Fact]
    public async Task SignatureCheckRefusesAnInstallerThatCannotBeVerified()
    {
        // wintrust.dll is absent here, so verification cannot run and must count as a failure;
        // without the check the stand-in would be started and fail with another message.
        var vm = new ProgramActionViewModel(SignedSetup(_baseUrl + "setup.exe"));

        // The error must mention the signature, and no installer file may be left in the download
        // directory.
        Assert.Contains("imza", await vm.ExecuteAsync());
        Assert.False(File.Exists(Path.Combine(AppServices.ProgramInstaller.GetDownloadDirectory(), "test-setup.exe")));
    }

    /// <summary>
    /// With verifyAuthenticode set to true, the setup.exe test expects a signature failure.
    /// </summary>
    private static SimpleSilentInstallAction SignedSetup(string url) =>
        new(AppServices.ProgramInstaller, "test-setup", "Test Setup", "", "", url, "test-setup.exe", "/S",
            () => false, () => null, verifyAuthenticode: true);

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch
            {
                // Reached once Close makes GetContextAsync throw; returning ends the loop.
                return;
            }

            byte[]? body = context.Request.Url!.AbsolutePath switch
            {
                "/furmark.zip" => FurMarkZip(),
                "/setup.exe" => "MZ"u8.ToArray(),
                _ => null
            };
            // Any path not listed above gets 404, which is how missing.exe fails in the pack test.
            context.Response.StatusCode = body is null ? 404 : 200;
            if (body is not null)
                await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
        }
    }

    private static byte[] FurMarkZip()
    {
        using var stream = new MemoryStream();
        // The inner usings close the entry and the archive before ToArray, so the stream holds a
        // complete zip.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
        using (var entry = zip.CreateEntry("FurMark_GUI.exe").Open())
            entry.Write("MZ"u8);
        return stream.ToArray();
    }

    /// <summary>Records reports as they are made, with no posting to another thread.</summary>
    private sealed class Recorder : IProgress<ProgramInstallProgress>
    {
        private readonly List<string> _texts = [];

        public void Report(ProgramInstallProgress value)
        {
            lock (_texts) _texts.Add(value.StatusText);
        }

        public List<string> Received()
        {
            // Copied under the lock, so the caller gets a snapshot that later reports cannot
            // change.
            lock (_texts) return [.. _texts];
        }
    }
}
