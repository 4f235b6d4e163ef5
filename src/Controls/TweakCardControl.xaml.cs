using LandeBex.Resources;
using LandeBex.ViewModels;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace LandeBex.Controls;

/// <summary>
/// One tweak's card: a switch that applies it and a link that restores Windows' default. Bound to
/// a TweakViewModel; its state is reflected on the UI thread.
/// </summary>
public sealed partial class TweakCardControl : UserControl
{
    private TweakViewModel? _viewModel;

    /// <summary>
    /// Set while the switch is moved from code, so that move is not taken as the user's toggle.
    /// </summary>
    private bool _syncing;

    public TweakCardControl()
    {
        InitializeComponent();
        RestoreLink.Content = Strings.RestoreDefault;
    }

    public string? BoundId => _viewModel?.Id;

    public void Bind(TweakViewModel viewModel)
    {
        if (_viewModel is not null)
        {
            _viewModel.StateChanged -= OnStateChanged;
        }

        _viewModel = viewModel;
        _viewModel.StateChanged += OnStateChanged;
        ApplyStateToUi();
    }

    private void OnStateChanged()
    {
        // StateChanged may be raised off the UI thread; controls may only be touched on it.
        if (DispatcherQueue.HasThreadAccess)
        {
            ApplyStateToUi();
        }
        else
        {
            DispatcherQueue.TryEnqueue(ApplyStateToUi);
        }
    }

    private void ApplyStateToUi()
    {
        if (_viewModel is null)
        {
            return;
        }

        IconGlyph.Glyph = _viewModel.IconGlyph;
        TitleText.Text = _viewModel.Title;
        DescriptionText.Text = _viewModel.Description ?? string.Empty;
        DescriptionText.Visibility = string.IsNullOrWhiteSpace(_viewModel.Description)
            ? Visibility.Collapsed
            : Visibility.Visible;
        StatusText.Text = _viewModel.StatusLabel;
        StatusText.Foreground = new SolidColorBrush(_viewModel.IsEnabled
            ? ColorHelper.FromArgb(255, 34, 197, 94)
            : ColorHelper.FromArgb(255, 107, 114, 128));

        _syncing = true;
        StateToggle.IsOn = _viewModel.IsEnabled;
        _syncing = false;
        // A locked tweak refuses both actions, so neither is offered.
        StateToggle.IsEnabled = !_viewModel.IsToggleLocked;
        RestoreLink.IsEnabled = !_viewModel.IsToggleLocked;
    }

    private async void StateToggle_Toggled(object sender, RoutedEventArgs e)
    {
        if (_syncing || _viewModel is null || StateToggle.IsOn == _viewModel.IsEnabled)
        {
            return;
        }

        await ShowIfErrorAsync(_viewModel.Toggle(StateToggle.IsOn));
    }

    private async void RestoreLink_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel is not null)
        {
            await ShowIfErrorAsync(_viewModel.RestoreDefault());
        }
    }

    /// <summary>
    /// A message means nothing changed or the change failed: it is shown, and the switch goes back
    /// to the view model's state.
    /// </summary>
    private async Task ShowIfErrorAsync(string? error)
    {
        if (error is null)
        {
            return;
        }

        ApplyStateToUi();
        var dialog = new ContentDialog
        {
            Title = Strings.Error_Title,
            Content = error,
            CloseButtonText = "Tamam",
            XamlRoot = XamlRoot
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
