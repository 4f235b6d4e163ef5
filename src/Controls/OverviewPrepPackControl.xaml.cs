/*
 * Hosts a checklist of prep steps from a bound view model, building one row per visible item and
 * keeping rows and items in sync in both directions. Bind subscribes to the model's StateChanged
 * event, rebuilds the rows, then paints the current state. Later state changes are moved onto the
 * UI thread before repainting. Each row's checkbox and result label are stored in two dictionaries
 * keyed by item Id, so repainting and the pre-run sync look rows up by Id. Run and undo await the
 * model and show any returned error message in a dialog.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using LandeBex.ViewModels;

namespace LandeBex.Controls;

public sealed partial class OverviewPrepPackControl : UserControl
{
    /// <summary>
    /// Null until Bind is called; every handler returns early while it is null.
    /// </summary>
    private OverviewPrepPackViewModel? _viewModel;
    /// <summary>
    /// Keyed by item Id with ordinal comparison; a duplicate Id overwrites the earlier entry, so
    /// only the last row with that Id gets updated.
    /// </summary>
    private readonly Dictionary<string, CheckBox> _checkBoxes = new(StringComparer.Ordinal);
    private readonly Dictionary<string, TextBlock> _resultLabels = new(StringComparer.Ordinal);

    public OverviewPrepPackControl()
    {
        InitializeComponent();
        IntroText.Text = "İstediğiniz adımları işaretleyin, ardından “Format sonrası hazırla”ya basın. Adımlar sırayla çalışır; biri başarısız olsa da devam edilir.";
    }

    public void Bind(OverviewPrepPackViewModel viewModel)
    {
        // Unsubscribing the previous model stops a replaced model from still driving this
        // control's repaint.
        if (_viewModel != null)
            _viewModel.StateChanged -= OnStateChanged;

        _viewModel = viewModel;
        _viewModel.StateChanged += OnStateChanged;

        // Rows must exist before ApplyStateToUi runs, since it only touches items found in the
        // dictionaries.
        BuildChecklistUi();
        ApplyStateToUi();
    }

    private void BuildChecklistUi()
    {
        ChecklistPanel.Children.Clear();
        ProgramsPanel.Children.Clear();
        // Clearing the maps together with the panels keeps rows from an earlier bind out of later
        // updates.
        _checkBoxes.Clear();
        _resultLabels.Clear();

        if (_viewModel == null) return;

        // Hidden items get no row and no dictionary entry, so ApplyStateToUi and the run sync skip
        // them; program-pick items go to their own panel.
        foreach (var item in _viewModel.Checklist.Where(c => c.IsVisible))
        {
            var row = CreateRow(item);
            if (item.IsProgramPick)
                ProgramsPanel.Children.Add(row);
            else
                ChecklistPanel.Children.Add(row);
        }
    }

    private Grid CreateRow(PrepChecklistItem item)
    {
        var grid = new Grid
        {
            ColumnSpacing = 10,
        };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var check = new CheckBox
        {
            IsChecked = item.IsChecked,
            IsEnabled = item.IsEnabled,
            Content = BuildCheckContent(item),
        };
        // Toggles write straight back into the item; when ApplyStateToUi sets IsChecked, these
        // also fire and simply write the same value back.
        check.Checked += (_, _) => item.IsChecked = true;
        check.Unchecked += (_, _) => item.IsChecked = false;
        Grid.SetColumn(check, 0);
        grid.Children.Add(check);
        _checkBoxes[item.Id] = check;

        // Text and colour are filled in later by ApplyStateToUi, not here.
        var result = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            FontSize = 12,
            FontWeight = Microsoft.UI.Text.FontWeights.SemiBold,
            Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.ColorHelper.FromArgb(255, 107, 114, 128)),
        };
        Grid.SetColumn(result, 1);
        grid.Children.Add(result);
        _resultLabels[item.Id] = result;

        return grid;
    }

    private static StackPanel BuildCheckContent(PrepChecklistItem item)
    {
        var panel = new StackPanel { Spacing = 2 };
        panel.Children.Add(new TextBlock
        {
            Text = item.Title,
            FontSize = 14,
            FontWeight = Microsoft.UI.Text.FontWeights.SemiBold,
            Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.ColorHelper.FromArgb(255, 243, 244, 246)),
        });
        // The description line is added only when it has non-whitespace text, so otherwise the row
        // shows the title alone.
        if (!string.IsNullOrWhiteSpace(item.Description))
        {
            panel.Children.Add(new TextBlock
            {
                Text = item.Description,
                FontSize = 12,
                TextWrapping = TextWrapping.Wrap,
                Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.ColorHelper.FromArgb(255, 156, 163, 175)),
            });
        }
        return panel;
    }

    private void OnStateChanged()
    {
        // StateChanged may be raised off the UI thread, where touching controls would fail, so in
        // that case the repaint is queued on the control's dispatcher.
        if (DispatcherQueue.HasThreadAccess)
            ApplyStateToUi();
        else
            DispatcherQueue.TryEnqueue(ApplyStateToUi);
    }

    private void ApplyStateToUi()
    {
        if (_viewModel == null) return;

        RunButton.Content = _viewModel.ButtonLabel;
        RunButton.IsEnabled = !_viewModel.IsBusy;

        UndoButton.Content = _viewModel.UndoButtonLabel;
        UndoButton.IsEnabled = !_viewModel.IsBusy && _viewModel.CanUndo;
        UndoButton.Visibility = Visibility.Visible;

        StatusText.Text = _viewModel.StatusLabel;
        // The bar animates only while busy and without a measurable percentage; otherwise it shows
        // Value.
        OverallProgress.IsIndeterminate = !_viewModel.ProgressIsDeterminate && _viewModel.IsBusy;
        if (_viewModel.ProgressIsDeterminate)
        {
            OverallProgress.Value = _viewModel.ProgressPercent;
            // The fallback formats the percent with no decimals after a literal "%", e.g. 42.6
            // becomes "%43".
            PercentText.Text = string.IsNullOrWhiteSpace(_viewModel.ProgressPercentLabel)
                ? $"%{_viewModel.ProgressPercent:0}"
                : _viewModel.ProgressPercentLabel;
        }
        else
        {
            PercentText.Text = _viewModel.IsBusy ? "…" : "%0";
        }

        if (!string.IsNullOrWhiteSpace(_viewModel.SummaryText))
        {
            SummaryText.Text = _viewModel.SummaryText;
            SummaryText.Visibility = Visibility.Visible;
        }
        else
        {
            SummaryText.Visibility = Visibility.Collapsed;
        }

        foreach (var item in _viewModel.Checklist)
        {
            if (_checkBoxes.TryGetValue(item.Id, out var cb))
            {
                cb.IsEnabled = item.IsEnabled;
                // Comparing first avoids raising Checked or Unchecked when nothing changed.
                if (cb.IsChecked != item.IsChecked)
                    cb.IsChecked = item.IsChecked;
            }

            if (_resultLabels.TryGetValue(item.Id, out var result))
            {
                result.Text = item.ResultLabel;
                // Each listed state gets its own colour; any other state falls back to the colour
                // used when the row is built.
                result.Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(item.State switch
                {
                    PrepStepState.Succeeded => Microsoft.UI.ColorHelper.FromArgb(255, 34, 197, 94),
                    PrepStepState.Failed => Microsoft.UI.ColorHelper.FromArgb(255, 239, 68, 68),
                    PrepStepState.Running => Microsoft.UI.ColorHelper.FromArgb(255, 59, 130, 246),
                    PrepStepState.Skipped => Microsoft.UI.ColorHelper.FromArgb(255, 156, 163, 175),
                    _ => Microsoft.UI.ColorHelper.FromArgb(255, 107, 114, 128),
                });
            }
        }
    }

    private async void RunButton_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel == null) return;

        // Sync checkbox state before run
        foreach (var item in _viewModel.Checklist)
        {
            // Both unchecked and indeterminate (null) count as not checked.
            if (_checkBoxes.TryGetValue(item.Id, out var cb))
                item.IsChecked = cb.IsChecked == true;
        }

        // RunAsync yields an error message or null; a message is shown only after the run has
        // finished.
        var error = await _viewModel.RunAsync();
        if (error != null)
            await ShowErrorAsync(error);
    }

    private async void UndoButton_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel == null) return;

        var error = await _viewModel.UndoAsync();
        if (error != null)
            await ShowErrorAsync(error);
    }

    /// <summary>
    /// XamlRoot comes from this control so the dialog opens in the same window; a WinUI
    /// ContentDialog needs it set before ShowAsync.
    /// </summary>
    private async Task ShowErrorAsync(string error)
    {
        var dialog = new ContentDialog
        {
            Title = "Hata",
            Content = error,
            CloseButtonText = "Tamam",
            XamlRoot = XamlRoot,
        };
        try
        {
            await dialog.ShowAsync();
        }
        catch (System.Runtime.InteropServices.COMException)
        {
            // Only one dialog may be open at a time: while another is shown, this message is
            // dropped rather than let the exception end the app.
        }
    }
}
