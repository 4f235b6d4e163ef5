/*
 * Writes custom support branding into the machine-wide OEMInformation keys, in both the native and
 * WOW6432Node views, and into the SystemInformation product name, then reads back whether it is
 * all in place. Enabling removes SupportHours, SupportProvider and Logo before writing four
 * strings. Disabling clears the OEM values in both views and rebuilds SystemManufacturer and
 * SystemProductName from the WMI Win32_BaseBoard class. All writes go to HKLM.
 */
using Microsoft.Win32;
using LandeBex.Core;
using LandeBex.Services;

namespace LandeBex.Modules.DesktopAppearance;

/// <summary>
/// "OEM Support" paneli: Windows Destek sayfasında üretici / ürün satırları.
/// </summary>
internal sealed class OemBrandingTweak : TweakBase
{
    /// <summary>
    /// Both OEM paths receive the same values so the 32-bit and 64-bit registry views agree, but
    /// ReadIsEnabled checks only the native one.
    /// </summary>
    internal const string OemInfoPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\OEMInformation";
    internal const string OemInfoPathWow = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\OEMInformation";
    internal const string SystemInfoPath = @"SYSTEM\CurrentControlSet\Control\SystemInformation";

    public OemBrandingTweak(RegistryPolicyService registry, ExplorerRestartService explorer)
        : base(registry, explorer)
    {
    }

    public override string Id => "desktop.oem-deniz-kaya";

    public override string Title => "Destek paneli (OEM + WhatsApp)";

    public override string Description =>
        "Tek tık: Windows Destek’e SELLETIX yazısı, telefon (Deniz KAYA) ve WhatsApp yazar.";

    public override string IconGlyph => "\uE897";

    public override bool RequiresExplorerRestart => false;

    /// <summary>
    /// Reports on only when every check passes. Manufacturer, Model and SystemProductName must hold
    /// the exact branding sentence, and the phone and URL must match exactly with case-sensitive
    /// ordinal comparison. SupportHours must be absent, unreadable or blank, and Manufacturer must
    /// not contain Optimizer.
    /// </summary>
    public override bool ReadIsEnabled()
    {
        var model = Registry.ReadString(RegistryHive.LocalMachine, OemInfoPath, "Model");
        var phone = Registry.ReadString(RegistryHive.LocalMachine, OemInfoPath, "SupportPhone");
        var supportUrl = Registry.ReadString(RegistryHive.LocalMachine, OemInfoPath, "SupportURL");
        var product = Registry.ReadString(RegistryHive.LocalMachine, SystemInfoPath, "SystemProductName");
        var manufacturer = Registry.ReadString(RegistryHive.LocalMachine, OemInfoPath, "Manufacturer");
        var hours = Registry.ReadString(RegistryHive.LocalMachine, OemInfoPath, "SupportHours");

        bool manufacturerOk = manufacturer.Success && !manufacturer.ValueMissing
            && string.Equals(manufacturer.Value, "Bu sistem SELLETIX tarafından özelleştirilmiş ve optimize edilmiştir.", StringComparison.Ordinal);
        bool modelOk = model.Success && !model.ValueMissing
            && string.Equals(model.Value, "Bu sistem SELLETIX tarafından özelleştirilmiş ve optimize edilmiştir.", StringComparison.Ordinal);
        bool productOk = product.Success && !product.ValueMissing
            && string.Equals(product.Value, "Bu sistem SELLETIX tarafından özelleştirilmiş ve optimize edilmiştir.", StringComparison.Ordinal);
        bool phoneOk = phone.Success && !phone.ValueMissing
            && string.Equals(phone.Value, "+90 555 000 00 00 (Deniz KAYA)", StringComparison.Ordinal);
        bool urlOk = supportUrl.Success && !supportUrl.ValueMissing
            && string.Equals(supportUrl.Value, "https://wa.me/905550000000", StringComparison.Ordinal);
        // An unreadable SupportHours also counts as clear, consistent with WriteOem deleting it.
        bool hoursClear = !hours.Success || hours.ValueMissing ||
                          string.IsNullOrWhiteSpace(hours.Value);

        // The null-forgiving operator is reached only after manufacturerOk, which already requires
        // a present value.
        return manufacturerOk && modelOk && productOk && phoneOk && urlOk && hoursClear
            && !manufacturer.Value!.Contains("Optimizer", StringComparison.OrdinalIgnoreCase);
    }

