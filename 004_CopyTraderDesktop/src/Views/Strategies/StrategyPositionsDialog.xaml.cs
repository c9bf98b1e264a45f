/*
 * Positions window for a strategy: binds the injected view model as DataContext and, once
 * initialized, awaits that view model's async initialize command.
 */
using System.Windows;
using CopyTrader.Desktop.ViewModels.Strategies;

namespace CopyTrader.Desktop.Views.Strategies;

public sealed partial class StrategyPositionsDialog : Window
{
    public StrategyPositionsDialog(StrategyPositionsViewModel viewModel)
    {
        DataContext = viewModel;
        InitializeComponent();
    }

    protected override async void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        if (DataContext is not ViewModels.IViewModel viewModel)
            return;

        await viewModel.InitializeAsyncCommand.ExecuteAsync(null);
    }
}
