/*
 * Wraps one ITweak as an on/off row. RefreshState reads the current value from the tweak, Toggle
 * applies a new value and RestoreDefault resets it. Both writes refuse when the tweak is locked or
 * the process is not elevated. They record success or failure in the shared history and, when a
 * DesktopAppearanceModule was given, in that module too, then return null or a message.
 */
using LandeBex.Core;
using LandeBex.Modules.DesktopAppearance;
using LandeBex.Services;

namespace LandeBex.ViewModels;

public sealed class TweakViewModel
{
    public event Action? StateChanged;

    private readonly ITweak _tweak;
    /// <summary>
    /// Null for tweaks outside the desktop appearance page; each use is null-conditional.
    /// </summary>
    private readonly DesktopAppearanceModule? _desktopModule;

    public TweakViewModel(ITweak tweak, DesktopAppearanceModule? desktopModule = null)
    {
        _tweak = tweak;
        _desktopModule = desktopModule;
        RefreshState();
    }

    public string Id => _tweak.Id;
    public string Title => _tweak.Title;
    public string Description => _tweak.Description;
    public string IconGlyph => _tweak.IconGlyph;
    public bool IsEnabled { get; private set; }

    public bool IsToggleLocked => _tweak.IsToggleLocked;

    public string StatusLabel => IsEnabled ? "Etkin" : "Devre dışı";

    public void RefreshState()
    {
        try
        {
            IsEnabled = _tweak.ReadIsEnabled();
        }
        catch
        {
            // A read failure is shown as disabled.
            IsEnabled = false;
        }

        StateChanged?.Invoke();
    }

    public string? Toggle(bool newValue)
    {
        if (IsToggleLocked)
        {
            return "Windows Güvenliği / kritik sistem başlangıç öğeleri kapatılamaz.";
        }

        if (!ElevationService.IsRunningAsAdministrator())
        {
            // Returned without calling Apply, so the row keeps its current value.
            return "Uygulama yönetici olarak çalışmıyor. Kayıt defteri değişiklikleri başarısız olabilir.";
        }

        try
        {
            _tweak.Apply(newValue);
            // On success the requested value is taken as the new state without reading it back; on
            // failure RefreshState re-reads it, so the switch returns to the actual value.
            IsEnabled = newValue;
            _desktopModule?.RecordToggle(Id, newValue, true, null);
            AppServices.History.Record(Id, newValue ? "apply-on" : "apply-off", true, null, Title);
            StateChanged?.Invoke();
            return null;
        }
        catch (Exception ex)
        {
            _desktopModule?.RecordToggle(Id, newValue, false, ex.Message);
            AppServices.History.Record(Id, newValue ? "apply-on" : "apply-off", false, ex.Message, Title);
            RefreshState();
            return ex.Message;
        }
    }

    public string? RestoreDefault()
    {
        if (IsToggleLocked)
        {
            return "Windows Güvenliği / kritik sistem başlangıç öğeleri kapatılamaz.";
        }

        if (!ElevationService.IsRunningAsAdministrator())
        {
            return "Uygulama yönetici olarak çalışmıyor. Kayıt defteri değişiklikleri başarısız olabilir.";
        }

        try
        {
            _tweak.RestoreDefault();
            // Re-read because the default value is not known here.
            RefreshState();
            _desktopModule?.RecordRestore(Id, true, null);
            AppServices.History.Record(Id, "restore-default", true, null, Title);
            return null;
        }
        catch (Exception ex)
        {
            _desktopModule?.RecordRestore(Id, false, ex.Message);
            AppServices.History.Record(Id, "restore-default", false, ex.Message, Title);
            RefreshState();
            return ex.Message;
        }
    }
}
