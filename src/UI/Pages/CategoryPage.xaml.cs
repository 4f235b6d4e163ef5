using Microsoft.UI.Xaml.Controls;

namespace LandeBex.UI.Pages;

public sealed partial class CategoryPage : Page
{
    public CategoryPage()
    {
        InitializeComponent();
    }
}
