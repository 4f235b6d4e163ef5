/*
 * Renders a category page into one vertical list. Show clears the list and then shows a
 * placeholder for unimplemented modules, or picks a layout from the module's concrete type.
 * Several modules get a dedicated panel and return early. Desktop appearance and programs modules
 * get their cards split under section headers. App permissions and backup get a fixed banner
 * first. Any other module gets tweak cards followed by program cards. FindCardById searches only
 * the list built by the last Show.
 */
using LandeBex.Controls;
using LandeBex.Modules.Backup;
using LandeBex.Modules.Diagnostics;
using LandeBex.Modules.DiskCleanup;
using LandeBex.Modules.DesktopAppearance;
using LandeBex.Modules.Programs;
using LandeBex.Modules.GamingPlatforms;
using LandeBex.Modules.Health;
using LandeBex.Modules.Overview;
using LandeBex.Modules.Network;
using LandeBex.Modules.History;
using LandeBex.Modules.SystemTools;
using LandeBex.Modules.AppPermissions;
using LandeBex.ViewModels;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using UserControl = Microsoft.UI.Xaml.Controls.UserControl;

namespace LandeBex.Views;

public sealed partial class CategoryContentView : UserControl
{
    public CategoryContentView()
    {
        InitializeComponent();
        // The badge text is set once here; Show only changes the placeholder title.
        PlaceholderBadge.Text = "Yakında";
    }

