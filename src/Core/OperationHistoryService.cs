/*
 * Keeps a newest-first log of actions, capped at 500 entries and saved as indented JSON under the
 * user's local application data folder. The constructor loads saved entries. Record and Clear
 * change the list and rewrite the whole file under one lock, then raise Changed after the lock is
 * released. File and parse errors are swallowed, so the history keeps working in memory even when
 * the file cannot be read or written.
 */
using System.Text.Json;

namespace LandeBex.Core;

public sealed class OperationHistoryService
{
    private readonly object _gate = new();
    private readonly string _storePath;
    private readonly List<OperationRecord> _records = [];

    private const int MaxRecords = 500;

    public event Action? Changed;

    public OperationHistoryService()
    {
        var root = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "LandeBex");
        Directory.CreateDirectory(root);
        _storePath = Path.Combine(root, "action-history.json");
        Load();
    }

    public void Record(string targetId, string action, bool success, string? detail = null, string? title = null)
    {
        // Title falls back to targetId when null, and the timestamp is local time with its offset.
        var record = new OperationRecord(DateTimeOffset.Now, targetId, action, success, detail, title ?? targetId);

        lock (_gate)
        {
            _records.Insert(0, record);
            // Trims from the end, where the oldest entries sit; for example, the 501st insert
            // drops exactly one entry.
            while (_records.Count > MaxRecords)
            {
                _records.RemoveAt(_records.Count - 1);
            }

            SaveUnlocked();
        }

        Changed?.Invoke();
    }

    public IReadOnlyList<OperationRecord> GetRecords()
    {
        lock (_gate)
        {
            // Returns a copy, so callers can enumerate it while other threads record.
            return _records.ToList();
        }
    }

    public void Clear()
    {
        lock (_gate)
        {
            _records.Clear();
            SaveUnlocked();
        }

        Changed?.Invoke();
    }

    private void Load()
    {
        try
        {
            if (!File.Exists(_storePath))
            {
                return;
            }

            var json = File.ReadAllText(_storePath);
            var records = JsonSerializer.Deserialize<List<OperationRecord>>(json);
            if (records is null)
            {
                return;
            }

            // Sorting and taking here restore newest-first order and the 500 cap whatever order or
            // size the file holds.
            _records.AddRange(records.OrderByDescending(r => r.Timestamp).Take(MaxRecords));
        }
        catch
        {
        }
    }

    private void SaveUnlocked()
    {
        try
        {
            var json = JsonSerializer.Serialize(_records, new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(_storePath, json);
        }
        catch
        {
        }
    }
}

public sealed record OperationRecord(
    DateTimeOffset Timestamp,
    string TweakId,
    string Action,
    bool Success,
    string? Detail,
    string? Title = "");
