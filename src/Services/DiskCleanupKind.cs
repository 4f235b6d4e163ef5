namespace LandeBex.Services;

/// <summary>
/// Tipos de limpieza de espacio: temporales, prefetch, caché, etc.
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
