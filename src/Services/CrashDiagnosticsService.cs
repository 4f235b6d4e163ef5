using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Management;
using System.Runtime.CompilerServices;
using LandeBex.Resources;

namespace LandeBex.Services;

/// <summary>
/// Crash and freeze diagnostics: reads the recent critical and error events and display driver
/// resets of the System log and the minidumps to name a likely cause, and runs a short CPU / RAM
/// stress with a look at the graphics adapter. Windows parts that cannot be read are said in the
/// report, never thrown.
/// </summary>
public sealed class CrashDiagnosticsService
{
    /// <summary>
    /// Critical (1) and error (2) events of the last 14 days (1,209,600,000 ms), plus warning (3)
    /// events with id 4101, as which Windows logs a display driver reset. The text is fixed;
    /// nothing is spliced into it.
    /// </summary>
    private const string RecentErrorsQuery =
        "*[System[(Level=1 or Level=2 or (Level=3 and EventID=4101)) and TimeCreated[timediff(@SystemTime) <= 1209600000]]]";

    private const int DetailLines = 10;
    private const int MemoryMegabytes = 256;
    private const int MemoryChunks = 16;
    private const int ChunkLongs = MemoryMegabytes / MemoryChunks * 1024 * 1024 / sizeof(long);
    private static readonly TimeSpan BaselineTime = TimeSpan.FromMilliseconds(500);
    private static readonly TimeSpan LoadTime = TimeSpan.FromSeconds(3);

    /// <summary>The work is this many times slower with every core busy: treated as a marked slowdown.</summary>
    private const double SlowdownLimit = 3.0;

    /// <summary>
    /// What a finding points to, in rising order of how much it says: the highest one found names
    /// the likely cause.
    /// </summary>
    private enum Cause
    {
        None,
        General,
        Power,
        Graphics,
        DriverCrash,
        Hardware
    }

    private readonly record struct Finding(DateTime Time, string Provider, int Id, Cause Cause);

    public Task<DiagnosticsReport> ScanEventsAndDumpsAsync(CancellationToken cancellationToken) =>
        Task.Run(() => ScanEventsAndDumps(cancellationToken), cancellationToken);

    public Task<DiagnosticsReport> RunQuickStressAsync(IProgress<string> progress, CancellationToken cancellationToken) =>
        Task.Run(() => RunQuickStress(progress, cancellationToken), cancellationToken);

    private static DiagnosticsReport ScanEventsAndDumps(CancellationToken cancellationToken)
    {
        var events = new List<Finding>();
        var details = new List<string>();
        bool logRead = true;
        try
        {
            var query = new EventLogQuery("System", PathType.LogName, RecentErrorsQuery) { ReverseDirection = true };
            using var reader = new EventLogReader(query);
            for (var record = reader.ReadEvent(); record is not null; record = reader.ReadEvent())
            {
                using (record)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    string provider = record.ProviderName ?? "";
                    events.Add(new Finding(record.TimeCreated ?? DateTime.MinValue, provider, record.Id, Classify(provider, record.Id)));
                }
            }
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            logRead = false;
            details.Add("Sistem günlüğü okunamadı: " + ex.Message);
        }

        var dumps = new List<FileInfo>();
        string windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
        if (windows.Length > 0)
        {
            try
            {
                var folder = new DirectoryInfo(Path.Combine(windows, "Minidump"));
                if (folder.Exists)
                {
                    dumps.AddRange(folder.GetFiles("*.dmp").OrderByDescending(f => f.LastWriteTime));
                }
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                details.Add("Minidump klasörü okunamadı: " + ex.Message);
            }
        }

        // A minidump is written by a blue screen, so it counts as a driver crash even when the log
        // could not be read.
        var cause = events.Select(e => e.Cause).Append(dumps.Count > 0 ? Cause.DriverCrash : Cause.None).Max();

        // The recognised findings come first; the sort is stable, so each group stays newest first.
        details.AddRange(events.OrderBy(e => e.Cause == Cause.General).Take(DetailLines)
            .Select(e => $"{e.Time:dd.MM.yyyy HH:mm} · {e.Provider} ({e.Id})"));
        details.AddRange(dumps.Take(DetailLines).Select(f => $"{f.LastWriteTime:dd.MM.yyyy HH:mm} · Minidump {f.Name}"));