    /// <summary>
    /// Type checks run in order and most return at their first match. App permissions and backup
    /// only add a banner and fall through. For a backup module, for example, the banner is added,
    /// the programs branch is skipped, and the gaming/backup branch lists program cards and
    /// returns, so its tweaks are never shown.
    /// </summary>
    public void Show(CategoryPageViewModel viewModel)
    {
        // Clearing first makes repeated calls replace the content instead of appending, and leaves
        // the list empty on the placeholder path.
        TweakList.Children.Clear();
        if (!viewModel.Module.IsImplemented)
        {
            PlaceholderTitle.Text = viewModel.Module.PageTitle;
            PlaceholderPanel.Visibility = Visibility.Visible;
            TweakScroll.Visibility = Visibility.Collapsed;
            return;
        }

        PlaceholderPanel.Visibility = Visibility.Collapsed;
        TweakScroll.Visibility = Visibility.Visible;

        // The overview page builds three new controls and ignores the view model's tweak and
        // program lists.
        if (viewModel.Module is OverviewModule overviewModule)
        {
            TweakList.Children.Add(new SystemInfoPanelControl());
            TweakList.Children.Add(new MonitorHzPanelControl());
            var prepPack = new OverviewPrepPackControl();
            prepPack.Bind(new OverviewPrepPackViewModel(overviewModule));
            TweakList.Children.Add(prepPack);
            return;
        }
        // The network page shows the DNS panel above the tweak cards; program actions are not
        // rendered here.
        if (viewModel.Module is NetworkModule networkModule)
        {
            var dns = new DnsPanelControl();
            dns.Bind(networkModule);
            TweakList.Children.Add(dns);
            foreach (var tweak in viewModel.TweakViewModels)
            {
                var card = new TweakCardControl();
                card.Bind(tweak);
                TweakList.Children.Add(card);
            }
            return;
        }
        // History, diagnostics, health, system tools and disk cleanup each show one panel bound
        // directly to the module, and no cards.
        if (viewModel.Module is HistoryModule historyModule)
        {
            var hist = new HistoryPanelControl();
            hist.Bind(historyModule);
            TweakList.Children.Add(hist);
            return;
        }
        if (viewModel.Module is DiagnosticsModule diagnosticsModule)
        {
            var diag = new DiagnosticsPanelControl();
            diag.Bind(diagnosticsModule);
            TweakList.Children.Add(diag);
            return;
        }
        if (viewModel.Module is HealthModule healthModule)
        {
            var health = new HealthCheckPanelControl();
            health.Bind(healthModule);
            TweakList.Children.Add(health);
            return;
        }
        if (viewModel.Module is SystemToolsModule toolsModule)
        {
            var tools = new SystemToolsPanelControl();
            tools.Bind(toolsModule);
            TweakList.Children.Add(tools);
            return;
        }
        if (viewModel.Module is DiskCleanupModule cleanupModule)
        {
            var cleanup = new DiskCleanupPanelControl();
            cleanup.Bind(cleanupModule);
            TweakList.Children.Add(cleanup);
            return;
        }

        // There is no return here, so after the warning the page continues to the generic
        // tweak-then-program listing at the end.
        if (viewModel.Module is AppPermissionsModule)
        {
            TweakList.Children.Add(new InfoBar
            {
                IsOpen = true,
                IsClosable = false,
                Severity = InfoBarSeverity.Warning,
                Title = "Uygulama İzinleri",
                Message = "Uyarı: Mikrofon, Kamera, USB, Bluetooth veya Bildirimleri kapatmak Discord / oyun sesi / kulaklık / bildirimleri bozabilir. Toplu kapatma yok — yalnızca ihtiyacınız olanı değiştirin.",
                Margin = new Microsoft.UI.Xaml.Thickness(0, 0, 0, 12)
            });
        }

        if (viewModel.Module is DesktopAppearanceModule)
        {
            // Tweaks are split by id prefix, and mainTweaks is the complement, so each tweak lands
            // in exactly one bucket. For example, "privacy.ads" goes to privacy,
            // "desktop.oem.logo" to OEM, and "desktop.wallpaper" to main. The order on screen is
            // main, then OEM, then privacy, and program actions are not shown.
            var oemTweaks = viewModel.TweakViewModels
                .Where(t => t.Id.StartsWith("desktop.oem", StringComparison.Ordinal))
                .ToList();
            var privacyTweaks = viewModel.TweakViewModels
                .Where(t => t.Id.StartsWith("privacy.", StringComparison.Ordinal))
                .ToList();
            var mainTweaks = viewModel.TweakViewModels
                .Where(t => !t.Id.StartsWith("privacy.", StringComparison.Ordinal)
                            && !t.Id.StartsWith("desktop.oem", StringComparison.Ordinal))
                .ToList();

            foreach (var tweak in mainTweaks)
            {
                var card = new TweakCardControl();
                card.Bind(tweak);
                TweakList.Children.Add(card);
            }

            // The OEM header and support panel appear only when at least one OEM tweak exists.
            if (oemTweaks.Count > 0)
            {
                TweakList.Children.Add(CreateSectionHeader("Destek / OEM"));
                TweakList.Children.Add(new OemDestekPanelControl());
                foreach (var tweak in oemTweaks)
                {
                    var card = new TweakCardControl();
                    card.Bind(tweak);
                    TweakList.Children.Add(card);
                }
            }

            // The privacy header is likewise skipped when no tweak has the privacy prefix.
            if (privacyTweaks.Count > 0)
            {
                TweakList.Children.Add(CreateSectionHeader("Reklam ve gizlilik"));
                foreach (var tweak in privacyTweaks)
                {
                    var card = new TweakCardControl();
                    card.Bind(tweak);
                    TweakList.Children.Add(card);
                }
            }

            return;
        }

        // Packs get a header only when the programs module has at least one pack. Control then
        // falls through to the banner check and the program grouping below.
        if (viewModel.Module is ProgramsModule && viewModel.PackViewModels.Count > 0)
        {
            TweakList.Children.Add(CreateSectionHeader("Kurulum paketleri"));
            foreach (var pack in viewModel.PackViewModels)
            {
                var card = new ProgramPackCardControl();
                card.Bind(pack);
                TweakList.Children.Add(card);
            }
        }

        // Only the banner is added here; the backup module's program cards come from the
        // gaming/backup branch further down.
        if (viewModel.Module is BackupModule)
        {
            TweakList.Children.Add(new InfoBar
            {
                IsOpen = true,
                IsClosable = false,
                Severity = InfoBarSeverity.Informational,
                Title = "Yedekleme",
                Message = "Technician Plus 6.9.1 gömülü kit. Tek tık: kopyala + aç. Kaldır = Tools kopyasını siler.",
                Margin = new Microsoft.UI.Xaml.Thickness(0, 0, 0, 12)
            });
        }

        // The list is built once so that the programs branch, the gaming/backup branch and the
        // generic path all read the same list.
        var programs = viewModel.ProgramViewModels.ToList();

        if (viewModel.Module is ProgramsModule)
        {
            // Program ids in this fixed set go under the remote access header and all others under
            // the second header. Each group keeps its original order, and a header is added only
            // if its group is non-empty.
            var remoteIds = new HashSet<string>(StringComparer.Ordinal)
            {
                "program-anydesk",
                "program-rustdesk",
                "program-alpemix"
            };
            var remotePrograms = programs.Where(p => remoteIds.Contains(p.Id)).ToList();
            var otherPrograms = programs.Where(p => !remoteIds.Contains(p.Id)).ToList();

            if (remotePrograms.Count > 0)
            {
                TweakList.Children.Add(CreateSectionHeader("Uzaktan erişim"));
                foreach (var program in remotePrograms)
                {
                    var card = new ProgramCardControl();
                    card.Bind(program);
                    TweakList.Children.Add(card);
                }
            }

            if (otherPrograms.Count > 0)
            {
                TweakList.Children.Add(CreateSectionHeader("Diğer programlar"));
                foreach (var program in otherPrograms)
                {
                    var card = new ProgramCardControl();
                    card.Bind(program);
                    TweakList.Children.Add(card);
                }
            }

            return;
        }

        // Gaming platforms and backup show program cards only, with no header, and their tweaks
        // are not rendered.
        if (viewModel.Module is GamingPlatformsModule or BackupModule)
        {
            foreach (var program in programs)
            {
                var card = new ProgramCardControl();
                card.Bind(program);
                TweakList.Children.Add(card);
            }
            return;
        }

        // For any module not matched above, including app permissions, all tweak cards are listed
        // first and then all program cards.
        foreach (var tweak in viewModel.TweakViewModels)
        {
            var card = new TweakCardControl();
            card.Bind(tweak);
            TweakList.Children.Add(card);
        }

        foreach (var program in programs)
        {
            var card = new ProgramCardControl();
            card.Bind(program);
            TweakList.Children.Add(card);
        }
    }

