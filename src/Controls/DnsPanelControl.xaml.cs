/*
 * Lets the user pick a DNS preset with radio buttons and apply it through the bound network
 * module's DNS service, or reset to the automatic preset. Bind must run first: it stores the
 * module, shows the current DNS description and builds the radio list plus the Apply and Restore
 * buttons. Both buttons go through ApplyPresetAsync. That method requires administrator rights,
 * updates the status and current-DNS text, and writes a success or failure entry to the module's
 * history.
 */
using LandeBex.Modules.Network;
using LandeBex.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace LandeBex.Controls;

public sealed partial class DnsPanelControl : UserControl
{
    /// <summary>
    /// Stays null until Bind runs; ApplyPresetAsync does nothing while it is null.
    /// </summary>
    private NetworkModule? _module;
    /// <summary>
    /// Tracks the preset whose radio button is checked, and is read when Apply is clicked.
    /// </summary>
    private DnsPresetKind _selected = DnsPresetKind.Automatic;

    public DnsPanelControl()
    {
        InitializeComponent();
        TitleText.Text = "DNS hızlı değiştir";
        DescText.Text = "Seçilen önayarı etkin Wi‑Fi ve Ethernet bağdaştırıcılarına uygular. Otomatik (DHCP) önceki DNS’i geri yükler.";
    }

    public void Bind(NetworkModule module)
    {
        _module = module;
        CurrentText.Text = $"Geçerli: {module.Dns.DescribeCurrent()}";
        // The presets are built here rather than in the constructor, so the list only appears once
        // a module is bound.
        BuildPresets();
    }

    private void BuildPresets()
    {
        // Clearing first keeps a second Bind call from adding a second set of radios and buttons.
        PresetPanel.Children.Clear();

        AddPreset(DnsPresetKind.Automatic, "Otomatik (DHCP)");
        AddPreset(DnsPresetKind.Google, "Google DNS (8.8.8.8 / 8.8.4.4)");
        AddPreset(DnsPresetKind.OpenDns, "OpenDNS (208.67.222.222 / 208.67.220.220)");
        AddPreset(DnsPresetKind.Yandex, "Yandex DNS (77.88.8.8 / 77.88.8.1)");

        var actions = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            Margin = new Microsoft.UI.Xaml.Thickness(0, 8, 0, 0)
        };

        var apply = new Button { Content = "Uygula", MinWidth = 140 };
        apply.Click += Apply_Click;
        actions.Children.Add(apply);

        var restore = new HyperlinkButton { Content = "Varsayılan · Geri yükle", VerticalAlignment = VerticalAlignment.Center };
        restore.Click += Restore_Click;
        actions.Children.Add(restore);

        PresetPanel.Children.Add(actions);
    }

    private void AddPreset(DnsPresetKind kind, string label)
    {
        // The radio starts checked when its kind matches _selected, so a rebuild keeps the current
        // choice, and the shared GroupName makes the choices exclusive.
        var radio = new RadioButton
        {
            Content = label,
            GroupName = "DnsPresets",
            IsChecked = kind == _selected,
            Tag = kind
        };
        radio.Checked += (_, _) =>
        {
            // The kind is read back from Tag, which AddPreset set to the same kind.
            if (radio.Tag is DnsPresetKind k)
                _selected = k;
        };
        PresetPanel.Children.Add(radio);
    }

    private async void Apply_Click(object sender, RoutedEventArgs e)
    {
        await ApplyPresetAsync(_selected, "apply");
    }

    private async void Restore_Click(object sender, RoutedEventArgs e)
    {
        _selected = DnsPresetKind.Automatic;
        // Checking the Automatic radio makes the UI match the reset choice; its Checked handler
        // sets _selected to the same value again.
        foreach (var child in PresetPanel.Children)
        {
            if (child is RadioButton rb && rb.Tag is DnsPresetKind kind && kind == DnsPresetKind.Automatic)
                rb.IsChecked = true;
        }
        await ApplyPresetAsync(DnsPresetKind.Automatic, "restore");
    }

    private async Task ApplyPresetAsync(DnsPresetKind kind, string action)
    {
        if (_module is null)
            return;

        // Without administrator rights the change is not attempted, and nothing is written to
        // history.
        if (!ElevationService.IsRunningAsAdministrator())
        {
            StatusText.Text = "Uygulama yönetici olarak çalışmıyor. Kayıt defteri değişiklikleri başarısız olabilir.";
            return;
        }

        StatusText.Text = "Hazırlanıyor…";
        try
        {
            // The status text and history entry depend on whether this call throws; CurrentText is
            // only refreshed on success.
            await _module.Dns.ApplyAsync(kind, CancellationToken.None);
            var label = DnsPresetService.LabelFor(kind);
            StatusText.Text = $"DNS uygulandı: {label}";
            CurrentText.Text = $"Geçerli: {_module.Dns.DescribeCurrent()}";
            _module.History.Record("dns.preset", action, true, label, "DNS hızlı değiştir");
        }
        catch (Exception ex)
        {
            // If the exception message is blank, a generic failure text is shown instead.
            StatusText.Text = string.IsNullOrWhiteSpace(ex.Message) ? "DNS uygulanamadı." : ex.Message;
            _module.History.Record("dns.preset", action, false, ex.Message, "DNS hızlı değiştir");
        }
    }
}
