/*
 * Drives the agreement window. Accepting hides it, shows the sign-in window and then closes the
 * agreement window. Declining only closes the agreement window without opening sign-in.
 */
using CommunityToolkit.Mvvm.Input;
using CopyTrader.Desktop.Services;
using CopyTrader.Desktop.Views.Identity;

namespace CopyTrader.Desktop.ViewModels.Identity;

public sealed partial class AgreementViewModel(
    IWindowService windowService,
    IDialogService dialogService,
    IMessageBoxService messageBoxService) :
        ViewModel(windowService, dialogService, messageBoxService)
{
    [RelayCommand]
    private void Accept()
    {
        _windowService.HideWindow<AgreementDialog>();
        _windowService.ShowWindow<SignInDialog>();
        _windowService.CloseWindow<AgreementDialog>();
    }

    [RelayCommand]
    private void Decline()
    {
        _windowService.CloseWindow<AgreementDialog>();
    }
}