        string summary = string.Format(Strings.Diag_EventCount, events.Count) + " · " + string.Format(Strings.Diag_MinidumpCount, dumps.Count);
        return new DiagnosticsReport
        {
            CriticalEventCount = events.Count,
            MinidumpCount = dumps.Count,
            LikelyCause = !logRead && cause == Cause.None ? "Sistem günlüğü okunamadı; olası neden belirlenemedi." : Describe(cause),
            Summary = logRead ? summary : summary + " · sistem günlüğü okunamadı",
            Details = string.Join(Environment.NewLine, details)
        };
    }

    /// <summary>
    /// Sorts an event by its source and id: WHEA hardware errors, blue screens (BugCheck 1001),
    /// display driver resets (Display 4101 and the GPU drivers' own errors), unexpected shutdowns
    /// (Kernel-Power 41); any other critical or error event is general.
    /// </summary>
    private static Cause Classify(string provider, int id)
    {
        bool Is(string name) => provider.Contains(name, StringComparison.OrdinalIgnoreCase);

        if (Is("WHEA-Logger"))
        {
            return Cause.Hardware;
        }

        if (id == 1001 && (Is("BugCheck") || Is("WER-SystemErrorReporting")))
        {
            return Cause.DriverCrash;
        }

        if ((id == 4101 && Is("Display")) || Is("nvlddmkm") || Is("amdkmdag"))
        {
            return Cause.Graphics;
        }

        return id == 41 && Is("Kernel-Power") ? Cause.Power : Cause.General;
    }

    private static string Describe(Cause cause) => cause switch
    {
        Cause.Hardware => "Donanım / hız aşırtma: WHEA donanım hatası kaydı var (CPU/RAM hız aşırtması, XMP, sıcaklık).",
        Cause.DriverCrash => "Sürücü çökmesi: mavi ekran (BugCheck) kaydı veya minidump var.",
        Cause.Graphics => "Ekran kartı sürücüsü: sürücü yanıt vermeyi bırakıp sıfırlandı (TDR).",
        Cause.Power => "Güç: beklenmeyen kapanma (Kernel-Power 41) — PSU, elektrik kesintisi veya donup zorla kapatma.",
        Cause.General => "Belirgin bir çökme kaynağı yok; ayrıntılardaki hata kayıtlarına bakın.",
        _ => Strings.Diag_NoCrashes
    };

    /// <summary>
    /// Times a fixed piece of work alone, then again while every core runs the same work; writes
    /// 256 MB of RAM with a pattern and reads it back; reads the graphics adapters' state, and an
    /// adapter that reports a fault makes the run unhealthy. The run takes about five seconds.
    /// </summary>
    private static DiagnosticsReport RunQuickStress(IProgress<string> progress, CancellationToken cancellationToken)
    {
        progress.Report("CPU: tek çekirdek ölçülüyor…");
        double alone = MedianWorkMilliseconds(BaselineTime, cancellationToken);

        int cores = Environment.ProcessorCount;
        progress.Report($"CPU: {cores} çekirdek yükleniyor…");
        double loaded;
        using (var stop = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
        {
            // One thread per core besides the measuring one, so every core is busy without the
            // measurement waiting for a turn. Dedicated threads, so the load does not wait for the
            // thread pool to grow.
            var load = Enumerable.Range(0, cores - 1)
                .Select(_ => Task.Factory.StartNew(() =>
                {
                    while (!stop.IsCancellationRequested)
                    {
                        Work();
                    }
                }, TaskCreationOptions.LongRunning))
                .ToArray();
            try
            {
                loaded = MedianWorkMilliseconds(LoadTime, cancellationToken);
            }
            finally
            {
                stop.Cancel();
                Task.WaitAll(load);
            }
        }

        double slowdown = loaded / alone;

        progress.Report($"RAM: {MemoryMegabytes} MB yazılıyor ve doğrulanıyor…");
        long memoryErrors = MemoryErrors(cancellationToken);

        progress.Report("GPU: bağdaştırıcı durumu okunuyor…");
        string gpu = GpuState(out bool gpuOk);

        bool memoryOk = memoryErrors == 0;
        bool healthy = memoryOk && gpuOk && slowdown <= SlowdownLimit;
        return new DiagnosticsReport
        {
            StressHealthy = healthy,
            Summary = healthy ? Strings.Diag_StressOk : Strings.Diag_StressWarn,
            LikelyCause = !memoryOk ? "Bellek (RAM): yazılan desen geri okunamadı — RAM / XMP ayarlarını kontrol edin."
                : !gpuOk ? "Ekran kartı: bağdaştırıcı durumu sorun bildiriyor — ekran kartı sürücüsünü güncelleyin / yeniden kurun."
                : !healthy ? "Yük altında belirgin yavaşlama: ısınma veya güç sınırı (soğutma, güç planı)."
                : "Belirgin sorun yok.",
            Details = string.Join(Environment.NewLine,
                $"CPU: {cores} çekirdek · tek başına {alone:0.0} ms, yük altında {loaded:0.0} ms ({slowdown:0.0}x)",
                $"RAM: {MemoryMegabytes} MB · " + (memoryOk ? "doğrulandı" : $"{memoryErrors} hatalı değer"),
                gpu)
        };
    }

    /// <summary>
    /// Runs the work again and again for the given time (at least once) and returns the median
    /// run time, which one long pause of the thread does not move.
    /// </summary>
    private static double MedianWorkMilliseconds(TimeSpan duration, CancellationToken cancellationToken)
    {
        var times = new List<double>();
        var total = Stopwatch.StartNew();
        do
        {
            cancellationToken.ThrowIfCancellationRequested();
            var run = Stopwatch.StartNew();
            Work();
            times.Add(run.Elapsed.TotalMilliseconds);
        }
        while (total.Elapsed < duration);

        times.Sort();
        return times[times.Count / 2];
    }

    /// <summary>
    /// A fixed amount of integer work (about 10 ms). Not inlined, so the compiler cannot
    /// drop the loop whose result nobody reads.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static ulong Work()
    {
        ulong x = 0x9E3779B97F4A7C15;
        for (int i = 0; i < 8_000_000; i++)
        {
            x ^= x << 13;
            x ^= x >> 7;
            x ^= x << 17;
        }

        return x;
    }

    /// <summary>
    /// Fills every chunk before reading any back, so the data has left the CPU caches; returns how
    /// many values came back different.
    /// </summary>
    private static long MemoryErrors(CancellationToken cancellationToken)
    {
        var chunks = new long[MemoryChunks][];
        for (int c = 0; c < chunks.Length; c++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var chunk = chunks[c] = GC.AllocateUninitializedArray<long>(ChunkLongs);
            for (int i = 0; i < chunk.Length; i++)
            {
                chunk[i] = Pattern(c, i);
            }
        }

        long errors = 0;
        for (int c = 0; c < chunks.Length; c++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            for (int i = 0; i < chunks[c].Length; i++)
            {
                if (chunks[c][i] != Pattern(c, i))
                {
                    errors++;
                }
            }
        }

        return errors;
    }

    /// <summary>A different value at every position, so a stuck bit or a swapped address shows.</summary>
    private static long Pattern(int chunk, int index) =>
        (long)(((ulong)chunk * ChunkLongs + (ulong)index) * 0x9E3779B97F4A7C15);

    /// <summary>
    /// Each adapter's name and WMI status; <paramref name="ok"/> is false when a status was read
    /// and is not "OK". A status that cannot be read leaves it true.
    /// </summary>
    private static string GpuState(out bool ok)
    {
        ok = true;
        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT Name, Status FROM Win32_VideoController");
            var adapters = searcher.Get().Cast<ManagementObject>()
                .Select(mo => (Name: mo["Name"], Status: mo["Status"] as string))
                .ToList();
            ok = adapters.All(a => string.IsNullOrEmpty(a.Status) || a.Status.Equals("OK", StringComparison.OrdinalIgnoreCase));
            return "GPU: " + (adapters.Count > 0 ? string.Join("; ", adapters.Select(a => $"{a.Name} — {a.Status}")) : Strings.Tools_None);
        }
        catch (Exception)
        {
            return "GPU: durum okunamadı.";
        }
    }
}
