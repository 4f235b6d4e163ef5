/*
 * A WinUI user control that lists the cleanup items returned by the module's scanner, each with a
 * checkbox and a size, shows the estimated total of the checked items, and deletes the selected
 * kinds after a confirmation dialog. Bind stores the module and starts the first scan. Refresh and
 * clean share the _busy flag, which makes overlapping runs return early and disables the controls
 * while one runs. After a clean, the outcome is written to the module's history and the list is
 * rescanned.
 */
using LandeBex.Modules.DiskCleanup;
using LandeBex.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace LandeBex.Controls
{
    public sealed partial class DiskCleanupPanelControl : UserControl
    {
        private DiskCleanupModule? _module;
        /// <summary>
        /// Maps each item kind to its checkbox. UpdateTotal and CleanAsync read the selection from
        /// here. If a scan returns two items of the same kind, the later checkbox replaces the
        /// earlier one in the map.
        /// </summary>
        private readonly Dictionary<DiskCleanupKind, CheckBox> _checks = new();
        /// <summary>
        /// Holds the latest scan result. It starts empty, so a total computed before any scan is
        /// zero.
        /// </summary>
        private IReadOnlyList<DiskCleanupItem> _items = Array.Empty<DiskCleanupItem>();
        /// <summary>
        /// Async void handlers can run again while an await is pending. This flag makes a second
        /// click return early instead of starting a parallel scan or clean.
        /// </summary>
        private bool _busy;

        public DiskCleanupPanelControl()
        {
            InitializeComponent();
            TitleText.Text = "Güvenli disk temizliği";
            DescText.Text = "İstediğiniz maddeleri seçin. Boyutlar tahmindir; kilitli dosyalar atlanır.";
            WarningBar.Title = "Geri alınamaz";
            WarningBar.Message = "Seçilen temp / önbellek dosyaları kalıcı silinir. Programlar, belgeler, oturum açma ve başlangıç öğelerine dokunulmaz.";
            RefreshButton.Content = "Yenile";
            CleanButton.Content = "Temizle";
            StatusText.Text = "Boyutlar hesaplanıyor…";
            TotalText.Text = string.Empty;
        }

        /// <summary>
        /// If a refresh is already running, the module is stored but RefreshAsync returns without
        /// scanning.
        /// </summary>
        public async void Bind(DiskCleanupModule module)
        {
            _module = module;
            await RefreshAsync();
        }

        private async void RefreshButton_Click(object sender, RoutedEventArgs e) => await RefreshAsync();

        private async void CleanButton_Click(object sender, RoutedEventArgs e) => await CleanAsync();

        private async Task RefreshAsync()
        {
            // Clicks before Bind, or during a running operation, do nothing.
            if (_module == null || _busy)
                return;

            _busy = true;
            SetBusyUi(true);
            StatusText.Text = "Boyutlar hesaplanıyor…";

            try
            {
                // ConfigureAwait(true) resumes on the UI thread, which the following lines need
                // because they touch UI elements.
                _items = await _module.Cleanup.ScanAsync(CancellationToken.None).ConfigureAwait(true);
                RebuildItemList();
                UpdateTotal();
                StatusText.Text = "Hazır.";
            }
            catch (Exception ex)
            {
                // On failure, _items and the existing rows are left unchanged.
                StatusText.Text = ex.Message;
            }
            finally
            {
                SetBusyUi(false);
                _busy = false;
            }
        }

        private void RebuildItemList()
        {
            // Checked kinds are captured before the rows are cleared. keepSelection is false only
            // when no checkboxes exist yet, so every item starts checked on the first build; after
            // that, a kind not seen before starts unchecked. Example: the first scan gives A and
            // B, both checked, and the user unchecks B; a rescan returning A, B and C leaves A
            // checked and B and C unchecked.
            var selected = _checks.Where(kv => kv.Value.IsChecked == true).Select(kv => kv.Key).ToHashSet();
            var keepSelection = _checks.Count > 0;

            ItemsPanel.Children.Clear();
            _checks.Clear();

            foreach (var item in _items)
            {
                var row = new Grid
                {
                    ColumnSpacing = 12
                };
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var check = new CheckBox
                {
                    IsChecked = keepSelection ? selected.Contains(item.Kind) : true,
                    Tag = item.Kind,
                    VerticalAlignment = VerticalAlignment.Center
                };
                if (!keepSelection)
                    check.IsChecked = true;

                var info = new StackPanel { Spacing = 2 };
                info.Children.Add(new TextBlock
                {
                    Text = item.Title,
                    FontSize = 14,
                    Foreground = (Microsoft.UI.Xaml.Media.Brush)Application.Current.Resources["TextPrimaryBrush"]
                });
                info.Children.Add(new TextBlock
                {
                    Text = item.Description,
                    FontSize = 11,
                    TextWrapping = TextWrapping.Wrap,
                    Foreground = (Microsoft.UI.Xaml.Media.Brush)Application.Current.Resources["TextSecondaryBrush"]
                });
                check.Content = info;
                // Each toggle recomputes the whole total from _items rather than adjusting it by
                // one item.
                check.Checked += (_, _) => UpdateTotal();
                check.Unchecked += (_, _) => UpdateTotal();

                Grid.SetColumn(check, 0);
                row.Children.Add(check);

                var size = new TextBlock
                {
                    Text = DiskCleanupService.FormatBytes(item.Bytes),
                    FontSize = 13,
                    FontWeight = Microsoft.UI.Text.FontWeights.SemiBold,
                    VerticalAlignment = VerticalAlignment.Center,
                    Foreground = (Microsoft.UI.Xaml.Media.Brush)Application.Current.Resources["AccentBrush"]
                };
                Grid.SetColumn(size, 1);
                row.Children.Add(size);

                ItemsPanel.Children.Add(row);
                _checks[item.Kind] = check;
            }
        }

        private void UpdateTotal()
        {
            long sum = 0;
            foreach (var item in _items)
            {
                // Example: a checked 100 MB item and an unchecked 50 MB item give a total of 100
                // MB.
                if (_checks.TryGetValue(item.Kind, out var cb) && cb.IsChecked == true)
                    sum += item.Bytes;
            }

            TotalText.Text = $"Seçili tahmini: {DiskCleanupService.FormatBytes(sum)}";
        }

        private async Task CleanAsync()
        {
            if (_module == null || _busy)
                return;

            // Kinds are taken from the checkbox map, so they match the rows from the latest
            // successful scan.
            var kinds = _checks.Where(kv => kv.Value.IsChecked == true).Select(kv => kv.Key).ToList();
            if (kinds.Count == 0)
            {
                StatusText.Text = "En az bir madde seçin.";
                return;
            }

            // Close is the default button, so pressing Enter cancels. XamlRoot ties the dialog to
            // this control's window.
            var dlg = new ContentDialog
            {
                Title = "Disk temizliği",
                Content = "Seçilen dosyalar silinecek ve geri alınamaz. Devam edilsin mi?",
                PrimaryButtonText = "Temizle",
                CloseButtonText = "Vazgeç",
                DefaultButton = ContentDialogButton.Close,
                XamlRoot = XamlRoot
            };

            // Any result other than the primary button aborts before _busy is set, so nothing is
            // deleted.
            if (await dlg.ShowAsync() != ContentDialogResult.Primary)
                return;

            _busy = true;
            SetBusyUi(true);
            StatusText.Text = "Temizleniyor…";

            try
            {
                var result = await _module.Cleanup.CleanAsync(kinds, CancellationToken.None).ConfigureAwait(true);
                // The history detail joins all the detail messages and at most the first five
                // errors, separated by " | ".
                var detail = string.Join("; ", result.Details);
                if (result.Errors.Count > 0)
                    detail += " | " + string.Join("; ", result.Errors.Take(5));

                StatusText.Text = $"Tamamlandı. Yaklaşık {DiskCleanupService.FormatBytes(result.BytesFreed)} boşaltıldı.";
                // The clean counts as a success when there were no errors or some bytes were
                // freed. Example: three errors with 200 MB freed is recorded as a success; one
                // error with 0 bytes freed is recorded as a failure.
                _module.History.Record("disk.cleanup", "clean", success: result.Errors.Count == 0 || result.BytesFreed > 0, detail, "Disk Temizliği");

                // A rescan replaces the pre-clean sizes, so the list shows what is left, for
                // example skipped locked files. The clean is already recorded, so a failed rescan
                // only adds its message to the status.
                try
                {
                    _items = await _module.Cleanup.ScanAsync(CancellationToken.None).ConfigureAwait(true);
                    RebuildItemList();
                    UpdateTotal();
                }
                catch (Exception ex)
                {
                    StatusText.Text += " " + ex.Message;
                }
            }
            catch (Exception ex)
            {
                // This runs only when the clean call itself throws. The status is replaced, a
                // failure is recorded, and the list keeps its pre-clean sizes.
                StatusText.Text = ex.Message;
                _module.History.Record("disk.cleanup", "clean", success: false, ex.Message, "Disk Temizliği");
            }
            finally
            {
                SetBusyUi(false);
                _busy = false;
            }
        }

        /// <summary>
        /// Checkboxes are disabled too, so the selection cannot change during a scan or clean. The
        /// finally blocks re-enable every checkbox, including ones created during the rebuild.
        /// </summary>
        private void SetBusyUi(bool busy)
        {
            RefreshButton.IsEnabled = !busy;
            CleanButton.IsEnabled = !busy;
            CleanButton.Content = busy ? "Çalışıyor…" : "Temizle";
            foreach (var cb in _checks.Values)
                cb.IsEnabled = !busy;
        }
    }
}
