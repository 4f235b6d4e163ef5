/*
 * Runs a health scan through the bound health module and shows the report: a summary line, a
 * system summary and one card per check item. Bind only stores the module; the work starts when
 * the Run button is clicked. _busy and a disabled button block a second scan while one is running.
 * The finally block always restores the button. Each item becomes a two-column card: title and
 * detail on the left, and a colored status badge on the right.
 */
using LandeBex.Modules.Health;
using LandeBex.Services;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace LandeBex.Controls;

public sealed partial class HealthCheckPanelControl : UserControl
{
    private HealthModule? _module;
    /// <summary>
    /// This flag is set for the whole length of a scan, so clicks during it are ignored.
    /// </summary>
    private bool _busy;

    public HealthCheckPanelControl()
    {
        InitializeComponent();
        RunButton.Content = "Kontrol Et";
        SysTitle.Text = "Sistem özeti";
        SysBody.Text = "—";
    }

    public void Bind(HealthModule module)
    {
        _module = module;
    }

    private async void RunButton_Click(object sender, RoutedEventArgs e)
    {
        // Clicks before Bind, or during a scan, return at once without touching the UI.
        if (_module is null || _busy) return;
        _busy = true;
        RunButton.IsEnabled = false;
        RunButton.Content = "Kontrol ediliyor…";
        try
        {
            var report = await _module.Health.RunAsync(CancellationToken.None);
            SummaryText.Text = report.Summary;
            SysBody.Text = report.SystemSummary;
            // Old rows are removed only after the scan succeeds, so a failed scan leaves the
            // earlier results visible.
            ItemsPanel.Children.Clear();
            foreach (var item in report.Items)
                ItemsPanel.Children.Add(CreateRow(item));
            _module.History.Record("health.scan", "run", true, report.Summary, "Sağlık Kontrolü");
        }
        catch (Exception ex)
        {
            // On failure only the summary text changes; the system summary and the rows keep their
            // earlier values.
            SummaryText.Text = ex.Message;
            _module.History.Record("health.scan", "run", false, ex.Message, "Sağlık Kontrolü");
        }
        finally
        {
            // These run on both success and failure, so the button never stays disabled.
            RunButton.Content = "Kontrol Et";
            RunButton.IsEnabled = true;
            _busy = false;
        }
    }

    private static Border CreateRow(HealthCheckItem item)
    {
        // Ok maps to green, Attention to orange, and any other status to gray; the badge's text
        // and border use this color.
        var color = item.Status switch
        {
            HealthStatus.Ok => ColorHelper.FromArgb(255, 34, 197, 94),
            HealthStatus.Attention => ColorHelper.FromArgb(255, 249, 115, 22),
            _ => ColorHelper.FromArgb(255, 156, 163, 175)
        };

        var grid = new Grid { ColumnSpacing = 12 };
        // The star column gives the text all the width left over, and the Auto column sizes to the
        // badge.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new Microsoft.UI.Xaml.GridLength(1, Microsoft.UI.Xaml.GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = Microsoft.UI.Xaml.GridLength.Auto });

        var stack = new StackPanel { Spacing = 2 };
        stack.Children.Add(new TextBlock { Text = item.Title, FontSize = 14, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold, Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 243, 244, 246)) });
        stack.Children.Add(new TextBlock { Text = item.Detail, FontSize = 12, TextWrapping = Microsoft.UI.Xaml.TextWrapping.Wrap, Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 156, 163, 175)) });
        grid.Children.Add(stack);

        var badge = new Border
        {
            Background = new SolidColorBrush(ColorHelper.FromArgb(40, color.R, color.G, color.B)),
            BorderBrush = new SolidColorBrush(color),
            BorderThickness = new Microsoft.UI.Xaml.Thickness(1),
            CornerRadius = new Microsoft.UI.Xaml.CornerRadius(4),
            Padding = new Microsoft.UI.Xaml.Thickness(10, 4, 10, 4),
            VerticalAlignment = VerticalAlignment.Center,
            Child = new TextBlock { Text = item.StatusLabel, FontSize = 12, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold, Foreground = new SolidColorBrush(color) }
        };
        // The badge goes in the second, Auto-width column, while the text stack stays in column 0
        // by default.
        Grid.SetColumn(badge, 1);
        grid.Children.Add(badge);

        return new Border
        {
            Background = new SolidColorBrush(ColorHelper.FromArgb(255, 30, 34, 41)),
            BorderBrush = new SolidColorBrush(ColorHelper.FromArgb(255, 42, 47, 56)),
            BorderThickness = new Microsoft.UI.Xaml.Thickness(1),
            CornerRadius = new Microsoft.UI.Xaml.CornerRadius(8),
            Padding = new Microsoft.UI.Xaml.Thickness(12, 10, 12, 10),
            Child = grid
        };
    }
}
