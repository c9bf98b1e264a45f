/*
 * Shows, closes and looks up dialog windows, and offers a folder picker. GetDialog prefers a
 * window of the requested type that is already open and otherwise resolves one from the service
 * provider, so CloseDialog acts on the open instance when there is one. Window calls run on the UI
 * thread.
 */
using System.Linq;
using System.Windows;

using Microsoft.Extensions.DependencyInjection;

using WindowsAPICodePack.Dialogs;

namespace CopyTrader.Desktop.Services;

internal sealed class DialogService : IDialogService
{
    private IServiceProvider _serviceProvider;

    public DialogService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public void ShowDialog<TDialog>()
        where TDialog : Window
    {
        var dialog = GetDialog<TDialog>();

        InvokeOnUIThread(() => dialog.ShowDialog());
    }

    public void CloseDialog<TDialog>()
        where TDialog : Window
    {
        var dialog = GetDialog<TDialog>();

        InvokeOnUIThread(() => dialog.Close());
    }

    public TDialog GetDialog<TDialog>()
        where TDialog : Window
    {
        var instance = Application.Current.Windows
            .OfType<TDialog>()
            .FirstOrDefault();

        return instance ?? _serviceProvider.GetRequiredService<TDialog>();
    }

    public string SelectDirectory(string initialPath)
    {
        var dialog = new CommonOpenFileDialog
        {
            Title = "請選擇監控目錄",
            IsFolderPicker = true,
            AllowNonFileSystemItems = true,
            EnsurePathExists = true,
            Multiselect = false,
            ShowPlacesList = true,
            InitialDirectory = initialPath,
        };

        var dialogResult = dialog.ShowDialog();

        // Cancelling the picker hands back initialPath unchanged.
        return dialogResult == CommonFileDialogResult.Ok
            ? dialog.FileName
            : initialPath;

    }

    /// <summary>
    /// On the UI thread the action runs inline. Elsewhere Dispatcher.Invoke blocks until the UI
    /// thread has run it. Application.Current must be set.
    /// </summary>
    private void InvokeOnUIThread(Action action)
    {
        if (Application.Current.Dispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            Application.Current.Dispatcher.Invoke(action);
        }
    }
}
