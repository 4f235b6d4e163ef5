using System.Runtime.InteropServices;

namespace LandeBex.Services;

/// <summary>
/// Sets the wallpaper shipped with the program, for the prep pack's "wallpaper" step.
/// </summary>
public static class WallpaperService
{
    private const uint SpiSetDeskWallpaper = 0x0014;
    private const uint SpifUpdateIniFile = 0x01;
    private const uint SpifSendChange = 0x02;

    /// <summary>
    /// Makes the first bundled wallpaper (Assets\Wallpapers\01-primary.*, whatever its extension)
    /// the desktop wallpaper, saved to the user profile and announced to running programs.
    /// Returns false when the file is missing or Windows refuses; message says what happened
    /// either way, since the prep list shows it as the step's result.
    /// </summary>
    public static bool ApplyPrimary(out string message)
    {
        string folder = Path.Combine(AppContext.BaseDirectory, "Assets", "Wallpapers");
        string? path = Directory.Exists(folder) ? Directory.EnumerateFiles(folder, "01-primary.*").FirstOrDefault() : null;
        if (path is null)
        {
            message = "Wallpaper dosyası bulunamadı (Assets\\Wallpapers\\01-primary).";
            return false;
        }

        try
        {
            if (!SystemParametersInfo(SpiSetDeskWallpaper, 0, path, SpifUpdateIniFile | SpifSendChange))
            {
                message = $"Wallpaper uygulanamadı (kod {Marshal.GetLastWin32Error()}).";
                return false;
            }
        }
        catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException)
        {
            message = "Wallpaper uygulanamadı: " + ex.Message;
            return false;
        }

        message = $"Wallpaper uygulandı: {Path.GetFileName(path)}";
        return true;
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, string pvParam, uint fWinIni);
}
