using LandeBex.Core;
using LandeBex.Resources;
using LandeBex.Services;
using LandeBex.UI.Pages;
using LandeBex.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace LandeBex;

/// <summary>
/// The main window: a sidebar with one item per registered module, the search box, and a frame
/// that shows the chosen module's page. Every module but the overview stays behind the access gate
/// until the passphrase is given.
/// </summary>
public sealed partial class MainWindow : Window
{
    private const string OpenModuleId = "overview";

    /// <summary>
    /// One view model per module, built the first time its page opens and refreshed when it opens
    /// again.
    /// </summary>
    private readonly Dictionary<ICategoryModule, CategoryPageViewModel> _pages = [];
    private readonly List<TextBlock> _lockLabels = [];
    private NavigationViewItem? _current;

    /// <summary>The card a chosen search result asks for, brought into view once its page opens.</summary>
    private string? _pendingCardId;

    public MainWindow()
    {
        InitializeComponent();
        Title = Strings.AppTitle;
        SearchBox.PlaceholderText = Strings.Search_Placeholder;
        VersionText.Text = Strings.AppVersionLabel;
        CreditText.Text = Strings.DeveloperCredit;
        AdminText.Text = ElevationService.IsRunningAsAdministrator() ? Strings.AdminMode : Strings.NotAdminWarning;
        RestartExplorerButton.Content = Strings.Button_RestartExplorer;

        Nav.MenuItems.Add(new NavigationViewItemHeader { Content = Strings.SidebarMenuHeader });
        foreach (var module in AppServices.Categories.GetAll())
        {
            Nav.MenuItems.Add(CreateNavItem(module));
        }

        UpdateLockLabels();
        // The overview opens first; it is the one module the gate leaves open.
        Nav.SelectedItem = Nav.MenuItems.OfType<NavigationViewItem>()
            .FirstOrDefault(i => ((ICategoryModule)i.Tag).Id == OpenModuleId);
    }

    /// <summary>
    /// True when opening this module must first pass the access gate.
    /// </summary>
    public static bool IsGated(ICategoryModule module) =>
        !AppAccessGate.IsUnlocked && !string.Equals(module.Id, OpenModuleId, StringComparison.Ordinal);

    /// <summary>
    /// What the gate dialog's unlock button does: the gate decides, and only a right passphrase
    /// with the box ticked is remembered on this machine.
    /// </summary>
    public static bool TryOpenGate(string passphrase, bool remember)
    {
        if (!AppAccessGate.TryUnlock(passphrase))
        {
            return false;
        }

        if (remember)
        {
            AppAccessGate.RememberUnlockOnThisMachine(true);
        }

        return true;
    }

    /// <summary>
    /// Modules (by title or subtitle), tweaks and programs whose titles contain the query, in module order.
    /// </summary>
    public static IReadOnlyList<SearchResult> Search(IEnumerable<ICategoryModule> modules, string query)
    {
        var results = new List<SearchResult>();
        if (string.IsNullOrWhiteSpace(query))
        {
            return results;
        }

        bool Matches(string? text) => text?.Contains(query.Trim(), StringComparison.CurrentCultureIgnoreCase) == true;
        foreach (var module in modules)
        {
            if (Matches(module.NavTitle) || Matches(module.PageTitle) || Matches(module.PageSubtitle))
            {
                results.Add(new SearchResult(module.NavTitle, Strings.Search_Module, module, null));
            }

            results.AddRange(module.Tweaks.Where(t => Matches(t.Title))
                .Select(t => new SearchResult(t.Title, Strings.Search_Tweak, module, t.Id)));
            results.AddRange(module.ProgramActions.Where(p => Matches(p.Title))
                .Select(p => new SearchResult(p.Title, Strings.Search_Program, module, p.Id)));
        }

        return results;
    }

    private NavigationViewItem CreateNavItem(ICategoryModule module)
    {
        var content = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        content.Children.Add(new TextBlock { Text = module.NavTitle });
        if (IsGated(module))
        {
            var lockLabel = new TextBlock { Text = Strings.Access_LockedNav, FontSize = 11, Opacity = 0.6, VerticalAlignment = VerticalAlignment.Center };
            _lockLabels.Add(lockLabel);
            content.Children.Add(lockLabel);
        }

        return new NavigationViewItem
        {
            Content = content,
            Icon = new FontIcon { Glyph = module.NavIconGlyph },
            Tag = module
        };
    }

    private void UpdateLockLabels()
    {
        foreach (var label in _lockLabels)
        {
            label.Visibility = AppAccessGate.IsUnlocked ? Visibility.Collapsed : Visibility.Visible;
        }
    }

