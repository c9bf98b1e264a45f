/*
 * Instruments window: binds the injected view model as DataContext and, once initialized, awaits
 * that view model's async initialize command.
 */
using System.Windows;
using CopyTrader.Desktop.ViewModels;
using CopyTrader.Desktop.ViewModels.Instruments;

namespace CopyTrader.Desktop.Views.Instruments;

public sealed partial class InstrumentsDialog : Window
{
    public InstrumentsDialog(InstrumentsViewModel viewModel)
    {
        DataContext = viewModel;
        InitializeComponent();
    }

    protected override async void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        if (DataContext is not IViewModel viewModel)
            return;

        await viewModel.InitializeAsyncCommand.ExecuteAsync(null);
    }
}
