/*
 * Creates one shared instance of each service for the whole process and builds the category
 * modules from them. Static initializers run in declaration order, so every service property is
 * already set when Categories is created. The modules get these same instances, and the view
 * models record into the same History object through AppServices.History, so their entries and the
 * modules' share one store.
 */
using LandeBex.Core;
using LandeBex.Modules.AppPermissions;
using LandeBex.Modules.DesktopAppearance;
using LandeBex.Modules.Diagnostics;
using LandeBex.Modules.DiskCleanup;
using LandeBex.Modules.GamingPlatforms;
using LandeBex.Modules.Health;
using LandeBex.Modules.History;
using LandeBex.Modules.Network;
using LandeBex.Modules.Backup;
using LandeBex.Modules.Overview;
using LandeBex.Modules.Programs;
using LandeBex.Modules.Startup;
using LandeBex.Modules.SystemTools;
using LandeBex.Modules.WindowsPerformance;

namespace LandeBex.Services;

public static class AppServices
{
    public static RegistryPolicyService Registry { get; } = new();
    public static ExplorerRestartService Explorer { get; } = new();
    public static OperationHistoryService History { get; } = new();
    public static ProgramInstallService ProgramInstaller { get; } = new();
    public static DnsPresetService Dns { get; } = new();
    public static CrashDiagnosticsService Diagnostics { get; } = new();
    public static SystemInfoService SystemInfo { get; } = new();
    public static HealthCheckService Health { get; } = new();
    public static DisplayRefreshService DisplayRefresh { get; } = new();
    public static SystemToolsService SystemTools { get; } = new();
    public static DiskCleanupService DiskCleanup { get; } = new();

    /// <summary>
    /// Must stay below the service properties: moved above them, BuildModules would read properties
    /// that are still null.
    /// </summary>
    public static CategoryRegistry Categories { get; } = new(BuildModules());

    /// <summary>
    /// Iterator method, so each module is constructed only when the returned sequence is
    /// enumerated, in the yield order below.
    /// </summary>
    private static IEnumerable<ICategoryModule> BuildModules()
    {
        yield return new OverviewModule(Registry, Explorer, ProgramInstaller);
        yield return new DesktopAppearanceModule(Registry, Explorer, History);
        yield return new ProgramsModule(ProgramInstaller);
        yield return new GamingPlatformsModule(ProgramInstaller);
        yield return new WindowsPerformanceModule(Registry, Explorer, History);
        yield return new StartupModule(Registry, Explorer, History);
        yield return new NetworkModule(Dns, History, Registry, Explorer);
        yield return new AppPermissionsModule(Registry, Explorer, History);
        yield return new HealthModule(Health, History);
        yield return new SystemToolsModule(SystemTools, History);
        yield return new DiagnosticsModule(Diagnostics, History);
        yield return new HistoryModule(History);
        yield return new BackupModule(ProgramInstaller);
        yield return new DiskCleanupModule(DiskCleanup, History);
    }
}
