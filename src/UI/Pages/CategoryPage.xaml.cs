using LandeBex.ViewModels;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace LandeBex.UI.Pages;

/// <summary>
/// One module's page: its title and subtitle above the cards of the view model the window passes
/// as the navigation parameter.
/// </summary>
public sealed partial class CategoryPage : Page
{
    public CategoryPage()
    {
        InitializeComponent();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        if (e.Parameter is not CategoryPageViewModel viewModel)
        {
            return;
        }

        TitleText.Text = viewModel.Module.PageTitle;
        SubtitleText.Text = viewModel.Module.PageSubtitle;
        ContentView.Show(viewModel);
    }
}
