namespace LandeBex.Services;

/// <summary>
/// Kinds of disk space cleanup: temporary files, Prefetch, caches and so on.
/// </summary>
public enum DiskCleanupKind
{
    /// <summary>
    /// Temp is the zero value, so an unset or default DiskCleanupKind means Temp.
    /// </summary>
    Temp,
    Prefetch,
    BrowserCache,
    WindowsUpdate,
    RecycleBin,
    ThumbnailCache
}
