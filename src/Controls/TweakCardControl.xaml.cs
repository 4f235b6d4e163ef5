using LandeBex.ViewModels;
using Microsoft.UI.Xaml.Controls;

namespace LandeBex.Controls;

public sealed partial class TweakCardControl : UserControl
{
    private TweakViewModel? _viewModel;

    public TweakCardControl()
    {
        InitializeComponent();
    }

    public string? BoundId => _viewModel?.Id;

    public void Bind(TweakViewModel viewModel) => _viewModel = viewModel;
}
