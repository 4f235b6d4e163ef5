namespace LandeBex.Services;

/// <summary>
/// Tells whether the process runs elevated; every toggle, install, DNS change and prep run asks it
/// first.
/// </summary>
public static class ElevationService
{
    /// <summary>
    /// On Windows this is an elevated administrator token; elsewhere it means root.
    /// </summary>
    public static bool IsRunningAsAdministrator() => Environment.IsPrivilegedProcess;
}