    public override void Apply(bool enabled)
    {
        // The enable path returns early, so none of the clearing below runs after a write.
        if (enabled)
        {
            WriteOem(OemInfoPath);
            WriteOem(OemInfoPathWow);
            Registry.WriteString(
                RegistryHive.LocalMachine,
                SystemInfoPath,
                "SystemProductName",
                "Bu sistem SELLETIX tarafından özelleştirilmiş ve optimize edilmiştir.");
            return;
        }

        ClearOem(OemInfoPath);
        ClearOem(OemInfoPathWow);
        // Disabling rebuilds SystemManufacturer and SystemProductName from the baseboard instead
        // of deleting them; where the baseboard gives no product, the branding text is deleted.
        RestoreSystemManufacturerFromSmbios();
        // This runs after the baseboard restore, so the branding text survives to be deleted here
        // only when that step did not overwrite it, such as when no baseboard manufacturer passed
        // the filter or the Product query returned null.
        if (Registry.ReadString(RegistryHive.LocalMachine, SystemInfoPath, "SystemProductName").Value
            == "Bu sistem SELLETIX tarafından özelleştirilmiş ve optimize edilmiştir.")
        {
            Registry.DeleteValue(RegistryHive.LocalMachine, SystemInfoPath, "SystemProductName");
        }
    }

    /// <summary>
    /// Removes the three optional OEM values first, then writes the four strings that ReadIsEnabled
    /// checks.
    /// </summary>
    private void WriteOem(string oemPath)
    {
        Registry.DeleteValue(RegistryHive.LocalMachine, oemPath, "SupportHours");
        Registry.DeleteValue(RegistryHive.LocalMachine, oemPath, "SupportProvider");
        Registry.DeleteValue(RegistryHive.LocalMachine, oemPath, "Logo");

        Registry.WriteString(RegistryHive.LocalMachine, oemPath, "Manufacturer", "Bu sistem SELLETIX tarafından özelleştirilmiş ve optimize edilmiştir.");
        Registry.WriteString(RegistryHive.LocalMachine, oemPath, "Model", "Bu sistem SELLETIX tarafından özelleştirilmiş ve optimize edilmiştir.");
        Registry.WriteString(RegistryHive.LocalMachine, oemPath, "SupportPhone", "+90 555 000 00 00 (Deniz KAYA)");
        Registry.WriteString(RegistryHive.LocalMachine, oemPath, "SupportURL", "https://wa.me/905550000000");
    }

    /// <summary>
    /// Deletes all seven OEM values that WriteOem writes or deletes, in the given path.
    /// </summary>
    private void ClearOem(string oemPath)
    {
        foreach (var name in new[] { "Model", "SupportPhone", "SupportURL", "Manufacturer", "SupportHours", "SupportProvider", "Logo" })
            Registry.DeleteValue(RegistryHive.LocalMachine, oemPath, name);
    }

    public override void RestoreDefault() => Apply(false);

    /// <summary>
    /// Takes the first baseboard row whose trimmed Manufacturer is non-blank and contains neither
    /// filtered word, writes it to SystemManufacturer, then sets the product and stops. Any WMI or
    /// registry exception is swallowed, leaving the remaining values as they were.
    /// </summary>
    private void RestoreSystemManufacturerFromSmbios(string? productName = null)
    {
        try
        {
            using var searcher = new System.Management.ManagementObjectSearcher(
                "SELECT Manufacturer FROM Win32_BaseBoard");
            foreach (System.Management.ManagementObject obj in searcher.Get())
            {
                var maker = (obj["Manufacturer"] as string)?.Trim();
                if (string.IsNullOrWhiteSpace(maker) ||
                    maker.Contains("Optimizer", StringComparison.OrdinalIgnoreCase) ||
                    maker.Contains("Deniz", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                Registry.WriteString(RegistryHive.LocalMachine, SystemInfoPath,
                    "SystemManufacturer", maker);
                // With no productName given, the baseboard Product is used; if that query returns
                // null, SystemProductName is left for Apply to clear.
                if (productName is null)
                {
                    if (QueryBaseBoardProduct() is { } product)
                    {
                        Registry.WriteString(RegistryHive.LocalMachine, SystemInfoPath,
                            "SystemProductName", product);
                    }
                }
                else
                {
                    Registry.WriteString(RegistryHive.LocalMachine, SystemInfoPath,
                        "SystemProductName", productName);
                }

                return;
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Returns the trimmed Product of the first Win32_BaseBoard row, or null when there is no row,
    /// the property is not a string, or the query throws. A blank product comes back as an empty
    /// string, not null.
    /// </summary>
    private static string? QueryBaseBoardProduct()
    {
        try
        {
            using var searcher = new System.Management.ManagementObjectSearcher(
                "SELECT Product FROM Win32_BaseBoard");
            foreach (System.Management.ManagementObject obj in searcher.Get())
                return (obj["Product"] as string)?.Trim();
        }
        catch
        {
        }

        return null;
    }
}
