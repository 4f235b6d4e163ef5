using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace LandeBex.Services;

/// <summary>
/// Uygulama erişim kilidi: parola PBKDF2 ile doğrulanır; açılış isteğe bağlı olarak
/// bu makinede kullanıcıya özel korunmuş bir kayıt değeriyle hatırlanır.
/// </summary>
public static class AppAccessGate
{
    // --- PBKDF2-SHA256 / 120_000 ---
    private static readonly byte[] Salt = Convert.FromBase64String("OqmQjKNFU4/lQPw2RPmpgA==");
    /// <summary>
    /// Expected has the derived key length, so the comparison needs both arrays to be 32 bytes.
    /// </summary>
    private static readonly byte[] Expected = Convert.FromBase64String("pizmjYOW9xfGc3IRgZB/qQPhqOrIBSvQJhW3rxFNJsY=");
    private const int Iterations = 120_000;
    private const string RememberValueName = "AccessUnlock";

    /// <summary>Bu çalışma oturumunda açılmış mı? (her başlangıçta sıfırlanır.)</summary>
    public static bool IsUnlocked { get; private set; }

    /// <summary>Oturum kilidini doğrudan açar.</summary>
    public static void UnlockSession() => IsUnlocked = true;

    /// <summary>Parolayı deneyip doğruysa kilidi açar; karşılaştırma sabit sürelidir.</summary>
    public static bool TryUnlock(string passphrase)
    {
        // An empty passphrase is rejected before the costly derivation.
        if (string.IsNullOrEmpty(passphrase)) return false;
        byte[] computed = Pbkdf2(passphrase, Salt, Iterations, Expected.Length);
        if (!CryptographicOperations.FixedTimeEquals(computed, Expected)) return false;
        IsUnlocked = true;
        return true;
    }

    /// <summary>Bu makinede daha önce hatırlanmışsa yeniden parola istemeden açılır.</summary>
    public static bool TryRestoreRememberedUnlock()
    {
        try
        {
            using var key = Registry.CurrentUser.OpenSubKey(@"Software\LandeBex");
            // A missing key, a missing value, a non-binary value or an empty value all mean
            // nothing is remembered.
            if (key?.GetValue(RememberValueName) is not byte[] protectedBytes || protectedBytes.Length == 0)
            {
                return false;
            }

            // The salt is reused as DPAPI entropy; data protected for another user or machine
            // fails and falls into the catch.
            byte[] plain = ProtectedData.Unprotect(protectedBytes, Salt, DataProtectionScope.CurrentUser);
            // Only the exact single byte 1 written by RememberUnlockOnThisMachine is accepted.
            if (plain.Length == 1 && plain[0] == 1)
            {
                IsUnlocked = true;
                return true;
            }
        }
        catch
        {
            // Eski / taşınan kayıt okunamazsa normal parola yolu.
        }

        return false;
    }

    public static void RememberUnlockOnThisMachine(bool remember)
    {
        try
        {
            // The key is created even when remembering is switched off, so the delete always has a
            // key to work on.
            using var key = Registry.CurrentUser.CreateSubKey(@"Software\LandeBex");
            if (!remember)
            {
                // false: a missing value does not throw.
                key?.DeleteValue(RememberValueName, false);
                return;
            }

            byte[] plain = { 1 };
            byte[] protectedBytes = ProtectedData.Protect(plain, Salt, DataProtectionScope.CurrentUser);
            key?.SetValue(RememberValueName, protectedBytes, RegistryValueKind.Binary);
        }
        catch
        {
            // Hatırlama opsiyonel; sessiz geç.
        }
    }

    private static byte[] Pbkdf2(string passphrase, byte[] salt, int iterations, int bytes) =>
        Rfc2898DeriveBytes.Pbkdf2(
            Encoding.UTF8.GetBytes(passphrase),
            salt,
            iterations,
            HashAlgorithmName.SHA256,
            bytes);
}
