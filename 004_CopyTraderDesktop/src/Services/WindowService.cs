/*
 * Shows, hides, closes and activates windows resolved from the service provider, running each call
 * on the UI thread. Every method resolves TWindow afresh. Hiding or closing reaches the shown
 * window only when the container returns the same instance for that type.
 */
using System;
using System.Windows;

using Microsoft.Extensions.DependencyInjection;

namespace CopyTrader.Desktop.Services;

internal sealed class WindowService : IWindowService
{
    private IServiceProvider _serviceProvider;

    public WindowService(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public void ShowWindow<TWindow>()
        where TWindow : Window
    {
        var window = _serviceProvider.GetRequiredService<TWindow>();

        InvokeOnUIThread(() => window.Show());
    }

    public void HideWindow<TWindow>()
        where TWindow : Window
    {
        var window = _serviceProvider.GetRequiredService<TWindow>();

        InvokeOnUIThread(() => window.Hide());
    }

    public void CloseWindow<TWindow>()
        where TWindow : Window
    {
        var window = _serviceProvider.GetRequiredService<TWindow>();

        InvokeOnUIThread(() => window.Close());
    }

    public void ActivateWindow<TWindow>() where TWindow : Window
    {
        var window = _serviceProvider.GetRequiredService<TWindow>();

        InvokeOnUIThread(() => window.Activate());
    }

    /// <summary>
    /// Runs inline when already on the UI thread. Otherwise Dispatcher.Invoke waits until the UI
    /// thread has run the action.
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
