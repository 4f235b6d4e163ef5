namespace LandeBex.Tests;

/// <summary>
/// Points HOME (and so the user's profile, documents and app data folders) at a fresh temporary
/// folder for one test, and puts everything back when disposed.
/// </summary>
internal sealed class TestHome : IDisposable
{
    private readonly string? _oldHome = Environment.GetEnvironmentVariable("HOME");
    private readonly string? _oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

    public TestHome()
    {
        Path = Directory.CreateTempSubdirectory("landebex-home-").FullName;
        Environment.SetEnvironmentVariable("HOME", Path);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
        // GetFolderPath answers "" for a LocalApplicationData folder that does not exist yet.
        Directory.CreateDirectory(System.IO.Path.Combine(Path, ".local", "share"));
    }

    public string Path { get; }

    /// <summary>Writes an executable shell script that stands in for a program the code starts.</summary>
    public static string Script(string path, string body)
    {
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path)!);
        File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
        File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        return path;
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("HOME", _oldHome);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldData);
        Directory.Delete(Path, recursive: true);
    }
}