    /// <summary>
    /// Builds a bold title with a short accent bar under it. The bar's brush is read from
    /// application resources under "AccentBrush", so that key must be defined there.
    /// </summary>
    private static FrameworkElement CreateSectionHeader(string title)
    {
        var panel = new StackPanel
        {
            Spacing = 6,
            Margin = new Microsoft.UI.Xaml.Thickness(0, 14, 0, 10)
        };
        panel.Children.Add(new TextBlock
        {
            Text = title,
            FontSize = 18,
            FontWeight = FontWeights.Bold,
            Foreground = new SolidColorBrush(Microsoft.UI.ColorHelper.FromArgb(255, 248, 250, 252))
        });
        panel.Children.Add(new Microsoft.UI.Xaml.Controls.Border
        {
            Height = 2,
            Width = 56,
            HorizontalAlignment = HorizontalAlignment.Left,
            Background = (Microsoft.UI.Xaml.Media.Brush)Application.Current.Resources["AccentBrush"],
            CornerRadius = new Microsoft.UI.Xaml.CornerRadius(1)
        });
        return panel;
    }

    /// <summary>
    /// Scans only the list's direct children and returns the first card whose bound id matches. It
    /// returns null when nothing matches. Headers, banners and panels are skipped, so cards nested
    /// inside a panel are never found.
    /// </summary>
    public FrameworkElement? FindCardById(string id)
    {
        foreach (UIElement child in TweakList.Children)
        {
            if (child is TweakCardControl tweakCard && tweakCard.BoundId == id)
                return tweakCard;
            if (child is ProgramCardControl programCard && programCard.BoundId == id)
                return programCard;
            if (child is ProgramPackCardControl packCard && packCard.BoundId == id)
                return packCard;
        }

        return null;
    }
}
