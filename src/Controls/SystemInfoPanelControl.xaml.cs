/*
 * Shows a live system overview by capturing a snapshot from SystemInfoService once on load and
 * then every two seconds. Each snapshot fills four usage bars and their text and rebuilds a
 * two-column list of hardware and network details. The timer is the only state shared by the load
 * and unload handlers. Unloading stops the timer and drops it, so polling ends while the control
 * is out of the visual tree.
 */
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using LandeBex.Services;

namespace LandeBex.Controls;

public sealed partial class SystemInfoPanelControl : UserControl
{
    /// <summary>
    /// One service instance serves every refresh for the control's whole lifetime.
    /// </summary>
    private readonly SystemInfoService _service = new();
    private DispatcherTimer? _timer;

    public SystemInfoPanelControl()
    {
        InitializeComponent();
        TitleText.Text = "Sistem Genel Bakış";
        SubtitleText.Text = "Donanım, işletim sistemi ve canlı kullanım";
        ActiveBadge.Text = "Sistem aktif";
        CpuUsageLabel.Text = "İşlemci";
        RamUsageLabel.Text = "RAM";
        GpuUsageLabel.Text = "GPU";
        DiskUsageLabel.Text = "Disk";
        // Polling is tied to Loaded and Unloaded rather than the constructor, so it runs only
        // while the control is in the visual tree.
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Refresh runs once before the timer starts, so values appear at once instead of after the
        // first two-second interval.
        Refresh();
        _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
        _timer.Tick += (_, _) => Refresh();
        _timer.Start();
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        if (_timer is not null)
        {
            _timer.Stop();
            // Setting the field to null lets a later Loaded create a fresh timer.
            _timer = null;
        }
    }

    private void Refresh()
    {
        var snapshot = _service.Capture();
        CpuBar.Value = snapshot.CpuPercent;
        RamBar.Value = snapshot.RamPercent;
        GpuBar.Value = snapshot.GpuPercent;
        DiskBar.Value = snapshot.DiskPercent;
        CpuUsageValue.Text = $"{snapshot.CpuPercent:0}%";
        RamUsageValue.Text = $"{snapshot.RamPercent:0}%";
        // The bar still gets the raw value, but the text shows a dash for zero or negative GPU
        // usage. For example, 0 shows "—", while 37.6 shows "38%" because the "0" format rounds.
        GpuUsageValue.Text = snapshot.GpuPercent <= 0 ? "—" : $"{snapshot.GpuPercent:0}%";
        DiskUsageValue.Text = $"{snapshot.DiskPercent:0}%";

        // Clearing first stops the list from gaining another full set of rows on every tick.
        SpecList.Children.Clear();
        AddRow("İşlemci", snapshot.Cpu);
        AddRow("Ekran kartı", snapshot.Gpu);
        AddRow("Bellek", snapshot.Ram);
        AddRow("Anakart", snapshot.Motherboard);
        AddRow("İşletim sistemi", snapshot.Os);
        // The OEM row is skipped only when the value exactly matches this placeholder text under
        // ordinal comparison, so a different casing still shows the row.
        if (!string.Equals(snapshot.Oem, "Bilinmiyor", StringComparison.Ordinal))
            AddRow("OEM / yapılandırma", snapshot.Oem);
        AddRow("Monitör", snapshot.Monitor);
        AddRow("Yerel IP", snapshot.LocalIp);
        AddRow("Ağ bağlantısı", snapshot.LinkSpeed);
    }

    private void AddRow(string label, string value)
    {
        // The fixed 170-pixel label column lines labels up across rows, while the star column
        // gives the value the remaining width to wrap in.
        var grid = new Grid { ColumnSpacing = 16 };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(170) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.Children.Add(new TextBlock
        {
            Text = label,
            FontSize = 13,
            Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 156, 163, 175)),
            VerticalAlignment = VerticalAlignment.Center
        });
        var valueBlock = new TextBlock
        {
            Text = value,
            FontSize = 14,
            FontWeight = FontWeights.SemiBold,
            Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 248, 250, 252)),
            TextWrapping = TextWrapping.Wrap,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(valueBlock, 1);
        grid.Children.Add(valueBlock);
        SpecList.Children.Add(grid);
    }
}
