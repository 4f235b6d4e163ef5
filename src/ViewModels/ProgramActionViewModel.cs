/*
 * Holds the UI state of one program row and runs its launch, install and uninstall through an
 * IProgramAction. RefreshState derives the installed and ready flags and the idle labels. The
 * install and uninstall methods set a busy state, send progress reports through ApplyProgress, and
 * on each finishing path clear IsBusy before calling RefreshState so the idle labels are rebuilt.
 * Each method returns null on success or on an ignored call, otherwise a message to show.
 * Listeners learn of changes only through StateChanged.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.ViewModels;

/// <summary>Tek program için yükleme satırı durumu (tek tıklama kurulum/açma).</summary>
public sealed class ProgramActionViewModel
{
    /// <summary>
    /// Carries no property name, so listeners must re-read every property they display.
    /// </summary>
    public event Action? StateChanged;

    private readonly IProgramAction _action;
    /// <summary>
    /// Non-null only while ExecuteAsync or UninstallAsync runs; InstallOnlyAsync uses its caller's
    /// token instead.
    /// </summary>
    private CancellationTokenSource? _cts;

    public ProgramActionViewModel(IProgramAction action)
    {
        _action = action;
        // Runs before anyone can subscribe, so this first StateChanged reaches no listener; it
        // only replaces the field defaults.
        RefreshState();
    }

    public string Id => _action.Id;
    public string Title => _action.Title;
    public string Description => _action.Description;
    public string IconGlyph => _action.IconGlyph;

    public bool IsInstalled { get; private set; }
    public bool IsBusy { get; private set; }
    public bool IsInstallReady { get; private set; } = true;
    public bool CanInstall { get; private set; } = true;
    public bool ShowUninstall { get; private set; }
    public bool ActionEnabled { get; private set; } = true;
    public double ProgressPercent { get; private set; }
    public bool ShowProgress { get; private set; }
    public bool ProgressIsDeterminate { get; private set; }
    public string ProgressPercentLabel { get; private set; } = string.Empty;
    public string StatusLabel { get; private set; } = "Kurulu değil";
    public string ButtonLabel { get; private set; } = "Kur";
    public string UninstallButtonLabel { get; private set; } = "Kaldır / Geri al";

    /// <summary>
    /// Rows with these ids never show the uninstall button, even when installed.
    /// </summary>
    private static bool IsUninstallExcluded(string id) =>
        id == "program-nvidia-driver" || id == "program-microsoft-edge";

    public void RefreshState()
    {
        // A failing IsInstalled() counts as not installed, and a failing IsInstallReady counts as
        // ready, so the row still offers "Kur".
        try
        {
            IsInstalled = _action.IsInstalled();
        }
        catch
        {
            IsInstalled = false;
        }

        try
        {
            IsInstallReady = _action.IsInstallReady;
        }
        catch
        {
            IsInstallReady = true;
        }

        // Example: not installed and kit missing gives CanInstall false and a disabled button;
        // installed with the kit missing stays enabled because the button then launches.
        CanInstall = IsInstalled || IsInstallReady;
        ActionEnabled = !IsBusy && (IsInstalled || IsInstallReady);

        // While busy only the flags are recomputed; labels and progress written by ApplyProgress
        // stay in place.
        if (!IsBusy)
        {
            if (IsInstalled)
            {
                StatusLabel = "Kurulu";
                ButtonLabel = "Zaten kurulu · Aç";
            }
            else if (!IsInstallReady)
            {
                // A null or whitespace UnavailableStatus falls back to "Kit yok".
                StatusLabel = string.IsNullOrWhiteSpace(_action.UnavailableStatus)
                    ? "Kit yok"
                    : _action.UnavailableStatus!;
                ButtonLabel = "Kur";
            }
            else
            {
                StatusLabel = "Kurulu değil";
                ButtonLabel = "Kur";
            }

            ShowUninstall = IsInstalled && !IsUninstallExcluded(Id);
            UninstallButtonLabel = "Kaldır / Geri al";
            ShowProgress = false;
            ProgressPercent = 0;
            ProgressIsDeterminate = false;
            ProgressPercentLabel = string.Empty;
        }

        StateChanged?.Invoke();
    }

    public async Task<string?> ExecuteAsync()
    {
        // Repeated clicks while an operation runs return null, so the caller shows no error.
        if (IsBusy)
        {
            return null;
        }

        if (IsInstalled)
        {
            // The same button launches an installed program; launch errors are returned as the
            // message instead of propagating.
            try
            {
                ProgramInstallService.TryLaunch(_action.GetLaunchPath());
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        if (!_action.IsInstallReady)
        {
            // Only a null status falls back here; an empty one is returned as is.
            return _action.UnavailableStatus ?? "Kit yok";
        }

        if (_action.RequiresAdministrator && !ElevationService.IsRunningAsAdministrator())
        {
            return "Kurulum için yönetici yetkisi gerekir. Uygulamayı yönetici olarak çalıştırın.";
        }

        // The busy state is published before the first await so the UI shows it at once.
        _cts = new CancellationTokenSource();
        IsBusy = true;
        ShowProgress = true;
        ProgressPercent = 0;
        ProgressIsDeterminate = false;
        ProgressPercentLabel = string.Empty;
        ButtonLabel = "Çalışıyor…";
        StatusLabel = "Hazırlanıyor…";
        StateChanged?.Invoke();

        // Progress<T> posts each report to the SynchronizationContext current when it is
        // constructed, so ApplyProgress runs on the thread that started this method.
        var progress = new Progress<ProgramInstallProgress>(ApplyProgress);

        try
        {
            // Resumes on the captured context so the property updates below happen on that same
            // thread.
            await _action.InstallAsync(progress, _cts.Token).ConfigureAwait(true);
            // IsBusy has to be false first, otherwise RefreshState would skip rebuilding the
            // labels.
            IsBusy = false;
            RefreshState();
            AppServices.History.Record(Id, "install", true, null, Title);
            return null;
        }
        catch (OperationCanceledException)
        {
            // Cancellation is shown as a generic failure, but history stores the reason
            // "cancelled".
            IsBusy = false;
            RefreshState();
            AppServices.History.Record(Id, "install", false, "cancelled", Title);
            return "Kurulum başarısız oldu.";
        }
        catch (HttpRequestException)
        {
            IsBusy = false;
            RefreshState();
            AppServices.History.Record(Id, "install", false, "download", Title);
            return "İndirme başarısız oldu. İnternet bağlantınızı kontrol edin.";
        }
        catch (Exception ex)
        {
            IsBusy = false;
            RefreshState();
            AppServices.History.Record(Id, "install", false, ex.Message, Title);
            return string.IsNullOrWhiteSpace(ex.Message) ? "Kurulum başarısız oldu." : ex.Message;
        }
        finally
        {
            _cts.Dispose();
            _cts = null;
        }
    }

    public async Task<string?> UninstallAsync()
    {
        // ShowUninstall is false unless the program is installed and not excluded, so this also
        // blocks those rows.
        if (IsBusy || !ShowUninstall)
        {
            return null;
        }

        // These three ids skip the administrator check and uninstall without elevation.
        if (_action.RequiresAdministrator && !ElevationService.IsRunningAsAdministrator()
            && Id != "program-anydesk"
            && Id != "program-discord"
            && Id != "program-spotify")
        {
            return "Kurulum için yönetici yetkisi gerekir. Uygulamayı yönetici olarak çalıştırın.";
        }

        _cts = new CancellationTokenSource();
        IsBusy = true;
        ShowProgress = true;
        ProgressPercent = 0;
        ProgressIsDeterminate = false;
        ProgressPercentLabel = string.Empty;
        ButtonLabel = "Kaldırılıyor…";
        UninstallButtonLabel = "Kaldırılıyor…";
        StatusLabel = "Kaldırılıyor…";
        StateChanged?.Invoke();

        IProgress<ProgramInstallProgress> progress = new Progress<ProgramInstallProgress>(ApplyProgress);

        try
        {
            // Uses the action's own uninstall when it has one; otherwise the silent uninstall by
            // title is tried instead.
            if (_action.CanUninstall)
            {
                await _action.UninstallAsync(progress, _cts.Token).ConfigureAwait(true);
            }
            else
            {
                // Applied directly: a report from the UI thread would be queued and shown after
                // RefreshState below.
                ApplyProgress(new ProgramInstallProgress("Kaldırılıyor…", 30));
                bool silentOk = await AppServices.ProgramInstaller
                    .TrySilentUninstallAsync(_cts.Token, Title).ConfigureAwait(true);
                string launchPath = _action.GetLaunchPath();
                string toolsDir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "LandeBex", "Tools");
                // Only launch paths inside LocalAppData\LandeBex\Tools are deleted here; deleting
                // the file there counts as success even if the silent uninstall failed.
                if (launchPath is not null && launchPath.StartsWith(toolsDir, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        if (File.Exists(launchPath))
                        {
                            File.Delete(launchPath);
                        }

                        silentOk = true;
                    }
                    catch
                    {
                        /* kit dosyası silinemedi */
                    }
                }

                // Thrown so the shared catch below records the failure in history and returns the
                // message.
                if (!silentOk)
                {
                    throw new InvalidOperationException(
                        "Kaldırma başarısız veya desteklenmiyor.");
                }

                ApplyProgress(new ProgramInstallProgress("Kaldırıldı", 100));
            }

            IsBusy = false;
            RefreshState();
            AppServices.History.Record(Id, "uninstall", true, null, Title);
            return null;
        }
        catch (OperationCanceledException)
        {
            IsBusy = false;
            RefreshState();
            AppServices.History.Record(Id, "uninstall", false, "cancelled", Title);
            return "Kaldırma başarısız veya desteklenmiyor.";
        }
        catch (Exception ex)
        {
            IsBusy = false;
            RefreshState();
            AppServices.History.Record(Id, "uninstall", false, ex.Message, Title);
            return string.IsNullOrWhiteSpace(ex.Message)
                ? "Kaldırma başarısız veya desteklenmiyor."
                : ex.Message;
        }
        finally
        {
            _cts.Dispose();
            _cts = null;
        }
    }

    /// <summary>İki aşamalı kurulum tek hat üzerinde — paket çubuğu ayrı dolmasın.</summary>
    public async Task<string?> InstallOnlyAsync(
        IProgress<ProgramInstallProgress>? outerProgress,
        CancellationToken cancellationToken)
    {
        // Reuses the row's busy state so a pack install and a click on this row cannot overlap.
        if (IsBusy)
        {
            return null;
        }

        if (IsInstalled)
        {
            // Only the row is set to 100 percent; outerProgress receives no report for an already
            // installed program.
            ApplyProgress(new ProgramInstallProgress("Zaten kurulu", 100));
            return null;
        }

        if (!_action.IsInstallReady)
        {
            return _action.UnavailableStatus ?? "Kit yok";
        }

        if (_action.RequiresAdministrator && !ElevationService.IsRunningAsAdministrator())
        {
            return "Kurulum için yönetici yetkisi gerekir. Uygulamayı yönetici olarak çalıştırın.";
        }

        // Unlike ExecuteAsync, nothing is recorded in history and no token source is created;
        // cancellation comes only from the caller.
        IsBusy = true;
        ShowProgress = true;
        ProgressPercent = 0;
        ProgressIsDeterminate = false;
        ProgressPercentLabel = string.Empty;
        ButtonLabel = "Çalışıyor…";
        StatusLabel = "Hazırlanıyor…";
        StateChanged?.Invoke();

        // Each report updates this row and is then forwarded unchanged to the caller, so both bars
        // show one stream.
        var innerProgress = new Progress<ProgramInstallProgress>(p =>
        {
            ApplyProgress(p);
            outerProgress?.Report(p);
        });

        try
        {
            await _action.InstallAsync(innerProgress, cancellationToken).ConfigureAwait(true);
            IsBusy = false;
            RefreshState();
            return null;
        }
        catch (OperationCanceledException)
        {
            IsBusy = false;
            RefreshState();
            return "Kurulum başarısız oldu.";
        }
        catch (HttpRequestException)
        {
            IsBusy = false;
            RefreshState();
            return "İndirme başarısız oldu. İnternet bağlantınızı kontrol edin.";
        }
        catch (Exception ex)
        {
            IsBusy = false;
            RefreshState();
            return string.IsNullOrWhiteSpace(ex.Message) ? "Kurulum başarısız oldu." : ex.Message;
        }
    }

    private void ApplyProgress(ProgramInstallProgress p)
    {
        if (p.Percent is { } pct)
        {
            // Clamped and formatted with no decimals: 120 becomes 100 with "%100", 42.6 gives the
            // label "%43".
            ProgressPercent = Math.Clamp(pct, 0, 100);
            ProgressIsDeterminate = true;
            ProgressPercentLabel = $"%{ProgressPercent:0}";
            StatusLabel = EnrichStatusWithPercent(p.StatusText, ProgressPercent);
        }
        else
        {
            // A report without a percent switches the bar to indeterminate and shows its text
            // unchanged.
            ProgressIsDeterminate = false;
            ProgressPercentLabel = string.Empty;
            StatusLabel = p.StatusText;
        }

        ShowProgress = true;
        StateChanged?.Invoke();
    }

    /// <summary>
    /// Only these two exact texts get the percent appended; any other status is shown as reported.
    /// </summary>
    private static string EnrichStatusWithPercent(string statusText, double percent) =>
        statusText switch
        {
            "İndiriliyor…" => $"İndiriliyor… %{percent:0}",
            "Kuruluyor…" => $"Kuruluyor… %{percent:0}",
            _ => statusText
        };
}
