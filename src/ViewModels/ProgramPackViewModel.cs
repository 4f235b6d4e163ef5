/*
 * Holds the UI state of one bundle row and runs the whole bundle install or uninstall through an
 * IProgramPack. Both operations require administrator rights, run without cancellation, record
 * success or failure in the shared history and return null or the exception message. RefreshState
 * rebuilds the installed-count status only while idle, so progress text written by ApplyProgress
 * stays until IsBusy is cleared.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.ViewModels;

/// <summary>Tema / Gaming toplu kurulum satırı.</summary>
public sealed class ProgramPackViewModel
{
    public event Action? StateChanged;

    private readonly IProgramPack _pack;

    public ProgramPackViewModel(IProgramPack pack)
    {
        _pack = pack;
        RefreshState();
    }

    public string Id => _pack.Id;
    public string Title => _pack.Title;
    public string Description => _pack.Description;
    public string IconGlyph => _pack.IconGlyph;
    public string ItemsLabel => string.Join(", ", _pack.ItemTitles);

    public bool IsBusy { get; private set; }
    public bool ShowProgress { get; private set; }
    public bool ProgressIsDeterminate { get; private set; }
    public double ProgressPercent { get; private set; }
    public bool ShowUndo { get; private set; }
    public string ProgressPercentLabel { get; private set; } = "";
    public string StatusLabel { get; private set; } = "";
    public string ButtonLabel { get; private set; } = "Paketi kur";
    public string UndoButtonLabel { get; private set; } = "Paketi geri al";

    public void RefreshState()
    {
        // Returns without raising StateChanged, so the progress state set by ApplyProgress is kept
        // while busy.
        if (IsBusy)
        {
            return;
        }

        // Example: 2 of 5 items installed gives "2/5 kurulu" and shows the undo button; 0
        // installed hides it.
        int installed = _pack.CountInstalled();
        StatusLabel = $"{installed}/{_pack.ItemCount} kurulu";
        ButtonLabel = "Paketi kur";
        UndoButtonLabel = "Paketi geri al";
        ShowUndo = installed > 0;
        ShowProgress = false;
        ProgressPercent = 0;
        ProgressIsDeterminate = false;
        ProgressPercentLabel = "";
        StateChanged?.Invoke();
    }

    public async Task<string?> InstallAsync()
    {
        if (IsBusy)
        {
            return null;
        }

        // The pack always needs elevation, unlike the single-program row, which checks its
        // action's RequiresAdministrator.
        if (!ElevationService.IsRunningAsAdministrator())
        {
            return "Kurulum için yönetici yetkisi gerekir. Uygulamayı yönetici olarak çalıştırın.";
        }

        IsBusy = true;
        ShowProgress = true;
        ProgressIsDeterminate = true;
        ButtonLabel = "Kuruluyor…";
        StateChanged?.Invoke();

        try
        {
            var progress = new Progress<ProgramInstallProgress>(ApplyProgress);
            // CancellationToken.None: once started, the pack install cannot be cancelled from this
            // row.
            await _pack.InstallPackAsync(progress, CancellationToken.None).ConfigureAwait(true);
            AppServices.History.Record(Id, "pack-install", true, null, Title);
            // Cleared only after recording, and before RefreshState, which returns early while
            // busy.
            IsBusy = false;
            RefreshState();
            return null;
        }
        catch (Exception ex)
        {
            AppServices.History.Record(Id, "pack-install", false, ex.Message, Title);
            IsBusy = false;
            RefreshState();
            // Returned as is; there is no fallback text for an empty message here.
            return ex.Message;
        }
    }

    public async Task<string?> UninstallAsync()
    {
        if (IsBusy)
        {
            return null;
        }

        if (!ElevationService.IsRunningAsAdministrator())
        {
            return "Kurulum için yönetici yetkisi gerekir. Uygulamayı yönetici olarak çalıştırın.";
        }

        IsBusy = true;
        ShowProgress = true;
        ProgressIsDeterminate = true;
        ButtonLabel = "Kaldırılıyor…";
        UndoButtonLabel = "Kaldırılıyor…";
        StateChanged?.Invoke();

        try
        {
            var progress = new Progress<ProgramInstallProgress>(ApplyProgress);
            // Per-item progress arrives through the same ApplyProgress as the install path.
            await _pack.UninstallPackAsync(progress, CancellationToken.None).ConfigureAwait(true);
            AppServices.History.Record(Id, "pack-uninstall", true, null, Title);
            IsBusy = false;
            RefreshState();
            return null;
        }
        catch (Exception ex)
        {
            AppServices.History.Record(Id, "pack-uninstall", false, ex.Message, Title);
            IsBusy = false;
            RefreshState();
            return ex.Message;
        }
    }

    /// <summary>
    /// Status text is shown as reported, without the percent added to it as the single-program row
    /// does.
    /// </summary>
    private void ApplyProgress(ProgramInstallProgress p)
    {
        StatusLabel = p.StatusText;
        if (p.Percent is { } pct)
        {
            ProgressPercent = Math.Clamp(pct, 0, 100);
            ProgressIsDeterminate = true;
            ProgressPercentLabel = $"%{ProgressPercent:0}";
        }
        else
        {
            ProgressIsDeterminate = false;
            ProgressPercentLabel = "";
        }

        StateChanged?.Invoke();
    }
}
