/*
 * Downloads files, unpacks ZIP archives, runs external programs, and finds or removes installed
 * software through the Windows uninstall lists in the registry. Downloads stream through one
 * shared HttpClient into a file and report percentage progress, and the temp and per-tool folders
 * are created on demand before their paths are returned. Uninstalling runs FindUninstallCommand to
 * pick a registry command, then SplitCommand to separate the executable from its arguments, adds
 * silent flags when none are present, and passes the result to RunProcessAsync to judge the exit
 * code. Both registry searches walk the same hives and roots in the same order.
 */
using System.IO.Compression;
using System.Diagnostics;
using Microsoft.Win32;

namespace LandeBex.Services
{
    /// <summary>
    /// Otomatik program kurulumu için indirme / çıkarma / çalıştırma yardımcıları.
    /// </summary>
    public sealed class ProgramInstallService
    {
        /// <summary>
        /// One client is shared by every instance and call, so connections are reused rather than
        /// opened per download.
        /// </summary>
        private static readonly HttpClient Http = CreateClient();

        private static HttpClient CreateClient()
        {
            // A 30-minute timeout replaces the 100-second default; a request that runs past it
            // fails with TaskCanceledException.
            HttpClient client = new HttpClient { Timeout = TimeSpan.FromMinutes(30) };
            client.DefaultRequestHeaders.UserAgent.ParseAdd("LandeBex/1.0");
            return client;
        }

        /// <summary>
        /// Geçici indirme klasörü (Windows TEMP altında).
        /// </summary>
        public string GetDownloadDirectory()
        {
            // CreateDirectory does nothing when the folder already exists, so repeated calls are
            // harmless and the returned path exists once the call returns.
            string directory = Path.Combine(Path.GetTempPath(), "LandeBex", "downloads");
            Directory.CreateDirectory(directory);
            return directory;
        }

        /// <summary>
        /// Araçlar için kalıcı klasör (%LOCALAPPDATA%\LandeBex\Tools\{name}).
        /// </summary>
        public string GetToolsDirectory(string toolName)
        {
            // Unlike the download folder, this sits under local application data, with one
            // subfolder per tool name.
            string directory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "LandeBex",
                "Tools",
                toolName);
            Directory.CreateDirectory(directory);
            return directory;
        }

        /// <summary>
        /// ZIP arşivini açar. Mevcut dosyaların üzerine yazar.
        /// </summary>
        public void ExtractZip(string zipPath, string destinationDirectory)
        {
            Directory.CreateDirectory(destinationDirectory);
            // With overwriteFiles set, files already in the destination are replaced by archive
            // entries of the same name; files not in the archive are left in place.
            ZipFile.ExtractToDirectory(zipPath, destinationDirectory, overwriteFiles: true);
        }

        /// <summary>
        /// Dosyayı indirir. <paramref name="progress"/> 0-100 aralığında ilerleme raporlar.
        /// </summary>
        public async Task DownloadFileAsync(string url, string destinationPath, IProgress<double>? progress, CancellationToken cancellationToken)
        {
            using HttpResponseMessage response = await Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
            // ResponseHeadersRead lets the body be streamed as it arrives instead of being
            // buffered first; a non-success status throws here, before the destination file is
            // created or truncated.
            response.EnsureSuccessStatusCode();

            // Null when the server sends no Content-Length; in that case only the final 100 is
            // reported.
            long? total = response.Content.Headers.ContentLength;
            await using Stream remote = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
            // FileMode.Create truncates any file already at the destination.
            await using FileStream local = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None, 81920, useAsync: true);

            byte[] buffer = new byte[81920];
            long readTotal = 0;
            int read;
            // The loop reads until the remote stream returns 0 and writes each chunk before
            // counting it; the token goes to both the read and the write, so cancellation can stop
            // the loop during either.
            while ((read = await remote.ReadAsync(buffer.AsMemory(0, buffer.Length), cancellationToken).ConfigureAwait(false)) > 0)
            {
                await local.WriteAsync(buffer.AsMemory(0, read), cancellationToken).ConfigureAwait(false);
                readTotal += read;
                if (total is > 0)
                {
                    // Example: with a Content-Length of 1,000,000, the first full 81,920-byte
                    // chunk reports 8.192 and the last chunk reports 100.
                    progress?.Report(100d * readTotal / total.Value);
                }
            }

