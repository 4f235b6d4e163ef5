/*
 * Reads, writes and deletes registry values and keys under the local machine, current user and
 * classes root hives, turning every outcome into a RegistryOperationResult instead of letting
 * exceptions escape. Each method maps the hive enum to its root key, opens or creates the subkey,
 * performs one operation, and returns Ok or Fail with the exception message. Reads use
 * ValueMissing to separate a missing key or value from an error. Writes create the whole subkey
 * path when needed, and deletes treat an absent target as success.
 */
using Microsoft.Win32;

namespace LandeBex.Services
{
    /// <summary>
    /// <c>Microsoft.Win32.Registry.LocalMachine/CurrentUser</c> üzerinden DWORD / String okuma-yazma.
    /// </summary>
    public sealed class RegistryPolicyService
    {
        /// <summary>Değeri String olarak oku.</summary>
        public RegistryOperationResult<string?> ReadString(RegistryHive hive, string subKey, string valueName)
        {
            try
            {
                using RegistryKey root = OpenHive(hive);
                using RegistryKey? key = root.OpenSubKey(subKey, writable: false);
                if (key is null)
                {
                    // A missing key is a successful read flagged as missing, not a failure.
                    return RegistryOperationResult<string?>.Ok(null, missing: true);
                }

                // A value of another kind, such as a DWORD or a multi-string, is not a string and
                // also comes back as missing; expandable strings arrive with environment variables
                // already expanded.
                string? value = key.GetValue(valueName) as string;
                if (value is null)
                {
                    return RegistryOperationResult<string?>.Ok(null, missing: true);
                }

                return RegistryOperationResult<string?>.Ok(value);
            }
            catch (Exception ex)
            {
                // Any exception becomes a failed result that carries only its message, including
                // the one OpenHive throws for an unsupported hive.
                return RegistryOperationResult<string?>.Fail(ex.Message);
            }
        }

        /// <summary>Değeri DWORD olarak oku.</summary>
        public RegistryOperationResult<int> ReadDword(RegistryHive hive, string subKey, string valueName, int defaultValue = -1)
        {
            try
            {
                using RegistryKey root = OpenHive(hive);
                using RegistryKey? key = root.OpenSubKey(subKey, writable: false);
                if (key is null)
                {
                    // A missing key and a missing value both return defaultValue, which is -1
                    // unless given, with ValueMissing set so callers can tell it apart from a
                    // stored -1.
                    return RegistryOperationResult<int>.Ok(defaultValue, missing: true);
                }

                object? raw = key.GetValue(valueName);
                if (raw is null)
                {
                    return RegistryOperationResult<int>.Ok(defaultValue, missing: true);
                }

                // Convert.ToInt32 accepts a DWORD directly and also a numeric string such as "5";
                // a non-numeric string or a QWORD beyond int range throws and turns into a failed
                // result.
                return RegistryOperationResult<int>.Ok(Convert.ToInt32(raw));
            }
            catch (Exception ex)
            {
                return RegistryOperationResult<int>.Fail(ex.Message);
            }
        }

        /// <summary>Değeri DWORD olarak yaz; anahtar yoksa oluşturur.</summary>
        public RegistryOperationResult<bool> WriteDword(RegistryHive hive, string subKey, string valueName, int value)
        {
            try
            {
                using RegistryKey root = OpenHive(hive, writable: true);
                using RegistryKey child = root.CreateSubKey(subKey, writable: true)
                    ?? throw new InvalidOperationException($"Alt anahtar oluşturulamadı: {subKey}");
                // CreateSubKey opens the key when it exists and otherwise creates every missing
                // level, so the write does not depend on the path already existing.
                child.SetValue(valueName, value, RegistryValueKind.DWord);
                return RegistryOperationResult<bool>.Ok(true);
            }
            catch (Exception ex)
            {
                return RegistryOperationResult<bool>.Fail(ex.Message);
            }
        }

        /// <summary>Değeri siler; yoksa sessizce başarılı kabul edilir.</summary>
        public RegistryOperationResult<bool> DeleteValue(RegistryHive hive, string subKey, string valueName)
        {
            try
            {
                using RegistryKey root = OpenHive(hive, writable: true);
                using RegistryKey? child = root.OpenSubKey(subKey, writable: true);
                if (child is null)
                {
                    // An absent key, and below it an absent value, both count as success; callers
                    // cannot tell whether anything was removed, and ValueMissing stays false.
                    return RegistryOperationResult<bool>.Ok(true);
                }

                child.DeleteValue(valueName, throwOnMissingValue: false);
                return RegistryOperationResult<bool>.Ok(true);
            }
            catch (Exception ex)
            {
                return RegistryOperationResult<bool>.Fail(ex.Message);
            }
        }

