/*
 * Runs on-demand system tool scans from four buttons, each passing its own work through one shared
 * RunAsync. RunAsync calls the bound module's Tools, shows the result text and records the outcome
 * in the module's History. Bind must be called first, and until then clicks do nothing. A single
 * busy flag covers all four buttons, so while one scan runs, clicks on any of them are ignored.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using LandeBex.Modules.SystemTools;
using LandeBex.Services;

namespace LandeBex.Controls;

public sealed partial class SystemToolsPanelControl : UserControl
{
    private SystemToolsModule? _module;
    /// <summary>
    /// True while any scan is running, and shared across all four buttons.
    /// </summary>
    private bool _busy;

    public SystemToolsPanelControl()
    {
        InitializeComponent();
        RuntimeTitle.Text = "Runtime Checker";
        UnknownTitle.Text = "Bilinmeyen cihazlar";
        DriversTitle.Text = "Sürücü envanteri";
        BootTitle.Text = "Açılış / çalışma süresi";
        RuntimeButton.Content = "Runtimeleri tara";
        UnknownButton.Content = "Bilinmeyen cihazları tara";
        DriversButton.Content = "Sürücüleri listele";
        BootButton.Content = "Yenile";
        RuntimeBody.Text = "—";
        UnknownBody.Text = "—";
        DriversBody.Text = "—";
        BootBody.Text = "—";
    }

    public void Bind(SystemToolsModule module) => _module = module;

    /// <summary>
    /// The handler is async void to fit the event signature, and RunAsync catches exceptions thrown
    /// by the work.
    /// </summary>
    private async void RuntimeButton_Click(object sender, RoutedEventArgs e)
        => await RunAsync(RuntimeButton, "Runtimeleri tara", RuntimeBody, "tools.runtime", m => m.Tools.ScanRuntimesAsync());

    private async void UnknownButton_Click(object sender, RoutedEventArgs e)
        => await RunAsync(UnknownButton, "Bilinmeyen cihazları tara", UnknownBody, "tools.unknown-devices", m => m.Tools.ScanUnknownDevicesAsync());

    private async void DriversButton_Click(object sender, RoutedEventArgs e)
        => await RunAsync(DriversButton, "Sürücüleri listele", DriversBody, "tools.drivers", m => m.Tools.ScanDriversAsync());

    private async void BootButton_Click(object sender, RoutedEventArgs e)
        => await RunAsync(BootButton, "Yenile", BootBody, "tools.boot", m => m.Tools.ReadBootInfoAsync());

    private async Task RunAsync(Button button, string idleLabel, TextBlock body, string historyId,
        Func<SystemToolsModule, Task<SystemToolsSectionResult>> work)
    {
        // Returns with no feedback when no module is bound or another scan is still running.
        if (_module is null || _busy)
            return;
        _busy = true;
        button.IsEnabled = false;
        button.Content = "Çalışıyor…";
        try
        {
            var result = await work(_module);
            body.Text = result.Body;
            // The text turns orange when the result flags attention and grey otherwise.
            body.Foreground = new SolidColorBrush(result.HasAttention
                ? ColorHelper.FromArgb(255, 249, 115, 22)
                : ColorHelper.FromArgb(255, 156, 163, 175));
            _module.History.Record(historyId, "scan", true, result.HasAttention ? "attention" : "ok", result.Title);
        }
        catch (Exception ex)
        {
            body.Text = ex.Message;
            body.Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 239, 68, 68));
            // Failures are recorded as unsuccessful with the exception message, and the button's
            // idle label stands in for a result title.
            _module.History.Record(historyId, "scan", false, ex.Message, idleLabel);
        }
        finally
        {
            // The finally block restores the button and clears the flag even after a failure, so
            // the buttons are never left blocked.
            button.Content = idleLabel;
            button.IsEnabled = true;
            _busy = false;
        }
    }
}
