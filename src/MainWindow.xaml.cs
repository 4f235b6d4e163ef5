using Microsoft.UI.Xaml;

namespace LandeBex;

public sealed partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }
}