        /// <summary>String değeri yaz; gerekirse anahtarı oluştur.</summary>
        public RegistryOperationResult<bool> WriteString(RegistryHive hive, string subKey, string valueName, string value)
        {
            try
            {
                using RegistryKey root = OpenHive(hive, writable: true);
                using RegistryKey child = root.CreateSubKey(subKey, writable: true)
                    ?? throw new InvalidOperationException($"Alt anahtar oluşturulamadı: {subKey}");
                child.SetValue(valueName, value, RegistryValueKind.String);
                return RegistryOperationResult<bool>.Ok(true);
            }
            catch (Exception ex)
            {
                return RegistryOperationResult<bool>.Fail(ex.Message);
            }
        }

        /// <summary>Alt anahtar ağacını siler; yoksa başarılı.</summary>
        public RegistryOperationResult<bool> DeleteSubKeyTree(RegistryHive hive, string subKey)
        {
            try
            {
                using RegistryKey root = OpenHive(hive, writable: true);
                // Removes the key together with all its subkeys and values.
                root.DeleteSubKeyTree(subKey, throwOnMissingSubKey: false);
                return RegistryOperationResult<bool>.Ok(true);
            }
            catch (Exception ex)
            {
                return RegistryOperationResult<bool>.Fail(ex.Message);
            }
        }

        /// <summary>(Varsayılan) değerini boş yaz; anahtar yoksa oluşturur.</summary>
        public RegistryOperationResult<bool> EnsureEmptyDefaultValue(RegistryHive hive, string subKey)
        {
            try
            {
                using RegistryKey root = OpenHive(hive, writable: true);
                using RegistryKey child = root.CreateSubKey(subKey, writable: true)
                    ?? throw new InvalidOperationException($"Alt anahtar oluşturulamadı: {subKey}");
                // The empty name addresses the key's unnamed default value; writing an empty
                // string leaves it set, which differs from a default that was never assigned.
                child.SetValue(string.Empty, string.Empty, RegistryValueKind.String);
                return RegistryOperationResult<bool>.Ok(true);
            }
            catch (Exception ex)
            {
                return RegistryOperationResult<bool>.Fail(ex.Message);
            }
        }

        public RegistryOperationResult<byte[]?> ReadBinary(RegistryHive hive, string subKey, string valueName)
        {
            try
            {
                using RegistryKey root = OpenHive(hive);
                using RegistryKey? key = root.OpenSubKey(subKey, writable: false);
                if (key is null)
                {
                    return RegistryOperationResult<byte[]?>.Ok(null, missing: true);
                }

                // Only a REG_BINARY value comes back as byte[]; any other kind is reported as
                // missing, the same as an absent value.
                byte[]? value = key.GetValue(valueName) as byte[];
                if (value is null)
                {
                    return RegistryOperationResult<byte[]?>.Ok(null, missing: true);
                }

                return RegistryOperationResult<byte[]?>.Ok(value);
            }
            catch (Exception ex)
            {
                return RegistryOperationResult<byte[]?>.Fail(ex.Message);
            }
        }

        public RegistryOperationResult<bool> WriteBinary(RegistryHive hive, string subKey, string valueName, byte[] value)
        {
            try
            {
                using RegistryKey root = OpenHive(hive, writable: true);
                using RegistryKey child = root.CreateSubKey(subKey, writable: true)
                    ?? throw new InvalidOperationException($"Alt anahtar oluşturulamadı: {subKey}");
                // The array is stored as given, so an empty array writes a zero-length binary
                // value rather than removing it.
                child.SetValue(valueName, value, RegistryValueKind.Binary);
                return RegistryOperationResult<bool>.Ok(true);
            }
            catch (Exception ex)
            {
                return RegistryOperationResult<bool>.Fail(ex.Message);
            }
        }

        private static RegistryKey OpenHive(RegistryHive hive, bool writable = false)
        {
            _ = writable;
            // Every caller invokes this inside its try block, so the exception for an unsupported
            // hive becomes a failed result rather than escaping.
            return hive switch
            {
                RegistryHive.LocalMachine => Registry.LocalMachine,
                RegistryHive.CurrentUser => Registry.CurrentUser,
                RegistryHive.ClassesRoot => Registry.ClassesRoot,
                _ => throw new ArgumentOutOfRangeException(nameof(hive))
            };
        }
    }

    /// <summary>
    /// On failure, Value is left at its default and ErrorMessage holds the exception text; on
    /// success, ErrorMessage stays null. A default-constructed instance reads as a failure with no
    /// message.
    /// </summary>
    public readonly struct RegistryOperationResult<T>
    {
        public bool Success { get; init; }
        public T? Value { get; init; }
        public string? ErrorMessage { get; init; }
        /// <summary>
        /// True only on a successful read whose key or value was absent; write and delete results
        /// leave it false.
        /// </summary>
        public bool ValueMissing { get; init; }

        public static RegistryOperationResult<T> Ok(T? value, bool missing = false) => new()
        {
            Success = true,
            Value = value,
            ValueMissing = missing
        };

        public static RegistryOperationResult<T> Fail(string message) => new()
        {
            Success = false,
            ErrorMessage = message
        };
    }
}
