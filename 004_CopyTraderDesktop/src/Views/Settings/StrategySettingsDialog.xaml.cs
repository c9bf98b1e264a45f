/*
 * Strategy settings window bound to the injected view model.
 */
using System.Windows;
using CopyTrader.Desktop.ViewModels;
using CopyTrader.Desktop.ViewModels.Settings;

namespace CopyTrader.Desktop.Views.Settings;

public sealed partial class StrategySettingsDialog : Window
{
    public StrategySettingsDialog(StrategySettingsViewModel viewModel)
    {
        // DataContext is set before InitializeComponent so XAML bindings resolve against the view
        // model from the start.
        DataContext = viewModel;
        InitializeComponent();
    }

    protected override async void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        if (DataContext is not IViewModel viewModel)
            return;

        // Runs after initialization finishes.
        await viewModel.InitializeAsyncCommand.ExecuteAsync(null);
    }
}
