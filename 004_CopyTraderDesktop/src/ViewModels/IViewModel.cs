/*
 * A view model that its window initializes through an async command.
 */
using CommunityToolkit.Mvvm.Input;

namespace CopyTrader.Desktop.ViewModels;

public interface IViewModel
{
    IAsyncRelayCommand InitializeAsyncCommand { get; }
}
