using LandeBex.Services;
using Microsoft.UI.Xaml;

namespace LandeBex;

public partial class App : Application
{
    private Window? _window;

    public App()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A remembered unlock on this machine opens the gated modules before the window shows them.
    /// </summary>
    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        AppAccessGate.TryRestoreRememberedUnlock();
        _window = new MainWindow();
        _window.Activate();
    }
}
