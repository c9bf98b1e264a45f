/*
 * Binds a sign-in view model to a window and runs its initialize command once the markup loads;
 * closing hides the window when connected, else shuts the application down.
 */
using System;
using System.ComponentModel;
using System.Windows;

using CopyTrader.Desktop.ViewModels;
using CopyTrader.Desktop.ViewModels.Identity;

namespace CopyTrader.Desktop.Views.Identity;

public sealed partial class SignInDialog : Window
{
    private bool _isFirstClose = true;

    public SignInDialog(SignInViewModel viewModel)
    {
        // Set before InitializeComponent, which raises OnInitialized, so the view model is already
        // there to initialize.
        DataContext = viewModel;
        InitializeComponent();

        Title = viewModel.WindowTitle;
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        if (DataContext is not SignInViewModel viewModel)
        {
            return;
        }

        // Hidden while closing can still be cancelled, so the singleton window can be shown again.
        if (viewModel.IsConnected)
        {
            e.Cancel = true;
            Visibility = Visibility.Hidden;

            return;
        }

        Application.Current.Shutdown();
    }

    protected override async void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        if (DataContext is not IViewModel viewModel)
        {
            return;
        }

        // OnInitialized is async void, so it returns to WPF at this await before initialization
        // finishes.
        await viewModel.InitializeAsyncCommand.ExecuteAsync(null);
    }
}
