/*
 * Shows the history records of the bound module as cards and redraws them whenever its history
 * raises Changed. Bind swaps the subscription from any earlier module to the new one, then draws
 * right away. Changes that arrive off the UI thread are queued onto the dispatcher before the list
 * is rebuilt. Each card shows the time, success or failure, a title, the action and an optional
 * detail.
 */
using LandeBex.Core;
using LandeBex.Modules.History;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace LandeBex.Controls;

public sealed partial class HistoryPanelControl : UserControl
{
    private HistoryModule? _module;

    public HistoryPanelControl()
    {
        InitializeComponent();
        ClearButton.Content = "Geçmişi temizle";
    }

    public void Bind(HistoryModule module)
    {
        // Unsubscribing the earlier module keeps a rebind from leaving a stale handler that would
        // redraw from the old history.
        if (_module is not null)
            _module.History.Changed -= OnChanged;
        _module = module;
        _module.History.Changed += OnChanged;
        Refresh();
    }

    private void OnChanged()
    {
        // Changed may fire off the UI thread; Refresh changes UI elements, so in that case it is
        // queued onto this control's dispatcher.
        if (DispatcherQueue.HasThreadAccess)
            Refresh();
        else
            DispatcherQueue.TryEnqueue(Refresh);
    }

    private void Refresh()
    {
        // The list is cleared before the null check, so an unbound control shows an empty list.
        ListPanel.Children.Clear();
        if (_module is null)
            return;

        var items = _module.History.GetRecords();
        if (items.Count == 0)
        {
            ListPanel.Children.Add(new TextBlock
            {
                Text = "Henüz kayıt yok.",
                Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 156, 163, 175))
            });
            return;
        }

        // At most 200 cards are drawn, taken from the front of the list in the order GetRecords
        // returns.
        foreach (var record in items.Take(200))
            ListPanel.Children.Add(CreateCard(record));
    }

    private static Border CreateCard(OperationRecord r)
    {
        // When the record has a blank Title, its TweakId is shown instead.
        var title = string.IsNullOrWhiteSpace(r.Title) ? r.TweakId : r.Title;
        var status = r.Success ? "Başarılı" : "Başarısız";
        var statusColor = r.Success
            ? ColorHelper.FromArgb(255, 34, 197, 94)
            : ColorHelper.FromArgb(255, 239, 68, 68);

        var stack = new StackPanel { Spacing = 2 };
        stack.Children.Add(new TextBlock
        {
            Text = $"{r.Timestamp:g}  ·  {status}",
            FontSize = 11,
            Foreground = new SolidColorBrush(statusColor)
        });
        stack.Children.Add(new TextBlock
        {
            Text = $"{title} — {r.Action}",
            FontSize = 14,
            FontWeight = Microsoft.UI.Text.FontWeights.SemiBold,
            Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 243, 244, 246))
        });
        // The detail line is only added when it has visible text, so cards without detail are
        // shorter.
        if (!string.IsNullOrWhiteSpace(r.Detail))
        {
            stack.Children.Add(new TextBlock
            {
                Text = r.Detail,
                FontSize = 12,
                TextWrapping = Microsoft.UI.Xaml.TextWrapping.Wrap,
                Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 156, 163, 175))
            });
        }

        return new Border
        {
            Background = new SolidColorBrush(ColorHelper.FromArgb(255, 30, 34, 41)),
            BorderBrush = new SolidColorBrush(ColorHelper.FromArgb(255, 42, 47, 56)),
            BorderThickness = new Microsoft.UI.Xaml.Thickness(1),
            CornerRadius = new Microsoft.UI.Xaml.CornerRadius(8),
            Padding = new Microsoft.UI.Xaml.Thickness(14, 10, 14, 10),
            Child = stack
        };
    }

    private void ClearButton_Click(object sender, RoutedEventArgs e)
    {
        // Before Bind this does nothing; the list redraws only if clearing raises Changed.
        _module?.History.Clear();
    }
}
