/*
 * Runs two diagnostics jobs from a bound module: an event and minidump scan, and a quick stress
 * test. Each job shows its likely cause, summary and details, then records the outcome in the
 * module's history. A busy flag shared by both handlers lets only one job run at a time. Failures
 * show the exception message and are recorded as unsuccessful.
 */
using LandeBex.Modules.Diagnostics;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace LandeBex.Controls;

public sealed partial class DiagnosticsPanelControl : UserControl
{
    private DiagnosticsModule? _module;
    /// <summary>
    /// Only the clicked button is disabled, so a click on the other button during a run hits this
    /// flag and returns early.
    /// </summary>
    private bool _busy;

    public DiagnosticsPanelControl()
    {
        InitializeComponent();
        EventsTitle.Text = "Olaylar ve minidump";
        StressTitle.Text = "Hızlı stres testi";
        ScanButton.Content = "Olay / dump tara";
        StressButton.Content = "CPU / RAM / GPU stresini çalıştır";
    }

    /// <summary>
    /// Until this is called, both click handlers return without doing anything.
    /// </summary>
    public void Bind(DiagnosticsModule module) => _module = module;

    private async void ScanButton_Click(object sender, RoutedEventArgs e)
    {
        if (_module is null || _busy) return;
        _busy = true;
        ScanButton.IsEnabled = false;
        ScanButton.Content = "Taranıyor…";
        try
        {
            var r = await _module.Diagnostics.ScanEventsAndDumpsAsync(CancellationToken.None);
            EventsLikely.Text  = "Olası neden: " + r.LikelyCause;
            EventsSummary.Text = "Özet: "        + r.Summary;
            EventsDetails.Text = r.Details;
            // A completed scan is always recorded as successful, whatever cause it reports.
            _module.History.Record("diagnostics.events", "scan", true, r.LikelyCause, "Olaylar ve minidump");
        }
        catch (Exception ex)
        {
            // Only the summary is overwritten, so the cause and details from an earlier scan stay
            // on screen.
            EventsSummary.Text = ex.Message;
            _module.History.Record("diagnostics.events", "scan", false, ex.Message, "Olaylar ve minidump");
        }
        finally
        {
            // This runs even after an exception, so the buttons are never left locked.
            ScanButton.Content = "Olay / dump tara";
            ScanButton.IsEnabled = true;
            _busy = false;
        }
    }

    private async void StressButton_Click(object sender, RoutedEventArgs e)
    {
        if (_module is null || _busy) return;
        _busy = true;
        StressButton.IsEnabled = false;
        StressButton.Content = "Taranıyor…";
        try
        {
            // A Progress created on the UI thread posts its reports back to that thread, so this
            // callback can set the text directly.
            var progress = new Progress<string>(s => StressStatus.Text = s);
            var r = await _module.Diagnostics.RunQuickStressAsync(progress, CancellationToken.None);
            StressLikely.Text  = "Olası neden: " + r.LikelyCause;
            StressSummary.Text = "Özet: "        + r.Summary;
            StressDetails.Text = r.Details;
            StressStatus.Text  = "Tamamlandı";
            // Success follows the test's own health verdict, so a run that completes but is
            // unhealthy is recorded as failed.
            _module.History.Record("diagnostics.stress", "run", r.StressHealthy, r.LikelyCause, "Hızlı stres testi");
        }
        catch (Exception ex)
        {
            StressSummary.Text = ex.Message;
            _module.History.Record("diagnostics.stress", "run", false, ex.Message, "Hızlı stres testi");
        }
        finally
        {
            StressButton.Content = "CPU / RAM / GPU stresini çalıştır";
            StressButton.IsEnabled = true;
            _busy = false;
        }
    }
}