    private async void Nav_SelectionChanged(NavigationView sender, NavigationViewSelectionChangedEventArgs args)
    {
        if (args.SelectedItem is not NavigationViewItem { Tag: ICategoryModule module } item || item == _current)
        {
            return;
        }

        if (IsGated(module) && !await AskPassphraseAsync())
        {
            // The module stays closed: the selection goes back to the page still shown.
            _pendingCardId = null;
            Nav.SelectedItem = _current;
            return;
        }

        _current = item;
        OpenModule(module);
    }

    private void OpenModule(ICategoryModule module)
    {
        if (_pages.TryGetValue(module, out var viewModel))
        {
            viewModel.RefreshAll();
        }
        else
        {
            viewModel = new CategoryPageViewModel(module);
            _pages[module] = viewModel;
        }

        ContentFrame.Navigate(typeof(CategoryPage), viewModel);
        BringPendingCardIntoView();
    }

    /// <summary>
    /// Queued, so the new page's cards are laid out before one is scrolled to.
    /// </summary>
    private void BringPendingCardIntoView()
    {
        var id = _pendingCardId;
        _pendingCardId = null;
        if (id is not null && ContentFrame.Content is CategoryPage page)
        {
            DispatcherQueue.TryEnqueue(() => page.ContentView.FindCardById(id)?.StartBringIntoView());
        }
    }

    private async Task<bool> AskPassphraseAsync()
    {
        var password = new PasswordBox { PlaceholderText = Strings.Access_PasswordPlaceholder };
        var remember = new CheckBox { Content = Strings.Access_Remember };
        var wrong = new TextBlock
        {
            Text = Strings.Access_Wrong,
            Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.ColorHelper.FromArgb(255, 239, 68, 68)),
            Visibility = Visibility.Collapsed
        };
        var body = new StackPanel { Spacing = 10 };
        body.Children.Add(new TextBlock { Text = Strings.Access_Subtitle, TextWrapping = TextWrapping.Wrap });
        body.Children.Add(password);
        body.Children.Add(wrong);
        body.Children.Add(remember);

        var dialog = new ContentDialog
        {
            Title = Strings.Access_Title,
            Content = body,
            PrimaryButtonText = Strings.Access_Unlock,
            CloseButtonText = Strings.Access_Cancel,
            DefaultButton = ContentDialogButton.Primary,
            XamlRoot = Content.XamlRoot
        };
        // A wrong or empty passphrase keeps the dialog open with the warning shown.
        dialog.PrimaryButtonClick += (_, args) =>
        {
            args.Cancel = !TryOpenGate(password.Password, remember.IsChecked == true);
            wrong.Visibility = args.Cancel ? Visibility.Visible : Visibility.Collapsed;
        };

        bool opened = await dialog.ShowAsync() == ContentDialogResult.Primary && AppAccessGate.IsUnlocked;
        UpdateLockLabels();
        return opened;
    }

    private void SearchBox_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
    {
        if (args.Reason != AutoSuggestionBoxTextChangeReason.UserInput)
        {
            return;
        }

        var results = Search(AppServices.Categories.GetAll(), sender.Text);
        sender.ItemsSource = string.IsNullOrWhiteSpace(sender.Text)
            ? null
            : results.Count > 0 ? results : new[] { Strings.Search_NoResults };
    }

    private void SearchBox_QuerySubmitted(AutoSuggestBox sender, AutoSuggestBoxQuerySubmittedEventArgs args)
    {
        var result = args.ChosenSuggestion as SearchResult
            ?? Search(AppServices.Categories.GetAll(), args.QueryText).FirstOrDefault();
        if (result is null)
        {
            return;
        }

        _pendingCardId = result.TargetId;
        var item = Nav.MenuItems.OfType<NavigationViewItem>().FirstOrDefault(i => i.Tag == result.Module);
        if (item == _current)
        {
            BringPendingCardIntoView();
        }
        else
        {
            Nav.SelectedItem = item;
        }
    }

    /// <summary>
    /// Runs off the UI thread, since ending and starting Explorer takes a moment.
    /// </summary>
    private async void RestartExplorerButton_Click(object sender, RoutedEventArgs e)
    {
        RestartExplorerButton.IsEnabled = false;
        bool ok = await Task.Run(AppServices.Explorer.RestartExplorer);
        RestartExplorerStatus.Text = ok ? Strings.RestartExplorer_Done : Strings.RestartExplorer_Failed;
        RestartExplorerButton.IsEnabled = true;
    }
}

/// <summary>
/// One search suggestion; the box shows its text, with the kind of thing it opens.
/// </summary>
public sealed record SearchResult(string Title, string Kind, ICategoryModule Module, string? TargetId)
{
    public override string ToString() => $"{Title} · {Kind}";
}
