/*
 * Shows one program pack's card and keeps it in step with a ProgramPackViewModel, the same way the
 * single-program card does. Bind moves the StateChanged subscription to the new model and
 * repaints, events are moved onto the UI thread, and the install and undo clicks show any returned
 * error in a dialog.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using LandeBex.ViewModels;

namespace LandeBex.Controls;

/// <summary>Programlar sayfasındaki bir "program seti" paketinin kartı.</summary>
public sealed partial class ProgramPackCardControl : UserControl
{
    private ProgramPackViewModel? _viewModel;

    public ProgramPackCardControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Id of the bound pack; null before the first Bind.
    /// </summary>
    public string? BoundId => _viewModel?.Id;

    public void Bind(ProgramPackViewModel viewModel)
    {
        if (_viewModel is not null)
        {
            _viewModel.StateChanged -= OnStateChanged;
        }

        _viewModel = viewModel;
        _viewModel.StateChanged += OnStateChanged;
        Apply();
    }

    private void OnStateChanged()
    {
        if (DispatcherQueue.HasThreadAccess)
        {
            Apply();
        }
        else
        {
            DispatcherQueue.TryEnqueue(Apply);
        }
    }

    private void Apply()
    {
        if (_viewModel is null)
        {
            return;
        }

        TitleText.Text = _viewModel.Title;
        // When the pack has no description, or only whitespace, the second line falls back to the
        // items label.
        DescText.Text = string.IsNullOrWhiteSpace(_viewModel.Description) ? _viewModel.ItemsLabel : _viewModel.Description;
        StatusText.Text = _viewModel.StatusLabel;
        IconGlyph.Glyph = _viewModel.IconGlyph;

        InstallButton.Content = _viewModel.ButtonLabel;
        // The install button is disabled only while busy; the model supplies no separate enabled
        // flag here.
        InstallButton.IsEnabled = !_viewModel.IsBusy;
        UndoLink.Content = _viewModel.UndoButtonLabel;
        // Undo is hidden and disabled during an operation, so a click cannot start a second one.
        UndoLink.Visibility = _viewModel.ShowUndo && !_viewModel.IsBusy ? Visibility.Visible : Visibility.Collapsed;
        UndoLink.IsEnabled = !_viewModel.IsBusy;

        if (_viewModel.ShowProgress)
        {
            ProgressRow.Visibility = Visibility.Visible;
            // The bar turns indeterminate when the model has no measurable progress, and Value and
            // the percent text are written in both modes.
            ProgressBar.IsIndeterminate = !_viewModel.ProgressIsDeterminate;
            ProgressBar.Value = _viewModel.ProgressPercent;
            PercentText.Text = _viewModel.ProgressPercentLabel;
        }
        else
        {
            // Only the row is hidden; the bar keeps its last mode and value until progress is
            // shown again.
            ProgressRow.Visibility = Visibility.Collapsed;
        }
    }

    private async void InstallButton_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel is null)
        {
            return;
        }

        // Null means success; a non-null string is the message to show.
        string? error = await _viewModel.InstallAsync();
        if (error is not null)
        {
            await ShowErrorAsync(error);
        }
    }

    private async void UndoLink_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel is null)
        {
            return;
        }

        string? error = await _viewModel.UninstallAsync();
        if (error is not null)
        {
            await ShowErrorAsync(error);
        }
    }

    /// <summary>
    /// Same dialog as the single-program card: XamlRoot attaches it to this control's window.
    /// </summary>
    private async Task ShowErrorAsync(string error)
    {
        ContentDialog dialog = new()
        {
            Title = "Hata",
            Content = error,
            CloseButtonText = "Tamam",
            XamlRoot = this.XamlRoot,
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
