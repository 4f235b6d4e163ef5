/*
 * Shows support contact details and manages the support branding that OemBrandingTweak writes
 * through the shared registry and explorer services. On each Loaded it checks whether the branding
 * is present and writes it if not, recording that write in history the same way the apply button
 * does. RefreshOemStatus reads the tweak state and disables the button once the branding reads as
 * enabled. The copy button puts the branding line and contact details on the clipboard as one text
 * block, and the chat button opens the contact link in the default handler.
 */
using LandeBex.Modules.DesktopAppearance;
using LandeBex.Services;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;
using Windows.ApplicationModel.DataTransfer;

namespace LandeBex.Controls;

public sealed partial class OemDestekPanelControl : UserControl
{
    public OemDestekPanelControl()
    {
        InitializeComponent();
        Loaded += OnLoaded;
        TitleText.Text = "Destek";
        var copyLabel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        // Icon plus text label for the copy button, drawn in a fixed light gray.
        copyLabel.Children.Add(new FontIcon { Glyph = "\uE8C8", FontFamily = new FontFamily("Segoe MDL2 Assets"), FontSize = 12, Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 229, 231, 235)) });
        copyLabel.Children.Add(new TextBlock { Text = "Kopyala", FontSize = 13, Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 229, 231, 235)) });
        CopyButton.Content = copyLabel;
        PhoneLabelText.Text = "Telefon";
        PhoneValueText.Text = "+90 500 000 00 00 (Destek Hattı)";
        OnlineLabelText.Text = "Çevrimiçi Destek";
        WhatsAppButton.Content = "WhatsApp ile İletişime Geç";
        BrandingText.Inlines.Clear();
        BrandingText.Inlines.Add(new Run { Text = "Bu sistem " });
        // The accent brush comes from the application resources, so the highlighted name follows
        // the app's accent.
        BrandingText.Inlines.Add(new Run { Text = "SELLETIX", FontWeight = FontWeights.SemiBold, Foreground = (Brush)Application.Current.Resources["AccentBrush"] });
        BrandingText.Inlines.Add(new Run { Text = " tarafından özelleştirilmiş ve optimize edilmiştir." });
        ApplyOemButton.Content = "Windows Destek’e yaz";
        // Runs in the constructor, so a status is shown before the Loaded handler may apply the
        // tweak. _oemTweak is already assigned here because field initializers run before the
        // constructor body.
        RefreshOemStatus();
    }

    private readonly OemBrandingTweak _oemTweak = new OemBrandingTweak(
        AppServices.Registry,
        AppServices.Explorer);

    /// <summary>
    /// Writes the same labels the constructor already set.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        PhoneLabelText.Text = "Telefon";
        PhoneValueText.Text = "+90 500 000 00 00 (Destek Hattı)";
        OnlineLabelText.Text = "Çevrimiçi Destek";
        WhatsAppButton.Content = "WhatsApp ile İletişime Geç";
        try
        {
            // The branding is written automatically on first load when it is not already present,
            // and recorded like the button's write. Failures are swallowed so the panel still loads.
            if (!_oemTweak.ReadIsEnabled())
            {
                _oemTweak.Apply(true);
                AppServices.History.Record(_oemTweak.Id, "toggle-on", true, null, _oemTweak.Title);
            }
        }
        catch
        {
            // sessiz
        }
        PhoneValueText.Text = "+90 500 000 00 00 (Destek Hattı)";
        RefreshOemStatus();
    }

    private void RefreshOemStatus()
    {
        // Starts as false, so a read that throws shows "not written" and leaves the button
        // enabled.
        var on = false;
        try
        {
            on = _oemTweak.ReadIsEnabled();
        }
        catch
        {
            // sessiz
        }
        OemStatusText.Text = on
            ? "Windows Destek paneli güncel (SELLETIX + telefon + WhatsApp)."
            : "Windows Destek paneline henüz yazılmadı — tek tıkla uygula.";
        // Once the tweak reads as enabled the button is disabled, and this panel offers no way to
        // remove the branding.
        ApplyOemButton.IsEnabled = !on;
        ApplyOemButton.Content = on ? "Uygulandı" : "Windows Destek’e yaz";
    }

    private void ApplyOemButton_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            _oemTweak.Apply(true);
            AppServices.History.Record(_oemTweak.Id, "toggle-on", true, null, _oemTweak.Title);
        }
        catch (Exception ex)
        {
            OemStatusText.Text = "OEM yazılamadı: " + ex.Message;
            // Returning here skips the status refresh, so the error text stays visible.
            return;
        }

        PhoneValueText.Text = "+90 500 000 00 00 (Destek Hattı)";
        RefreshOemStatus();
    }

    private void CopyButton_Click(object sender, RoutedEventArgs e)
    {
        var data = new DataPackage();
        // Holds its own copy of the displayed branding and contact text, so any change to those
        // labels must be repeated here.
        data.SetText("Bu sistem SELLETIX tarafından özelleştirilmiş ve optimize edilmiştir.\nTelefon: +90 500 000 00 00 (Destek Hattı)\nÇevrimiçi Destek: https://wa.me/905000000000");
        Clipboard.SetContent(data);
    }

    /// <summary>
    /// async void event handler. Launch failures are swallowed, and the returned success flag is
    /// not checked.
    /// </summary>
    private async void WhatsAppButton_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            await Windows.System.Launcher.LaunchUriAsync(new Uri("https://wa.me/905000000000"));
        }
        catch
        {
            // sessiz
        }
    }
}