            // This is reported unconditionally, so a listener reaches 100 even when the length was
            // unknown; with a known length, 100 therefore arrives twice.
            progress?.Report(100);
        }

        /// <summary>
        /// Harici bir süreci başlatır ve çıkana kadar bekler. Çıkış kodunu döndürür.
        /// </summary>
        public async Task<int> RunProcessAsync(string fileName, string arguments, CancellationToken cancellationToken, string? workingDirectory = null, bool useShellExecute = false)
        {
            // An empty or whitespace working directory becomes string.Empty, which leaves the
            // process in the default directory; the console window is hidden only for direct
            // starts.
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = fileName,
                Arguments = arguments,
                UseShellExecute = useShellExecute,
                CreateNoWindow = !useShellExecute,
                WorkingDirectory = string.IsNullOrWhiteSpace(workingDirectory) ? string.Empty : workingDirectory
            };

            // Streams can only be redirected when the process is started directly, not through the
            // shell.
            if (!useShellExecute)
            {
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
            }

            using Process process = Process.Start(startInfo)
                ?? throw new InvalidOperationException($"Başlatılamadı: {fileName}");
            if (startInfo.RedirectStandardOutput)
            {
                // Output and error are drained asynchronously, so the child does not stall on a
                // full pipe during the wait; no handlers are attached here, so the lines are
                // dropped.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            // Cancellation ends the wait by throwing OperationCanceledException; the exit code is
            // read only after a normal exit.
            await process.WaitForExitAsync(cancellationToken).ConfigureAwait(false);
            return process.ExitCode;
        }

        /// <summary>
        /// Geçici indirilen dosyayı sessizce silmeyi dener.
        /// </summary>
        public void TryDelete(string path)
        {
            // Any failure, such as a locked file or missing permission, is swallowed; a path that
            // does not exist is simply skipped.
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch
            {
                /* Temizlik; başarısız olsa uygulama devam etsin */
            }
        }

        /// <summary>
        /// Verilen dosyalardan herhangi biri varsa true.
        /// </summary>
        public static bool FileExistsAny(params string[] paths)
        {
            // Blank entries are ignored, and an empty argument list yields false.
            return paths.Any(p => !string.IsNullOrWhiteSpace(p) && File.Exists(p));
        }

        /// <summary>
        /// Verilen dosyalardan ilk mevcut olanı döndürür, yoksa null.
        /// </summary>
        public static string? FirstExisting(params string[] paths)
        {
            // Argument order decides which path wins; blank entries are skipped, and null comes
            // back when none exist.
            return paths.FirstOrDefault(p => !string.IsNullOrWhiteSpace(p) && File.Exists(p));
        }

        /// <summary>
        /// Windows kayıt defterindeki Kaldırma listesinde ad içeren bir giriş var mı?
        /// </summary>
        public static bool IsUninstallEntryPresent(params string[] nameFragments) =>
            FindUninstallDisplayNames(nameFragments).Any();

        /// <summary>
        /// DisplayNames in the uninstall lists that contain any of the fragments. The names are
        /// produced lazily, so a caller that only needs the first match stops the search there; a
        /// product listed under several keys comes back once per key.
        /// </summary>
        public static IEnumerable<string> FindUninstallDisplayNames(params string[] nameFragments)
        {
            // Both the native Uninstall key and its WOW6432Node counterpart are scanned; a root
            // that is absent in a hive is skipped by the null check below.
            string[] roots = new[]
            {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
            };

            // Machine-wide entries are listed before per-user ones.
            foreach (RegistryKey baseKey in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                foreach (string root in roots)
                {
                    using RegistryKey? parent = baseKey.OpenSubKey(root);
                    if (parent is null)
                    {
                        continue;
                    }

                    // Subkeys that cannot be opened, or that lack a string DisplayName, are passed
                    // over.
                    foreach (string subName in parent.GetSubKeyNames())
                    {
                        using RegistryKey? sub = parent.OpenSubKey(subName);
                        string? display = sub?.GetValue("DisplayName") as string;
                        if (string.IsNullOrWhiteSpace(display))
                        {
                            continue;
                        }

                        // Each fragment is a case-insensitive substring test, so "tool" matches
                        // "My Tool Suite".
                        if (nameFragments.Any(f => display.Contains(f, StringComparison.OrdinalIgnoreCase)))
                        {
                            // Each entry's keys stay open only while that entry is current; they
                            // are disposed when enumeration moves on or is stopped.
                            yield return display;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Bir dosyayı Windows ile açar.
        /// </summary>
        public static void TryLaunch(string path)
        {
            // Returns silently for a blank or missing path instead of throwing.
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                return;
            }

            // Shell execution opens the file with the program Windows associates with it.
            Process.Start(new ProcessStartInfo { FileName = path, UseShellExecute = true });
        }

        /// <summary>
        /// Kayıt defterindeki kaldırma komutunu sessiz modda çalıştırır (varsa). Desteklerse true.
        /// </summary>
        public async Task<bool> TrySilentUninstallAsync(CancellationToken cancellationToken, params string[] nameFragments)
        {
            // Takes the first matching registry entry in search order, preferring its quiet
            // command.
            string? rawCommand = FindUninstallCommand(nameFragments);
            if (rawCommand is null)
            {
                return false;
            }

            (string fileName, string arguments) = SplitCommand(rawCommand);
            // A command that yields no executable name is reported as unsupported rather than run.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return false;
            }

            /* UninstallString çoğunlukla sessiz bayraklar içerir; msiexec ise /qn gerektirir. */
            if (!arguments.Contains("/quiet", StringComparison.OrdinalIgnoreCase)
                && !arguments.Contains("/qn", StringComparison.OrdinalIgnoreCase)
                && !arguments.Contains("/S", StringComparison.OrdinalIgnoreCase)
                && !arguments.Contains("-silent", StringComparison.OrdinalIgnoreCase))
            {
                // This branch is reached only when no known silent flag is present; those are
                // substring tests, so /SILENT also counts as /S. Example: "MsiExec.exe /I{...}"
                // splits into "MsiExec.exe" and "/I{...}", takes this branch, becomes "/X{...}",
                // and gains " /qn /norestart".
                if (fileName.EndsWith("msiexec.exe", StringComparison.OrdinalIgnoreCase)
                    || arguments.Contains("/X", StringComparison.OrdinalIgnoreCase))
                {
                    // Many entries give /I (install or repair) for the product; removal needs /X.
                    arguments = System.Text.RegularExpressions.Regex.Replace(arguments, @"(?i)/I(?=\s*\{)", "/X");
                    if (!arguments.Contains("/qn", StringComparison.OrdinalIgnoreCase))
                    {
                        // The regex rewrites only an /I that is directly followed by a braced
                        // product code, so other switches are left as they are.
                        arguments += " /qn /norestart";
                    }
                }
                else
                {
                    /* Inno / InstallShield / Nullsoft bayrakları */
                    arguments += " /S";
                }
            }

            // Trim drops the leading space when a flag was appended to empty arguments: an empty
            // string plus " /S" runs as "/S".
            int code = await RunProcessAsync(fileName, arguments.Trim(), cancellationToken).ConfigureAwait(false);
            // Besides 0, the exit codes 1641 and 3010 also count as success, and any other code
            // returns false; a process that fails to start throws from RunProcessAsync instead.
            return code == 0 || code == 1641 || code == 3010;
        }

        /// <summary>
        /// Returns the command of the first matching entry that has one. QuietUninstallString wins
        /// over UninstallString, an entry with neither is passed over, and null means no match was
        /// found.
        /// </summary>
        private static string? FindUninstallCommand(string[] nameFragments)
        {
            string[] roots = new[]
            {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
            };

            foreach (RegistryKey baseKey in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                foreach (string root in roots)
                {
                    using RegistryKey? parent = baseKey.OpenSubKey(root);
                    if (parent is null)
                    {
                        continue;
                    }

                    foreach (string subName in parent.GetSubKeyNames())
                    {
                        using RegistryKey? sub = parent.OpenSubKey(subName);
                        string? display = sub?.GetValue("DisplayName") as string;
                        if (string.IsNullOrWhiteSpace(display))
                        {
                            continue;
                        }

                        if (!nameFragments.Any(f => display.Contains(f, StringComparison.OrdinalIgnoreCase)))
                        {
                            continue;
                        }

                        string? quiet = sub?.GetValue("QuietUninstallString") as string;
                        if (!string.IsNullOrWhiteSpace(quiet))
                        {
                            return quiet;
                        }

                        string? plain = sub?.GetValue("UninstallString") as string;
                        if (!string.IsNullOrWhiteSpace(plain))
                        {
                            return plain;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The input here is never blank, because FindUninstallCommand returns only non-blank
        /// values, so the final split always has at least one part.
        /// </summary>
        private static (string FileName, string Arguments) SplitCommand(string command)
        {
            command = command.Trim();
            if (command.StartsWith('"'))
            {
                int closing = command.IndexOf('"', 1);
                if (closing > 1)
                {
                    string file = command.Substring(1, closing - 1);
                    string args = closing + 1 < command.Length ? command[(closing + 1)..].Trim() : "";
                    return (file, args);
                }
            }

            // An unquoted path runs up to its ".exe", so "C:\Program Files\x.exe /S" yields
            // "C:\Program Files\x.exe"; without one the command splits on the first space.
            int exe = command.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
            // Index 0 is excluded, so a command that starts with ".exe" uses the space split
            // instead; the arguments are everything after the four characters of ".exe", trimmed.
            if (exe > 0)
            {
                return (command[..(exe + 4)], command[(exe + 4)..].Trim());
            }

            // At most two parts are kept, so all remaining arguments stay together in the second
            // part, and repeated spaces produce no empty entries.
            string[] split = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            return split.Length == 1 ? (split[0], "") : (split[0], split[1]);
        }

        /// <summary>
        /// Adresi dış tarayıcıda açar.
        /// </summary>
        public static void OpenUrl(string url)
        {
            // Unlike TryLaunch, a blank address throws instead of returning quietly.
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentException("URL gerekli.", nameof(url));
            }

            // Shell execution hands the address to the system's default handler for it.
            Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
        }
    }
}
