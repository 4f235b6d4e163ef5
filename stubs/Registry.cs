// Stand-in for Microsoft.Win32.Registry and RegistryKey in the non-Windows build: the framework's
// registry throws on Linux, so this keeps an in-memory tree shared by the whole process. Only the
// members the program calls are here. Names are case-insensitive and backslash-separated; null and
// "" both name a key's default value.
namespace Microsoft.Win32;

public static class Registry
{
    public static RegistryKey LocalMachine { get; } = RegistryKey.CreateRoot("HKEY_LOCAL_MACHINE");
    public static RegistryKey CurrentUser { get; } = RegistryKey.CreateRoot("HKEY_CURRENT_USER");
    public static RegistryKey ClassesRoot { get; } = RegistryKey.CreateRoot("HKEY_CLASSES_ROOT");
}

public sealed class RegistryKey : IDisposable
{
    /// <summary>One lock for every tree, so a reader never sees a key half changed.</summary>
    private static readonly object Gate = new();

    private readonly Node _node;
    private readonly bool _writable;

    private RegistryKey(Node node, bool writable)
    {
        _node = node;
        _writable = writable;
    }

    public string Name => _node.Path;

    internal static RegistryKey CreateRoot(string name) => new(new Node(name, null), writable: true);

    public RegistryKey? OpenSubKey(string name) => OpenSubKey(name, writable: false);

    public RegistryKey? OpenSubKey(string name, bool writable)
    {
        lock (Gate)
        {
            var node = Find(name, create: false);
            return node is null ? null : new RegistryKey(node, writable);
        }
    }

    public RegistryKey CreateSubKey(string subkey) => CreateSubKey(subkey, writable: true);

    public RegistryKey CreateSubKey(string subkey, bool writable)
    {
        lock (Gate)
        {
            EnsureWritable();
            return new RegistryKey(Find(subkey, create: true)!, writable);
        }
    }

    public object? GetValue(string? name)
    {
        lock (Gate)
        {
            EnsureLive();
            // An ExpandString value comes back exactly as stored here, variables and all, whereas
            // the framework's GetValue(name) expands environment variables in it by default.
            return _node.Values.TryGetValue(name ?? "", out var value) ? Copy(value.Data) : null;
        }
    }

    /// <summary>
    /// A DWORD outside the int range is cut to its low 32 bits here, so 0xFFFFFFFF is stored as -1,
    /// while the framework's SetValue rejects such a value with an ArgumentException.
    /// </summary>
    public void SetValue(string? name, object value, RegistryValueKind valueKind)
    {
        ArgumentNullException.ThrowIfNull(value);
        // Stored the way Windows reads it back: a DWORD as int, a QWORD as long, binary as a byte
        // copy, a multi-string as string[], every other kind as text.
        object data = valueKind switch
        {
            RegistryValueKind.DWord => unchecked((int)Convert.ToInt64(value)),
            RegistryValueKind.QWord => Convert.ToInt64(value),
            RegistryValueKind.Binary => ((byte[])value).ToArray(),
            RegistryValueKind.MultiString => ((string[])value).ToArray(),
            _ => value.ToString() ?? ""
        };

        lock (Gate)
        {
            EnsureWritable();
            _node.Values[name ?? ""] = (valueKind, data);
        }
    }

    public string[] GetValueNames()
    {
        lock (Gate)
        {
            EnsureLive();
            return _node.Values.Keys.ToArray();
        }
    }

    public string[] GetSubKeyNames()
    {
        lock (Gate)
        {
            EnsureLive();
            return _node.Children.Values.Select(c => c.Name).ToArray();
        }
    }

    public void DeleteValue(string name, bool throwOnMissingValue)
    {
        lock (Gate)
        {
            EnsureWritable();
            if (!_node.Values.Remove(name ?? "") && throwOnMissingValue)
            {
                throw new ArgumentException($"No value exists with that name: {name}");
            }
        }
    }

    public void DeleteSubKeyTree(string subkey, bool throwOnMissingSubKey)
    {
        lock (Gate)
        {
            EnsureWritable();
            var node = Find(subkey, create: false);
            if (node is null || node == _node)
            {
                if (throwOnMissingSubKey || node == _node)
                {
                    throw new ArgumentException($"Cannot delete a subkey tree because the subkey does not exist: {subkey}");
                }

                return;
            }

            node.Detach();
        }
    }

    /// <summary>The hive roots stay open for the whole process, as Windows' own base keys do.</summary>
    public void Dispose()
    {
    }

    private void EnsureLive()
    {
        if (_node.IsDeleted)
        {
            throw new IOException("Illegal operation attempted on a registry key that has been marked for deletion.");
        }
    }

    private void EnsureWritable()
    {
        EnsureLive();
        if (!_writable)
        {
            throw new UnauthorizedAccessException($"Cannot write to the registry key {Name}.");
        }
    }

    private Node? Find(string path, bool create)
    {
        EnsureLive();
        var node = _node;
        foreach (var part in path.Split('\\', StringSplitOptions.RemoveEmptyEntries))
        {
            if (!node.Children.TryGetValue(part, out var child))
            {
                if (!create)
                {
                    return null;
                }

                child = new Node(part, node);
                node.Children[part] = child;
            }

            node = child;
        }

        return node;
    }

    private static object Copy(object data) => data switch
    {
        byte[] bytes => bytes.ToArray(),
        string[] strings => strings.ToArray(),
        _ => data
    };

    private sealed class Node(string name, Node? parent)
    {
        public string Name { get; } = name;
        public Node? Parent { get; } = parent;
        public bool IsDeleted { get; private set; }
        public string Path => Parent is null ? Name : Parent.Path + "\\" + Name;
        public Dictionary<string, Node> Children { get; } = new(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, (RegistryValueKind Kind, object Data)> Values { get; } = new(StringComparer.OrdinalIgnoreCase);

        public void Detach()
        {
            Parent?.Children.Remove(Name);
            MarkDeleted();
        }

        private void MarkDeleted()
        {
            IsDeleted = true;
            foreach (var child in Children.Values)
            {
                child.MarkDeleted();
            }
        }
    }
}
