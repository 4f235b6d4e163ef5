/*
 * Drives a post-format setup run from a fixed checklist: desktop and performance tweaks, optional
 * startup cleanup, wallpaper, driver and program installs, then records the run and offers a
 * partial undo. RunAsync walks the visible, checked items in list order and sends each to
 * RunStepAsync, which dispatches by item Id. Tweak groups go through ApplyTweaksOn, startup items
 * through DisableRecommendedStartup, and installers through RunProgramActionAsync. Each step's
 * progress is folded into one overall percentage by ReportOverall, and StateChanged tells the view
 * to re-read the public properties. UndoAsync reverses only the steps recorded as succeeded in the
 * latest run.
 */
using LandeBex.Core;
using LandeBex.Modules.DesktopAppearance;
using LandeBex.Modules.Overview;
using LandeBex.Modules.Programs;
using LandeBex.Modules.Startup;
using LandeBex.Services;
using LandeBex.Modules.WindowsPerformance;

namespace LandeBex.ViewModels;

public sealed class OverviewPrepPackViewModel
{
    /// <summary>
    /// Source of the registry, explorer and installer services that every tweak and install action
    /// built here is given.
    /// </summary>
    private readonly OverviewModule _module;
    /// <summary>
    /// Ids of startup entries this view model itself switched off during the current run. UndoAsync
    /// re-enables exactly these and nothing else.
    /// </summary>
    private readonly List<string> _startupDisabledIds = [];
    /// <summary>
    /// Ids of checklist items whose last run ended Succeeded, compared ordinally. Skipped or failed
    /// items never enter it, so undo leaves them alone.
    /// </summary>
    private readonly HashSet<string> _lastSucceededSteps = new(StringComparer.Ordinal);
    /// <summary>
    /// Exists only while RunAsync is executing; it is created at the start of a run and disposed
    /// and nulled in its finally block.
    /// </summary>
    private CancellationTokenSource? _cts;

    public OverviewPrepPackViewModel(OverviewModule module)
    {
        _module = module;
        // Must be set before BuildChecklist runs, because the Office item's description and
        // visibility are read from it. The kit is resolved once, so the checklist does not react
        // if the kit appears later.
        OfficeKitPresent = OfficeInstallAction.ResolveKitRoot() is not null;
        Checklist = BuildChecklist();
    }

    /// <summary>
    /// Raised after each batch of property or item changes so the view can refresh; no arguments
    /// are passed, so listeners re-read whatever they show.
    /// </summary>
    public event Action? StateChanged;

    public IReadOnlyList<PrepChecklistItem> Checklist { get; }
    public bool OfficeKitPresent { get; }
    public bool IsBusy { get; private set; }
    public bool CanUndo { get; private set; }
    public string ProgressPercentLabel { get; private set; } = string.Empty;
    public double ProgressPercent { get; private set; }
    public bool ProgressIsDeterminate { get; private set; }
    public string StatusLabel { get; private set; } = "Hazır";
    public string SummaryText { get; private set; } = string.Empty;
    public string ButtonLabel { get; private set; } = "Format sonrası hazırla";
    public string UndoButtonLabel { get; private set; } = "Hazırlığı geri al";

