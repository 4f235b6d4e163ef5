/*
 * Lets the user see the primary display's current mode, pick one of its supported refresh rates,
 * apply it through DisplayRefreshService, and then switch back to the rate that was in effect
 * before the last apply. Reload finds the device name, fills the combo with "N Hz" strings and
 * selects the current rate. Apply and undo both use the _deviceName that Reload sets, and Reload
 * runs on Loaded. Apply reads the number back out of the selected label and keeps the pre-apply
 * rate for undo. Each apply and each successful undo is recorded in the shared history.
 */
using LandeBex.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace LandeBex.Controls;

public sealed partial class MonitorHzPanelControl : UserControl
{
    /// <summary>
    /// Rate read just before the last successful apply. It is null when there is nothing to undo
    /// and is cleared after an undo, so only one level of undo exists.
    /// </summary>
    private int? _previousHz;

    public MonitorHzPanelControl()
    {
        InitializeComponent();
        TitleText.Text = "Monitör yenileme hızı (Hz)";
        DescText.Text =
            "Geçerli çözünürlükte desteklenen Hz değerlerini listeler ve seçiminizi uygular. Yalnızca kontrol değil — gerçekten değiştirir.";
        RefreshButton.Content = "Yenile";
        ApplyButton.Content = "Hz uygula";
        UndoButton.Content = "Önceki Hz’e dön";
        Loaded += (_, _) => Reload();
    }

    private readonly DisplayRefreshService _display = new DisplayRefreshService();
    private string _deviceName = "";

    private void Reload()
    {
        try
        {
            var primary = _display.ListDisplayDevices().FirstOrDefault(d => d.IsPrimary);
            _deviceName = primary.DeviceName;
            // If the primary entry has an empty name, ask the service for the primary device name
            // directly.
            if (string.IsNullOrWhiteSpace(_deviceName))
                _deviceName = _display.GetPrimaryDeviceName();
            var current = _display.GetCurrentMode(_deviceName);
            CurrentText.Text = $"Şu an: {current.Width}×{current.Height} @ {current.RefreshHz} Hz";
            var friendly = primary.FriendlyName;
            if (string.IsNullOrWhiteSpace(friendly))
                friendly = _deviceName;
            DeviceText.Text = $"Ekran: {friendly}";
            var rates = _display.ListSupportedRefreshRates(_deviceName);
            HzCombo.Items.Clear();
            foreach (var hz in rates)
                HzCombo.Items.Add($"{hz} Hz");
            // Pairs each rate with its index. When no rate matches, FirstOrDefault gives (0, 0),
            // so the next check falls back to index 0. For example, with rates [60, 144] and a
            // current rate of 75, the combo shows 60 Hz.
            var selected = rates.Select((hz, i) => (hz, i)).FirstOrDefault(t => t.hz == current.RefreshHz);
            if (rates.Count > 0)
                HzCombo.SelectedIndex = selected.hz == current.RefreshHz ? selected.i : 0;
            StatusText.Text = rates.Count == 0
                ? "Desteklenen Hz bulunamadı."
                : $"{rates.Count} desteklenen Hz";
        }
        catch (Exception ex)
        {
            StatusText.Text = ex.Message;
        }
    }

    private void RefreshButton_Click(object sender, RoutedEventArgs e) => Reload();

    private void ApplyButton_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            if (HzCombo.SelectedItem is not string label)
            {
                StatusText.Text = "Önce bir Hz değeri seçin.";
                return;
            }

            // Keeps only the digit characters, so "144 Hz" becomes "144". A label with no digits
            // gives an empty string, which TryParse rejects.
            var digits = new string(label.Where(char.IsDigit).ToArray());
            if (!int.TryParse(digits, out var hz))
            {
                StatusText.Text = "Önce bir Hz değeri seçin.";
                return;
            }

            // Undo should target the rate actually in effect, not the one shown in the combo, so
            // it is read here before applying.
            var before = _display.GetCurrentMode(_deviceName).RefreshHz;
            _display.ApplyRefreshRate(hz, _deviceName);
            // Set only after ApplyRefreshRate returns. If it throws, the earlier undo target and
            // button state stay as they were.
            _previousHz = before;
            UndoButton.IsEnabled = _previousHz is int prev && prev != hz;
            AppServices.History.Record("display.refresh-hz", "apply", true, $"{hz} Hz", "Monitör yenileme hızı (Hz)");
            // Reload overwrites StatusText, so the success message is written after it.
            Reload();
            StatusText.Text = $"Yenileme hızı {hz} Hz olarak ayarlandı.";
        }
        catch (Exception ex)
        {
            AppServices.History.Record("display.refresh-hz", "apply", false, ex.Message, "Monitör yenileme hızı (Hz)");
            StatusText.Text = ex.Message;
        }
    }

    private void UndoButton_Click(object sender, RoutedEventArgs e)
    {
        // With no stored rate, the undo does nothing.
        if (_previousHz is not int hz) return;
        try
        {
            _display.ApplyRefreshRate(hz, _deviceName);
            AppServices.History.Record("display.refresh-hz", "undo", true, $"{hz} Hz", "Monitör yenileme hızı (Hz)");
            _previousHz = null;
            UndoButton.IsEnabled = false;
            Reload();
            StatusText.Text = $"Yenileme hızı {hz} Hz olarak ayarlandı.";
        }
        catch (Exception ex)
        {
            StatusText.Text = ex.Message;
        }
    }
}
