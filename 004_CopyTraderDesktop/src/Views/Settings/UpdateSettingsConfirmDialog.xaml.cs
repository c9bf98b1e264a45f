/*
 * Confirmation window; clicking agree sets DialogResult true, closing it when modal.
 */
using System.Windows;

namespace CopyTrader.Desktop.Views.Settings;

public partial class UpdateSettingsConfirmDialog : Window
{
    public UpdateSettingsConfirmDialog() => InitializeComponent();

    private void AgreeButton_Click(object sender, RoutedEventArgs e) => DialogResult = true;
}
