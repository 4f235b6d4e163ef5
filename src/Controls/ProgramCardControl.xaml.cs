/*
 * Shows one program's card and keeps it in step with a ProgramActionViewModel. Bind moves the
 * StateChanged subscription to the new model and paints the card at once. Later events are moved
 * onto the UI thread before ApplyStateToUi copies text, colours, button states and progress from
 * the model. The two click handlers run the model's action and uninstall operations and show any
 * returned error text in a dialog.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using LandeBex.ViewModels;

namespace LandeBex.Controls;

/// <summary>
/// Tek bir programın (AnyDesk, Chrome vb.) Programlar sayfasındaki kartı.
/// ProgramActionViewModel'e bağlıdır; kendi durumunu ViewModel olayları üzerinden
/// UI thread'inde yansıtır.
/// </summary>
public sealed partial class ProgramCardControl : UserControl
{
    /// <summary>
    /// Null until Bind runs; every method below checks for that and returns early.
    /// </summary>
    private ProgramActionViewModel? _viewModel;

    public ProgramCardControl()
    {
        InitializeComponent();
    }

    /// <summary>Bağlı olduğu uygulamanın kimliği.</summary>
    public string? BoundId => _viewModel?.Id;

    /// <summary>ViewModel'i bağlar ve durum değişikliklerine abone olur.</summary>
    public void Bind(ProgramActionViewModel viewModel)
    {
        // Detach from the earlier model so a reused card stops repainting on its events; rebinding
        // the same model still leaves exactly one subscription.
        if (_viewModel is not null)
        {
            _viewModel.StateChanged -= OnStateChanged;
        }

        _viewModel = viewModel;
        _viewModel.StateChanged += OnStateChanged;
        // Paint now rather than wait for the model's next StateChanged.
        ApplyStateToUi();
    }

    private void OnStateChanged()
    {
        // StateChanged may be raised off the UI thread, and XAML elements may only be touched on
        // their dispatcher thread, so the repaint runs directly only when already there.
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

        TitleText.Text = _viewModel.Title;
        IconGlyph.Glyph = _viewModel.IconGlyph;

        if (!string.IsNullOrWhiteSpace(_viewModel.Description))
        {
            DescriptionText.Text = _viewModel.Description;
            DescriptionText.Visibility = Visibility.Visible;
        }
        else
        {
            DescriptionText.Visibility = Visibility.Collapsed;
        }

        StatusText.Text = _viewModel.StatusLabel;
        // Cases are tested in order, so an installed program that is busy skips the green case and
        // lands on blue; by the third test an idle installed program is already handled, so in
        // practice only IsInstallReady gives grey and everything else is amber.
        StatusText.Foreground = new SolidColorBrush(
            _viewModel.IsInstalled && !_viewModel.IsBusy
                ? ColorHelper.FromArgb(255, 34, 197, 94)   // yeşil: kurulu
                : _viewModel.IsBusy
                    ? ColorHelper.FromArgb(255, 59, 130, 246) // mavi: uygulanıyor
                    : _viewModel.IsInstallReady || _viewModel.IsInstalled
                        ? ColorHelper.FromArgb(255, 107, 114, 128) // gri/nötr: hazır
                        : ColorHelper.FromArgb(255, 245, 158, 11));  // sarı: hazır değil

        ActionButton.Content = _viewModel.ButtonLabel;
        ActionButton.IsEnabled = _viewModel.ActionEnabled;

        UninstallLink.Content = _viewModel.UninstallButtonLabel;
        UninstallLink.Visibility = _viewModel.ShowUninstall && !_viewModel.IsBusy
            ? Visibility.Visible
            : Visibility.Collapsed;
        UninstallLink.IsEnabled = !_viewModel.IsBusy;

        // ShowProgress decides whether the row appears; ProgressIsDeterminate then picks a
        // percentage bar with its label or a running bar with no label.
        if (_viewModel.ShowProgress)
        {
            ProgressRow.Visibility = Visibility.Visible;
            if (_viewModel.ProgressIsDeterminate)
            {
                InstallProgress.IsIndeterminate = false;
                InstallProgress.Value = _viewModel.ProgressPercent;
                PercentText.Text = _viewModel.ProgressPercentLabel;
                PercentText.Visibility = Visibility.Visible;
            }
            else
            {
                InstallProgress.IsIndeterminate = true;
                InstallProgress.Value = 0;
                PercentText.Visibility = Visibility.Collapsed;
            }
        }
        else
        {
            ProgressRow.Visibility = Visibility.Collapsed;
            InstallProgress.IsIndeterminate = false;
            InstallProgress.Value = 0;
            PercentText.Visibility = Visibility.Collapsed;
        }
    }

    private async void ActionButton_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel is null)
        {
            return;
        }

        // A null result means the operation succeeded; any other string is a message for the user.
        string? error = await _viewModel.ExecuteAsync();
        if (error is not null)
        {
            await ShowErrorAsync(error);
        }
    }

    private async void UninstallLink_Click(object sender, RoutedEventArgs e)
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
    /// XamlRoot ties the dialog to this control's window so ShowAsync has a tree to display in.
    /// </summary>
    private async Task ShowErrorAsync(string message)
    {
        ContentDialog dialog = new()
        {
            Title = "Hata",
            Content = message,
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