    /// <summary>
    /// Returns null when the run finished or there was nothing to do (already busy, nothing
    /// selected), and returns a message for the caller to show when admin rights are missing or the
    /// run was cancelled.
    /// </summary>
    public async Task<string?> RunAsync()
    {
        if (IsBusy)
        {
            return null;
        }

        if (!ElevationService.IsRunningAsAdministrator())
        {
            return "Bu paket için yönetici yetkisi gerekir. Uygulamayı yönetici olarak çalıştırın.";
        }

        // Hidden items are excluded even if checked, so the Office item never runs when its kit
        // was absent at construction.
        var selected = Checklist.Where(c => c.IsVisible && c.IsChecked).ToList();
        if (selected.Count == 0)
        {
            return null;
        }

        _cts = new CancellationTokenSource();
        IsBusy = true;
        CanUndo = false;
        ButtonLabel = "Hazırlanıyor…";
        SummaryText = string.Empty;
        StatusLabel = "Çalışıyor…";
        ProgressPercent = 0;
        ProgressIsDeterminate = true;
        ProgressPercentLabel = "%0";
        // Both collections are cleared up front, so undo only ever refers to the most recent run,
        // not an earlier one.
        _lastSucceededSteps.Clear();
        _startupDisabledIds.Clear();

        // Every item is reset and disabled, not just the selected ones, so the user cannot toggle
        // choices mid-run; the finally block re-enables them all.
        foreach (var item in Checklist)
        {
            item.State = PrepStepState.Idle;
            item.ResultLabel = string.Empty;
            item.IsEnabled = false;
        }

        RaiseState();

        var ok = 0;
        var failed = 0;
        var skipped = 0;
        var stepIndex = 0;

        try
        {
            foreach (var item in selected)
            {
                var index = ++stepIndex;
                item.State = PrepStepState.Running;
                item.ResultLabel = "Çalışıyor…";
                // Reports the start of this step, for example the second of four at 0% gives an
                // overall value of 25.
                ReportOverall(index - 1, selected.Count, 0, $"{item.Title} — Çalışıyor…");
                RaiseState();

                try
                {
                    // ConfigureAwait(true) keeps the continuation on the caller's context, which
                    // the item and property updates below rely on.
                    var result = await RunStepAsync(item, index, selected.Count, _cts.Token).ConfigureAwait(true);
                    switch (result)
                    {
                        case PrepStepState.Succeeded:
                            ok++;
                            item.State = PrepStepState.Succeeded;
                            item.ResultLabel = "Tamam";
                            _lastSucceededSteps.Add(item.Id);
                            break;
                        case PrepStepState.Skipped:
                            skipped++;
                            item.State = PrepStepState.Skipped;
                            // Keeps any reason RunStepAsync wrote, such as an already-installed or
                            // missing-kit note, and falls back to a generic label only when it is
                            // empty.
                            item.ResultLabel = item.ResultLabel is { Length: > 0 } ? item.ResultLabel : "Atlandı";
                            break;
                        default:
                            failed++;
                            item.State = PrepStepState.Failed;
                            if (string.IsNullOrWhiteSpace(item.ResultLabel))
                            {
                                item.ResultLabel = "Başarısız";
                            }
                            break;
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation must not be counted as an ordinary step failure; it is rethrown
                    // so the outer handler ends the whole run.
                    throw;
                }
                catch (Exception ex)
                {
                    failed++;
                    item.State = PrepStepState.Failed;
                    // Any other exception fails only this step and the loop continues with the
                    // next one. The message is cut to 120 characters for display.
                    item.ResultLabel = string.IsNullOrWhiteSpace(ex.Message) ? "Başarısız" : Truncate(ex.Message, 120);
                }

                // Marks the step as fully done, so after step 2 of 4 the bar shows 50 regardless
                // of how the step ended.
                ReportOverall(index, selected.Count, 100, item.ResultLabel);
                RaiseState();
            }

            StatusLabel = failed > 0
                ? "Tamamlandı (bazı adımlar başarısız)"
                : "Tamamlandı";
            ProgressPercent = 100;
            ProgressIsDeterminate = true;
            ProgressPercentLabel = "%100";
            SummaryText = $"Özet: {ok} Tamam, {failed} Başarısız, {skipped} Atlandı";
            // Undo becomes available only if at least one step actually succeeded in this run.
            CanUndo = _lastSucceededSteps.Count > 0;
            AppServices.History.Record("overview.prep-pack", "run", failed == 0, SummaryText, "Format sonrası hazırla");
            return null;
        }
        catch (OperationCanceledException)
        {
            // On cancellation the counters, summary and history entry are not updated, and CanUndo
            // stays false from the start of the run.
            StatusLabel = "Başarısız";
            return "Kurulum başarısız oldu.";
        }
        finally
        {
            // Runs on every exit path, so the button label and item enablement are restored even
            // after cancellation or an unexpected exception.
            IsBusy = false;
            ButtonLabel = "Format sonrası hazırla";
            foreach (var item in Checklist)
            {
                item.IsEnabled = true;
            }

            RaiseState();
            // Disposed only after the final state notification.
            _cts.Dispose();
            _cts = null;
        }
    }

    /// <summary>
    /// Returns null on success or when there is nothing to undo, and returns the exception message
    /// when undo itself throws; per-item failures inside the loops are swallowed and do not reach
    /// this.
    /// </summary>
    public async Task<string?> UndoAsync()
    {
        if (IsBusy)
        {
            return null;
        }

        if (!ElevationService.IsRunningAsAdministrator())
        {
            return "Bu paket için yönetici yetkisi gerekir. Uygulamayı yönetici olarak çalıştırın.";
        }

        // With no recorded successes, for example after a cancelled run or right after a previous
        // undo, there is nothing to reverse.
        if (_lastSucceededSteps.Count == 0)
        {
            return null;
        }

        IsBusy = true;
        ButtonLabel = "Hazırlanıyor…";
        UndoButtonLabel = "Hazırlanıyor…";
        StatusLabel = "Hazırlığı geri al";
        RaiseState();

        try
        {
            // Tweaks are put back to their defaults via RestoreDefault rather than to whatever the
            // values were before the run.
            if (_lastSucceededSteps.Contains("desktop"))
            {
                RestoreTweaks(new ITweak[]
                {
                    new HideShortcutArrowsTweak(_module.Registry, _module.Explorer),
                    new ClassicContextMenuTweak(_module.Registry, _module.Explorer),
                    new ShowFileExtensionsTweak(_module.Registry, _module.Explorer),
                    new TaskbarAlignLeftTweak(_module.Registry, _module.Explorer),
                });
            }

            if (_lastSucceededSteps.Contains("perf"))
            {
                RestoreTweaks(new ITweak[]
                {
                    new VisualEffectsBestPerformanceTweak(_module.Registry, _module.Explorer),
                    new GameModeTweak(_module.Registry, _module.Explorer),
                    new HighPerformancePowerPlanTweak(_module.Registry, _module.Explorer),
                });
            }

            // Re-enables only entries whose ids were recorded during the run, found by
            // rediscovering the catalog. An entry that no longer exists is simply not matched.
            if (_lastSucceededSteps.Contains("startup") && _startupDisabledIds.Count > 0)
            {
                var discovered = StartupCatalog.Discover(_module.Registry, _module.Explorer);
                foreach (var tweak in discovered)
                {
                    if (tweak is StartupEntryTweak st && _startupDisabledIds.Contains(st.Id))
                    {
                        try
                        {
                            st.Apply(enabled: true);
                        }
                        catch
                        {
                            // Continue restoring other entries.
                        }
                    }
                }
            }

            // The driver step is not in this list, so undo never removes anything the nvidia step
            // installed. Only programs this run actually installed are in the success set, because
            // already-installed ones were marked Skipped.
            foreach (var programStep in new[] { "program-chrome", "program-winrar", "program-discord", "program-office" })
            {
                if (!_lastSucceededSteps.Contains(programStep))
                {
                    continue;
                }

                IProgramAction? action = programStep switch
                {
                    "program-chrome" => new ChromeInstallAction(_module.Installer),
                    "program-winrar" => new WinRarInstallAction(_module.Installer),
                    "program-discord" => new DiscordInstallAction(_module.Installer),
                    "program-office" => new OfficeInstallAction(_module.Installer),
                    _ => null,
                };
                if (action is null)
                {
                    continue;
                }

                try
                {
                    // Prefers the action's own uninstall; otherwise falls back to the shared
                    // installer's silent uninstall, matched by the action's title.
                    if (action.CanUninstall && action.IsInstalled())
                    {
                        await action.UninstallAsync(new Progress<ProgramInstallProgress>(_ => { }), CancellationToken.None).ConfigureAwait(true);
                    }
                    else if (action.IsInstalled())
                    {
                        await AppServices.ProgramInstaller
                            .TrySilentUninstallAsync(CancellationToken.None, [action.Title])
                            .ConfigureAwait(true);
                    }
                }
                catch
                {
                    // Best-effort silent removal.
                }
            }

            // Clearing here makes a second undo a no-op until another run succeeds.
            _lastSucceededSteps.Clear();
            _startupDisabledIds.Clear();
            CanUndo = false;
            StatusLabel = "Hazırlık geri alındı (masaüstü / performans / başlangıç).";
            SummaryText = "Hazırlık geri alındı (masaüstü / performans / başlangıç).";
            AppServices.History.Record("overview.prep-pack", "undo", true, null, "Hazırlığı geri al");
            return null;
        }
        catch (Exception ex)
        {
            // Reached when something outside the per-item try blocks throws, such as startup
            // discovery.
            AppServices.History.Record("overview.prep-pack", "undo", false, ex.Message, "Hazırlığı geri al");
            return ex.Message;
        }
        finally
        {
            IsBusy = false;
            ButtonLabel = "Format sonrası hazırla";
            UndoButtonLabel = "Hazırlığı geri al";
            RaiseState();
        }
    }

    /// <summary>
    /// Maps an item Id to its work and returns the final state. Unknown ids are skipped, not
    /// failed. Exceptions from tweaks and installers propagate to RunAsync, which turns them into a
    /// Failed result with the message as the label.
    /// </summary>
    private async Task<PrepStepState> RunStepAsync(
        PrepChecklistItem item,
        int stepIndex,
        int stepCount,
        CancellationToken cancellationToken)
    {
        switch (item.Id)
        {
            case "desktop":
                ApplyTweaksOn(new ITweak[]
                {
                    new HideShortcutArrowsTweak(_module.Registry, _module.Explorer),
                    new ClassicContextMenuTweak(_module.Registry, _module.Explorer),
                    new ShowFileExtensionsTweak(_module.Registry, _module.Explorer),
                    new TaskbarAlignLeftTweak(_module.Registry, _module.Explorer),
                });
                return PrepStepState.Succeeded;

            case "perf":
                ApplyTweaksOn(new ITweak[]
                {
                    new VisualEffectsBestPerformanceTweak(_module.Registry, _module.Explorer),
                    new GameModeTweak(_module.Registry, _module.Explorer),
                    new HighPerformancePowerPlanTweak(_module.Registry, _module.Explorer),
                });
                return PrepStepState.Succeeded;

            case "startup":
                return DisableRecommendedStartup();

            case "wallpaper":
            {
                // The service's message is shown whether or not it succeeded, replacing the
                // running label.
                var ok = WallpaperService.ApplyPrimary(out var wallpaperMessage);
                item.ResultLabel = wallpaperMessage;
                return ok ? PrepStepState.Succeeded : PrepStepState.Failed;
            }

            case "nvidia":
                return await RunProgramActionAsync(new NvidiaDriverInstallAction(_module.Installer), item, stepIndex, stepCount, cancellationToken).ConfigureAwait(true);

            case "program-chrome":
                return await RunProgramActionAsync(new ChromeInstallAction(_module.Installer), item, stepIndex, stepCount, cancellationToken).ConfigureAwait(true);

            case "program-winrar":
                return await RunProgramActionAsync(new WinRarInstallAction(_module.Installer), item, stepIndex, stepCount, cancellationToken).ConfigureAwait(true);

            case "program-discord":
                return await RunProgramActionAsync(new DiscordInstallAction(_module.Installer), item, stepIndex, stepCount, cancellationToken).ConfigureAwait(true);

            case "program-office":
                // Guards against the Office step being reached without the kit, even though
                // RunAsync normally filters the hidden item out.
                if (!OfficeKitPresent)
                {
                    item.ResultLabel = "Office kiti yok — atlandı";
                    return PrepStepState.Skipped;
                }

                return await RunProgramActionAsync(new OfficeInstallAction(_module.Installer), item, stepIndex, stepCount, cancellationToken).ConfigureAwait(true);

            default:
                item.ResultLabel = "Atlandı";
                return PrepStepState.Skipped;
        }
    }

    /// <summary>
    /// Disables enabled, recommended startup entries and records each one for undo. The step fails
    /// only when at least one entry failed and none was disabled; with no candidates at all it
    /// still reports Succeeded.
    /// </summary>
    private PrepStepState DisableRecommendedStartup()
    {
        var all = StartupCatalog.Discover(_module.Registry, _module.Explorer);
        var disabled = 0;
        var failed = 0;

        foreach (var tweak in all)
        {
            // Entries that are not StartupEntryTweak instances or are not flagged as recommended
            // candidates are never touched.
            if (tweak is not StartupEntryTweak st || !st.IsRecommendedDisableCandidate)
            {
                continue;
            }

            try
            {
                // Entries that are already off are not recorded, so undo will not turn on
                // something the user had disabled.
                if (!st.ReadIsEnabled())
                {
                    continue;
                }

                st.Apply(enabled: false);
                _startupDisabledIds.Add(st.Id);
                disabled++;
            }
            catch
            {
                failed++;
            }
        }

        if (failed > 0 && disabled == 0)
        {
            return PrepStepState.Failed;
        }

        return PrepStepState.Succeeded;
    }

    private async Task<PrepStepState> RunProgramActionAsync(
        IProgramAction action,
        PrepChecklistItem item,
        int stepIndex,
        int stepCount,
        CancellationToken cancellationToken)
    {
        // The driver action is always run, even when something is already installed. Any other
        // program that is already present counts as Skipped, so undo never removes software the
        // user had before.
        if (action.IsInstalled() && action.Id != "program-nvidia-driver")
        {
            item.ResultLabel = "Zaten kurulu";
            ReportOverall(stepIndex - 1, stepCount, 100, "Zaten kurulu");
            return PrepStepState.Skipped;
        }

        // Progress<T> posts callbacks to the context captured here, so property updates happen on
        // the caller's context. A missing percent is shown as 50, for example step 1 of 2 sits at
        // 25 overall.
        var progress = new Progress<ProgramInstallProgress>(p =>
        {
            var pct = p.Percent ?? 50;
            ReportOverall(stepIndex - 1, stepCount, pct, $"{item.Title}: {Enrich(p)}");
            RaiseState();
        });

        // Any exception or cancellation from the installer propagates unchanged to RunAsync.
        await action.InstallAsync(progress, cancellationToken).ConfigureAwait(true);
        return PrepStepState.Succeeded;
    }

    /// <summary>
    /// Turns on each tweak that reads as off; tweaks that are already on count as done. The group
    /// fails only when every tweak threw, and then only the first exception is rethrown, so partial
    /// success still reports Succeeded.
    /// </summary>
    private static void ApplyTweaksOn(IEnumerable<ITweak> tweaks)
    {
        Exception? firstError = null;
        var appliedAny = false;

        foreach (var tweak in tweaks)
        {
            try
            {
                if (!tweak.ReadIsEnabled())
                {
                    tweak.Apply(enabled: true);
                }

                appliedAny = true;
            }
            catch (Exception ex)
            {
                firstError ??= ex;
            }
        }

        if (!appliedAny && firstError is not null)
        {
            throw firstError;
        }
    }

    /// <summary>
    /// Every tweak is attempted and errors are ignored, so one failing restore does not stop the
    /// rest.
    /// </summary>
    private static void RestoreTweaks(IEnumerable<ITweak> tweaks)
    {
        foreach (var tweak in tweaks)
        {
            try
            {
                tweak.RestoreDefault();
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Maps one step's progress onto its equal share of the whole bar. For completedSteps 1,
    /// totalSteps 4 and stepPercent 50, the base is 25, the slice is 25, and the result is 25 +
    /// 12.5 = 37.5, shown as "%38".
    /// </summary>
    private void ReportOverall(int completedSteps, int totalSteps, double stepPercent, string status)
    {
        if (totalSteps <= 0)
        {
            ProgressPercent = 0;
        }
        else
        {
            // Both the step percent and the total are clamped to 0–100, so out-of-range installer
            // values cannot push the bar past either end.
            var baseOverall = 100.0 * completedSteps / totalSteps;
            var slice = 100.0 / totalSteps;
            ProgressPercent = Math.Clamp(baseOverall + slice * Math.Clamp(stepPercent, 0, 100) / 100.0, 0, 100);
        }

        ProgressIsDeterminate = true;
        ProgressPercentLabel = $"%{ProgressPercent:0}";
        StatusLabel = status;
    }

    /// <summary>
    /// Appends a rounded percentage only for two exact status texts, compared ordinally, when a
    /// percent is present; any other status is passed through unchanged.
    /// </summary>
    private static string Enrich(ProgramInstallProgress p)
    {
        if (p.Percent is double pct)
        {
            if (string.Equals(p.StatusText, "İndiriliyor…", StringComparison.Ordinal))
            {
                return string.Format("İndiriliyor… %{0:0}", pct);
            }

            if (string.Equals(p.StatusText, "Kuruluyor…", StringComparison.Ordinal))
            {
                return string.Format("Kuruluyor… %{0:0}", pct);
            }
        }

        return p.StatusText;
    }

    /// <summary>
    /// Item order here is the execution order in RunAsync and the restore order of program steps in
    /// UndoAsync is fixed separately. Ids are the keys RunStepAsync and UndoAsync switch on, so
    /// renaming one here breaks both.
    /// </summary>
    private List<PrepChecklistItem> BuildChecklist() =>
    [
        new PrepChecklistItem
        {
            Id = "desktop",
            Title = "Masaüstü varsayılanları",
            Description = "Kısayol oklarını gizle, klasik sağ tık, uzantıları göster, görev çubuğu sola.",
            IsChecked = true,
        },
        new PrepChecklistItem
        {
            Id = "perf",
            Title = "Windows Performans",
            Description = "En iyi görsel performans, Oyun Modu ve Yüksek performans güç planı.",
            IsChecked = true,
        },
        new PrepChecklistItem
        {
            Id = "startup",
            Title = "Önerilen başlangıç öğelerini kapat",
            Description = "Yalnızca kritik olmayan kullanıcı Run öğeleri. Edge / Steam / Discord korunur. Varsayılan: kapalı.",
            IsChecked = false,
        },
        new PrepChecklistItem
        {
            Id = "wallpaper",
            Title = "Wallpaper değiştir",
            Description = "Gömülü 5 wallpaper’dan birincisini (01-primary) masaüstüne uygular.",
            IsChecked = true,
        },
        new PrepChecklistItem
        {
            Id = "nvidia",
            Title = "NVIDIA Sürücü",
            Description = "GPU tespiti → indirme → sessiz kurulum (uzun sürebilir).",
            IsChecked = true,
        },
        new PrepChecklistItem
        {
            Id = "program-chrome",
            Title = "Google Chrome",
            Description = "Seçilen programları indirip sessiz kurar.",
            IsChecked = true,
            IsProgramPick = true,
        },
        new PrepChecklistItem
        {
            Id = "program-winrar",
            Title = "WinRAR",
            IsChecked = true,
            IsProgramPick = true,
        },
        new PrepChecklistItem
        {
            Id = "program-discord",
            Title = "Discord",
            IsChecked = true,
            IsProgramPick = true,
        },
        new PrepChecklistItem
        {
            Id = "program-office",
            Title = "Microsoft Office",
            Description = OfficeKitPresent
                ? "Opsiyonel yan paket: yerel packages\\Office-Volume veya uzaktan office.zip indirip kurar. Kuruluysa Word açar."
                : "Office kiti yok — atlandı",
            IsChecked = false,
            IsVisible = OfficeKitPresent,
            IsProgramPick = true,
        },
    ];

    /// <summary>
    /// Invokes listeners synchronously on the current thread.
    /// </summary>
    private void RaiseState() => StateChanged?.Invoke();

    /// <summary>
    /// Keeps max − 1 characters and appends an ellipsis, so a 200-character message becomes 119
    /// characters plus "…", exactly 120 long.
    /// </summary>
    private static string Truncate(string text, int max) =>
        text.Length <= max ? text : text[..(max - 1)] + "…";
}
