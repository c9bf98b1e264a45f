/*
 * Shows, closes and looks up dialog windows by type, and picks a directory.
 */
using System.Windows;

namespace CopyTrader.Desktop.Services;

public interface IDialogService
{
    void ShowDialog<TDialog>() where TDialog : Window;
    void CloseDialog<TDialog>() where TDialog : Window;
    TDialog GetDialog<TDialog>() where TDialog : Window;
    string SelectDirectory(string initialPath);
}
