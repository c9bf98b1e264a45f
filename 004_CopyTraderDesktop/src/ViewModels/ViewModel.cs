/*
 * Base class for the app's view models. It keeps the window, dialog and message box services for
 * subclasses. It also exposes an async initialize command that runs the overridable
 * InitializeAsync, which does nothing unless a subclass overrides it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CopyTrader.Desktop.Services;

namespace CopyTrader.Desktop.ViewModels;

public abstract class ViewModel :
        ObservableObject,
        IViewModel
{
    protected readonly IWindowService _windowService;
    protected readonly IDialogService _dialogService;
    protected readonly IMessageBoxService _messageBoxService;

    protected ViewModel(
        IWindowService windowService,
        IDialogService dialogService,
        IMessageBoxService messageBoxService)
    {
        _windowService = windowService;
        _dialogService = dialogService;
        _messageBoxService = messageBoxService;

        // FlowExceptionsToTaskScheduler sends exceptions from InitializeAsync on to the task
        // scheduler instead of keeping them only on the command's execution task.
        InitializeAsyncCommand = new AsyncRelayCommand(
            execute: InitializeAsync,
            options: AsyncRelayCommandOptions.FlowExceptionsToTaskScheduler);
    }

    public IAsyncRelayCommand InitializeAsyncCommand { get; }

    protected virtual Task InitializeAsync() => Task.CompletedTask;
}
