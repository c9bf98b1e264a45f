/*
 * Agreement window bound to the injected view model.
 */
using System.Windows;
using CopyTrader.Desktop.ViewModels.Identity;

namespace CopyTrader.Desktop.Views.Identity;

public sealed partial class AgreementDialog : Window
{
    public AgreementDialog(AgreementViewModel viewModel)
    {
        DataContext = viewModel;
        InitializeComponent();
    }

    protected override void OnClosed(EventArgs e)
    {
        // Shuts down only when exactly one window remains open; otherwise the application keeps
        // running.
        if (Application.Current.Windows.Count == 1)
            Application.Current.Shutdown();
    }
}
