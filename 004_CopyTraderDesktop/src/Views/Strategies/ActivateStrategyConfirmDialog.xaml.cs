/*
 * Confirmation window; clicking agree sets DialogResult true, which closes it when shown modally.
 */
using System.Windows;

namespace CopyTrader.Desktop.Views.Strategies;

public sealed partial class ActivateStrategyConfirmDialog : Window
{
    public ActivateStrategyConfirmDialog() => InitializeComponent();

    private void AgreeButton_Click(object sender, RoutedEventArgs e) => DialogResult = true;
}
