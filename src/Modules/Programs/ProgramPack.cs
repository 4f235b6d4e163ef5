/*
 * Groups program actions into one pack that installs or uninstalls them in sequence, mapping each
 * item's progress into its own equal slice of a single 0–100 bar. When one item fails, the failure
 * is counted and reported and the next item runs; only cancellation stops the loop and propagates.
 * Exceptions thrown while checking install state count as not installed, both when counting and
 * when choosing uninstall targets.
 */
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.Programs;

public sealed class ProgramPack : IProgramPack
{
    private readonly IReadOnlyList<IProgramAction> _actions;

    public ProgramPack(
        string id,
        string title,
        string description,
        string iconGlyph,
        IReadOnlyList<IProgramAction> actions)
    {
        Id = id;
        Title = title;
        Description = description;
        IconGlyph = iconGlyph;
        _actions = actions;
    }

    public string Id { get; }
    public string Title { get; }
    public string Description { get; }
    public string IconGlyph { get; }
    public int ItemCount => _actions.Count;
    /// <summary>
    /// A new list is built on every read.
    /// </summary>
    public IReadOnlyList<string> ItemTitles => _actions.Select(a => a.Title).ToList();

    public int CountInstalled() =>
        _actions.Count(a =>
        {
            try { return a.IsInstalled(); }
            catch { return false; }
        });

    public async Task InstallPackAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        int total = _actions.Count;
        // An empty pack reports completion at once and never touches an action.
        if (total == 0)
        {
            progress.Report(new ProgramInstallProgress("Kurulum tamamlandı", 100));
            return;
        }

        int failed = 0;
        for (int i = 0; i < total; i++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var action = _actions[i];
            // Each item owns an equal share: with 4 actions, item i = 2 starts at 50 and ends at
            // 75.
            double basePct = 100.0 * i / total;
            double slice = 100.0 / total;

            progress.Report(new ProgramInstallProgress(
                $"{action.Title}: Hazırlanıyor…",
                percent: basePct));

            try
            {
                if (action.IsInstalled())
                {
                    progress.Report(new ProgramInstallProgress(
                        $"{action.Title}: Zaten kurulu",
                        percent: basePct + slice));
                    continue;
                }

                // Actions that are not ready are skipped without counting as failures. They show
                // their own unavailable status, or "Kit yok" when that status is null.
                if (!action.IsInstallReady)
                {
                    progress.Report(new ProgramInstallProgress(
                        $"{action.Title}: {action.UnavailableStatus ?? "Kit yok"}",
                        percent: basePct + slice));
                    continue;
                }

                var itemProgress = new Progress<ProgramInstallProgress>(p =>
                {
                    // An item's percent is clamped to 0–100 and placed inside its slice, with 50
                    // used when it reports none; e.g. with 4 actions, i = 1 and inner 40 give 25 +
                    // 25 × 0.4 = 35.
                    double inner = p.Percent ?? 50;
                    double pct = basePct + (slice * Math.Clamp(inner, 0, 100) / 100.0);
                    string status = p.StatusText;
                    // Only the two bare status texts get their percent appended when one is
                    // reported, so "Kuruluyor…" at 90 shows as "Kuruluyor… %90"; other texts pass
                    // through unchanged.
                    if (p.Percent is { } percent)
                    {
                        if (p.StatusText == "İndiriliyor…")
                            status = $"İndiriliyor… %{percent:0}";
                        else if (p.StatusText == "Kuruluyor…")
                            status = $"Kuruluyor… %{percent:0}";
                    }

                    progress.Report(new ProgramInstallProgress(
                        $"{action.Title}: {status}",
                        pct));
                });

                await action.InstallAsync(itemProgress, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Cancellation aborts the whole pack instead of being counted as one failed item.
                throw;
            }
            catch
            {
                failed++;
                progress.Report(new ProgramInstallProgress(
                    $"{action.Title}: Başarısız",
                    percent: basePct + slice));
            }
        }

        string done = failed == 0
            ? "Kurulum tamamlandı"
            : $"Paket bitti — {failed} öğe başarısız";
        progress.Report(new ProgramInstallProgress(done, 100));
    }

    public async Task UninstallPackAsync(IProgress<ProgramInstallProgress> progress, CancellationToken cancellationToken)
    {
        var targets = _actions
            .Where(a =>
            {
                try
                {
                    // Installed actions with these two ids are never uninstalled as part of a
                    // pack.
                    return a.IsInstalled() && a.Id is not "program-nvidia-driver" and not "program-microsoft-edge";
                }
                catch
                {
                    return false;
                }
            })
            .ToList();

        // total is at least 1; with no targets the loop does not run and "Kaldırıldı" is reported.
        int total = Math.Max(targets.Count, 1);
        int failed = 0;
        for (int i = 0; i < targets.Count; i++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var action = targets[i];
            // Each item's start is reported at its end position scaled by 0.85, e.g. with 2
            // targets the first reports 42.5 and the second 85.
            double pct = 100.0 * (i + 1) / total;
            progress.Report(new ProgramInstallProgress(
                $"{action.Title}: Kaldırılıyor…",
                pct * 0.85));
            try
            {
                // The action's own progress goes to the pack's reporter unscaled. Actions that
                // cannot uninstall themselves fall back to the installer service's silent
                // uninstall by title, and a false result counts as a failure.
                if (action.CanUninstall)
                    await action.UninstallAsync(progress, cancellationToken).ConfigureAwait(false);
                else if (!await AppServices.ProgramInstaller.TrySilentUninstallAsync(
                             cancellationToken, action.Title).ConfigureAwait(false))
                    failed++;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch
            {
                failed++;
            }
        }

        string done = failed == 0 ? "Kaldırıldı" : $"Paket bitti — {failed} öğe başarısız";
        progress.Report(new ProgramInstallProgress(done, 100));
    }
}
