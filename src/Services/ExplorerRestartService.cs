using System.Diagnostics;

namespace LandeBex.Services;

/// <summary>
/// Reloads Explorer so shell settings written to the registry take effect.
/// </summary>
public sealed class ExplorerRestartService
{
    /// <summary>
    /// Ends every running explorer.exe and starts it again. Returns false instead of throwing, so a
    /// tweak that was already written is not reported as failed because Explorer could not be
    /// restarted.
    /// </summary>
    public bool RestartExplorer()
    {
        try
        {
            foreach (var process in Process.GetProcessesByName("explorer"))
            {
                using (process)
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
            }

            // Windows may bring the shell back by itself (AutoRestartShell); starting a second one
            // would only open a folder window, so it is started only when none came back.
            Thread.Sleep(1500);
            var restarted = Process.GetProcessesByName("explorer");
            foreach (var process in restarted)
            {
                process.Dispose();
            }

            if (restarted.Length > 0)
            {
                return true;
            }

            using var started = Process.Start(new ProcessStartInfo
            {
                FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe"),
                UseShellExecute = false
            });
            return started is not null;
        }
        catch
        {
            return false;
        }
    }
}
