namespace LandeBex.Services;

// SKELETON (issue 3): replaced by the real service.
public static class WallpaperService
{
    public static bool ApplyPrimary(out string message) => throw new NotImplementedException();
}
