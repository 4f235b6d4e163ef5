/*
 * Reads numbered subkeys of one registry device class key to find NVIDIA display entries, then
 * resolves a driver download for a chosen GPU through two NVIDIA web services. Resolution runs in
 * a fixed order: pick a product type from the XML lookup service, fetch that type's series, fetch
 * and score every series' products against the GPU name, then query the JSON driver service with
 * the winning series, product and an OS id. Registry and catalog names are compared only after
 * Normalize and Tokenize bring them to one lowercase, hyphen-free form. One shared HttpClient
 * carries every request.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace LandeBex.Services;

/// <summary>Detects an NVIDIA GPU and resolves the latest Game Ready / Studio driver.</summary>
public sealed class NvidiaDriverResolver
{
    /// <summary>
    /// Returns XML LookupValue lists; TypeID selects the level and ParentID narrows it to the
    /// children of an earlier pick.
    /// </summary>
    public const string LookupApiBase = "https://www.nvidia.com/Download/API/lookupValueSearch.aspx";
    /// <summary>
    /// Answers the DriverManualLookup query built in LookupDriverAsync with JSON.
    /// </summary>
    public const string AjaxDriverServiceUrl =
        "https://gfwsl.geforce.com/services_toolkit/services/com/nvidia/services/AjaxDriverService.php";

    /// <summary>
    /// TypeID levels for FetchLookupAsync: product types are fetched with no parent, series with a
    /// product type id as parent, products with a series id as parent.
    /// </summary>
    private const int TypeProductType = 1;
    private const int TypeSeries = 2;
    private const int TypeProduct = 3;

    /// <summary>
    /// Static, so the headers and timeout are set once and reused by all instances and calls.
    /// </summary>
    private static readonly HttpClient Http = CreateClient();

    private static HttpClient CreateClient()
    {
        // The two-minute limit applies to each lookup and driver request alike.
        var client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (Windows NT 10.0; Win64; x64) LandeBex/1.0");
        client.DefaultRequestHeaders.Accept.ParseAdd("application/xml, application/json, */*");
        return client;
    }

    /// <summary>
    /// The two flags are derived from the registry description at detection time and steer series
    /// ranking and whether the first driver query asks for Studio.
    /// </summary>
    public sealed record GpuInfo(
        string Name,
        string MatchingDeviceId,
        string DriverVersion,
        bool PreferNotebookSeries,
        bool PreferStudioDriver);

    /// <summary>
    /// DownloadSizeHint is the service's decoded size text and is null when the response has no
    /// size field.
    /// </summary>
    public sealed record DriverOffer(
        string GpuName,
        string SeriesName,
        int SeriesId,
        string ProductName,
        int ProductId,
        int OsId,
        string Version,
        string DownloadUrl,
        bool IsStudio,
        string? DownloadSizeHint);

    /// <summary>
    /// Returns an empty list when the class key cannot be opened; results follow the registry's
    /// subkey order.
    /// </summary>
    public IReadOnlyList<GpuInfo> DetectGpus()
    {
        var list = new List<GpuInfo>();
        using var display = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
            @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}");
        if (display is null) return list;

        foreach (var subKeyName in display.GetSubKeyNames())
        {
            // Only four-digit instance subkeys such as "0000" are read; any other subkey name is
            // skipped.
            if (!Regex.IsMatch(subKeyName, @"^\d{4}$")) continue;
            using var gpuKey = display.OpenSubKey(subKeyName);
            if (gpuKey is null) continue;

            var desc = gpuKey.GetValue("DriverDesc") as string;
            var provider = gpuKey.GetValue("ProviderName") as string;
            var hwId = gpuKey.GetValue("MatchingDeviceId") as string;
            var version = gpuKey.GetValue("DriverVersion") as string;

            // Any one of the three values qualifies an entry, but a description is still required
            // because it becomes the GpuInfo name.
            var isNvidia = (!string.IsNullOrWhiteSpace(provider) && provider.Contains("NVIDIA", StringComparison.OrdinalIgnoreCase))
                           || (!string.IsNullOrWhiteSpace(hwId) && hwId.Contains("VEN_10DE", StringComparison.OrdinalIgnoreCase))
                           || (!string.IsNullOrWhiteSpace(desc) && desc.Contains("NVIDIA", StringComparison.OrdinalIgnoreCase));

            if (!isNvidia || string.IsNullOrWhiteSpace(desc)) continue;
            // Entries whose description mentions Virtual, Audio or USB are not treated as GPUs.
            if (desc.Contains("Virtual", StringComparison.OrdinalIgnoreCase)
                || desc.Contains("Audio", StringComparison.OrdinalIgnoreCase)
                || desc.Contains("USB", StringComparison.OrdinalIgnoreCase))
                continue;

            list.Add(new GpuInfo(
                Name: desc.Trim(),
                MatchingDeviceId: hwId!,
                DriverVersion: version!,
                PreferNotebookSeries: LooksLikeNotebook(desc),
                PreferStudioDriver: LooksLikeStudioClass(desc)));
        }

        return list;
    }

    /// <summary>
    /// Throws InvalidOperationException when the series list is empty, no product scores high
    /// enough, or no driver offer is found; HTTP failures surface from EnsureSuccessStatusCode.
    /// </summary>
    public async Task<DriverOffer> ResolveLatestAsync(GpuInfo gpu, CancellationToken cancellationToken)
    {
        var productTypeId = await ResolveProductTypeIdAsync(gpu, cancellationToken).ConfigureAwait(false);
        var series = await FetchLookupAsync(TypeSeries, productTypeId, cancellationToken).ConfigureAwait(false);
        if (series.Count == 0)
            throw new InvalidOperationException("NVIDIA ürün serisi listesi alınamadı.");

        var match = await MatchProductAsync(gpu, series, cancellationToken).ConfigureAwait(false);
        var osId = ResolveWindowsOsId();
        var useStudio = gpu.PreferStudioDriver;

        var offer = await LookupDriverAsync(
            match.SeriesId, match.SeriesName, match.ProductId, match.ProductName, osId,
            useStudio, gpu.Name, cancellationToken).ConfigureAwait(false);

        // A Studio request that yields no offer is retried once with upCRD=0; without the Studio
        // preference only one driver query is made.
        if (offer is null && useStudio)
        {
            offer = await LookupDriverAsync(
                match.SeriesId, match.SeriesName, match.ProductId, match.ProductName, osId,
                false, gpu.Name, cancellationToken).ConfigureAwait(false);
        }

        return offer ?? throw new InvalidOperationException("Bu GPU için NVIDIA sürücü kaydı bulunamadı.");
    }

    /// <summary>
    /// Professional keywords are tested first, then "titan", then GeForce as the default. Example:
    /// "NVIDIA RTX A4000" normalizes to "rtx a4000", which contains "rtx a", so the first type
    /// named with Quadro or RTX PRO is taken; if no such type exists, the later checks still run.
    /// </summary>
    private async Task<int> ResolveProductTypeIdAsync(GpuInfo gpu, CancellationToken cancellationToken)
    {
        var productTypes = await FetchLookupAsync(TypeProductType, null, cancellationToken).ConfigureAwait(false);
        var normalized = Normalize(gpu.Name);
        if (normalized.Contains("quadro", StringComparison.Ordinal)
            || normalized.Contains("rtx a", StringComparison.Ordinal)
            || normalized.Contains("rtx pro", StringComparison.Ordinal)
            || normalized.Contains("tesla", StringComparison.Ordinal)
            || normalized.Contains("nvs", StringComparison.Ordinal))
        {
            var studioType = productTypes.FirstOrDefault(t =>
                t.Name.Contains("Quadro", StringComparison.OrdinalIgnoreCase)
                || t.Name.Contains("RTX PRO", StringComparison.OrdinalIgnoreCase));
            if (studioType is not null) return studioType.Value;
        }

        if (normalized.Contains("titan", StringComparison.Ordinal))
        {
            var titan = productTypes.FirstOrDefault(t => t.Name.Equals("TITAN", StringComparison.OrdinalIgnoreCase));
            if (titan is not null) return titan.Value;
        }

        return (productTypes.FirstOrDefault(t => t.Name.Equals("GeForce", StringComparison.OrdinalIgnoreCase))
                ?? throw new InvalidOperationException("NVIDIA GeForce ürün tipi bulunamadı.")).Value;
    }

    /// <summary>
    /// Every series' product list is fetched and scored, one HTTP request per series, so the
    /// ordering only decides which equal score is kept first.
    /// </summary>
    private async Task<(int SeriesId, string SeriesName, int ProductId, string ProductName)> MatchProductAsync(
        GpuInfo gpu,
        IReadOnlyList<LookupItem> series,
        CancellationToken cancellationToken)
    {
        var gpuNorm = Normalize(gpu.Name);
        var orderedSeries = series
            .OrderByDescending(s => SeriesNotebookScore(s.Name, gpu.PreferNotebookSeries))
            .ThenByDescending(s => TokenOverlap(gpuNorm, Normalize(s.Name)))
            .ToList();

        (int SeriesId, string SeriesName, int ProductId, string ProductName, int Score)? best = null;

        foreach (var s in orderedSeries)
        {
            var products = await FetchLookupAsync(TypeProduct, s.Value, cancellationToken).ConfigureAwait(false);
            foreach (var p in products)
            {
                var candidate = Normalize(p.Name);
                // Normalized product names under four characters are skipped.
                if (candidate.Length < 4) continue;

                var score = 0;
                // Example: GPU "geforce rtx 3060 laptop gpu" against product "geforce rtx 3060"
                // (16 characters) takes the contains branch and scores 5016; an exact match would
                // score 10016.
                if (gpuNorm.Equals(candidate, StringComparison.Ordinal)) score = 10000 + candidate.Length;
                else if (gpuNorm.Contains(candidate, StringComparison.Ordinal)) score = 5000 + candidate.Length;
                else if (candidate.Contains(gpuNorm, StringComparison.Ordinal)) score = 4000 + gpuNorm.Length;
                else score = TokenOverlap(gpuNorm, candidate);

                // Only the token-overlap branch can land below 3, so a fallback match needs at
                // least three shared tokens.
                if (score < 3) continue;
                // Adds 100 when the series kind fits the notebook preference and 0 otherwise.
                score += SeriesNotebookScore(s.Name, gpu.PreferNotebookSeries) * 50;

                // The strict comparison keeps the earliest candidate among equal scores, which is
                // why series order matters.
                if (best is null || score > best.Value.Score)
                    best = (s.Value, s.Name, p.Value, p.Name, score);
            }
        }

        if (best is null)
            throw new InvalidOperationException($"GPU modeli NVIDIA kataloğunda eşleştirilemedi: {gpu.Name}");

        return (best.Value.SeriesId, best.Value.SeriesName, best.Value.ProductId, best.Value.ProductName);
    }

    private async Task<DriverOffer?> LookupDriverAsync(
        int seriesId,
        string seriesName,
        int productId,
        string productName,
        int osId,
        bool useStudio,
        string gpuName,
        CancellationToken cancellationToken)
    {
        // Only the ids and upCRD vary between calls; all other query parameters are fixed.
        var url = $"{AjaxDriverServiceUrl}?func=DriverManualLookup" +
                  $"&psid={seriesId}&pfid={productId}&osID={osId}" +
                  $"&languageCode=1033&beta=0&isWHQL=1&dltype=-1&dch=1" +
                  $"&upCRD={(useStudio ? 1 : 0)}&qnf=0&ctk=null&dtcid=1";

        using var response = await Http.GetAsync(url, cancellationToken).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();

        await using var stream = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        using var doc = await JsonDocument.ParseAsync(stream, cancellationToken: cancellationToken).ConfigureAwait(false);

        // Top-level Success must be the string "1" and IDS a non-empty array, otherwise there is
        // no offer.
        if (!doc.RootElement.TryGetProperty("Success", out var successEl) || successEl.GetString() != "1")
            return null;
        if (!doc.RootElement.TryGetProperty("IDS", out var ids) || ids.ValueKind != JsonValueKind.Array || ids.GetArrayLength() == 0)
            return null;

        // Only the first IDS entry is used; a downloadInfo Success of "0" also means no offer.
        var downloadInfo = ids[0].GetProperty("downloadInfo");
        if (downloadInfo.TryGetProperty("Success", out var infoSuccess) && infoSuccess.GetString() == "0")
            return null;

        // URL and version go through Decode, so percent escapes are resolved and '+' becomes a
        // space.
        var downloadUrl = Decode(downloadInfo.GetProperty("DownloadURL").GetString());
        var version = Decode(downloadInfo.TryGetProperty("Version", out var ver) ? ver.GetString() : null);
        if (string.IsNullOrWhiteSpace(downloadUrl) || string.IsNullOrWhiteSpace(version))
            return null;

        string? sizeHint = null;
        if (downloadInfo.TryGetProperty("DownloadURLFileSize", out var fileSize))
            sizeHint = Decode(fileSize.GetString());

        // IsCRD "1" marks the returned driver as Studio even when Studio was not requested.
        var isStudio = downloadInfo.TryGetProperty("IsCRD", out var crd) && crd.GetString() == "1";

        return new DriverOffer(
            GpuName: gpuName,
            SeriesName: seriesName,
            SeriesId: seriesId,
            ProductName: productName,
            ProductId: productId,
            OsId: osId,
            Version: version,
            DownloadUrl: downloadUrl,
            IsStudio: useStudio || isStudio,
            DownloadSizeHint: sizeHint);
    }

    /// <summary>
    /// Elements whose Value is not an integer are dropped and a missing Name becomes empty;
    /// malformed XML throws from XDocument.Parse.
    /// </summary>
    private async Task<IReadOnlyList<LookupItem>> FetchLookupAsync(
        int typeId,
        int? parentId,
        CancellationToken cancellationToken)
    {
        var url = $"{LookupApiBase}?TypeID={typeId}";
        if (parentId is not null) url += $"&ParentID={parentId.Value}";

        using var response = await Http.GetAsync(url, cancellationToken).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        var xml = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
        var doc = XDocument.Parse(xml);

        return doc.Descendants("LookupValue")
            .Select(el =>
            {
                var name = (string?)el.Element("Name") ?? string.Empty;
                if (!int.TryParse((string?)el.Element("Value") ?? string.Empty, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
                    return null;
                return new LookupItem(name, value);
            })
            .Where(x => x is not null)
            .Select(x => x!)
            .ToList();
    }

    /// <summary>
    /// Builds 22000 and above return 135; older builds return 57 on a 64-bit OS and 56 otherwise.
    /// </summary>
    public static int ResolveWindowsOsId()
    {
        var build = Environment.OSVersion.Version.Build;
        var is64 = Environment.Is64BitOperatingSystem;
        if (build >= 22000) return 135;
        return is64 ? 57 : 56;
    }

    /// <summary>
    /// Case-insensitive substring test on the raw description, before normalization.
    /// </summary>
    private static bool LooksLikeNotebook(string name) =>
        name.Contains("Laptop", StringComparison.OrdinalIgnoreCase)
        || name.Contains("Notebook", StringComparison.OrdinalIgnoreCase)
        || name.Contains("Mobile", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Uses the same keywords as ResolveProductTypeIdAsync, so the Studio preference and the
    /// professional product type go together.
    /// </summary>
    private static bool LooksLikeStudioClass(string name)
    {
        var n = Normalize(name);
        return n.Contains("quadro", StringComparison.Ordinal)
               || n.Contains("rtx a", StringComparison.Ordinal)
               || n.Contains("rtx pro", StringComparison.Ordinal)
               || n.Contains("tesla", StringComparison.Ordinal)
               || n.Contains("nvs", StringComparison.Ordinal);
    }

    /// <summary>
    /// Returns 2 when the presence of "Notebook" in the series name matches the preference, else 0;
    /// it serves as the sort key and, times 50, as the score bonus.
    /// </summary>
    private static int SeriesNotebookScore(string seriesName, bool preferNotebook)
    {
        var isNotebook = seriesName.Contains("Notebook", StringComparison.OrdinalIgnoreCase);
        if (preferNotebook) return isNotebook ? 2 : 0;
        return isNotebook ? 0 : 2;
    }

    /// <summary>
    /// Counts tokens of a that also occur in b. Example: "geforce rtx 4070 super" against "geforce
    /// rtx 4070" gives {rtx,4070,super} and {rtx,4070}, overlap 2, below the threshold of 3.
    /// </summary>
    private static int TokenOverlap(string a, string b)
    {
        var ta = Tokenize(a);
        var tb = Tokenize(b);
        if (ta.Count == 0 || tb.Count == 0) return 0;
        return ta.Count(t => tb.Contains(t));
    }

    /// <summary>
    /// Single-character tokens and the words geforce, nvidia and series are dropped; the set counts
    /// a repeated word once.
    /// </summary>
    private static HashSet<string> Tokenize(string value) =>
        value
            .Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Where(t => t.Length > 1 && t is not ("geforce" or "nvidia" or "series"))
            .ToHashSet(StringComparer.Ordinal);

    /// <summary>
    /// Example: "NVIDIA GeForce RTX™ 3060-Ti" loses the leading "NVIDIA " and the ™, turns the
    /// hyphen into a space, and ends as "geforce rtx 3060 ti".
    /// </summary>
    private static string Normalize(string value)
    {
        var n = Decode(value) ?? string.Empty;
        n = Regex.Replace(n, @"^NVIDIA\s+", string.Empty, RegexOptions.IgnoreCase);
        n = n.Replace("(TM)", string.Empty, StringComparison.OrdinalIgnoreCase)
            .Replace("™", string.Empty, StringComparison.Ordinal)
            .Replace("-", " ", StringComparison.Ordinal);
        return Regex.Replace(n, @"\s+", " ").Trim().ToLowerInvariant();
    }

    private static string? Decode(string? value)
    {
        // Null or whitespace input is returned unchanged; Normalize then maps null to an empty
        // string.
        if (string.IsNullOrWhiteSpace(value)) return value;
        try
        {
            // '+' is rewritten to "%20" before unescaping so it reads as a space; if unescaping
            // throws, the input comes back unchanged.
            return Uri.UnescapeDataString(value.Replace("+", "%20", StringComparison.Ordinal));
        }
        catch
        {
            return value;
        }
    }

    /// <summary>
    /// Value is the numeric id passed on as ParentID, psid or pfid; Name is used for matching and
    /// display.
    /// </summary>
    private sealed record LookupItem(string Name, int Value);
}
