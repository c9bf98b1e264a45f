/*
 * Shows, hides, closes and activates windows by type.
 */
using System.Windows;

namespace CopyTrader.Desktop.Services;

public interface IWindowService
{
    void ShowWindow<TWindow>() where TWindow : Window;
    void HideWindow<TWindow>() where TWindow : Window;
    void CloseWindow<TWindow>() where TWindow : Window;
    void ActivateWindow<TWindow>() where TWindow : Window;
}
