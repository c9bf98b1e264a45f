/*
 * Edits the global order-count and lot limits. Initialization copies them from the shared
 * MainViewModel's RateLimit into bindable fields. Save writes them back only after a confirmation
 * dialog, then shows a success message and closes the dialog.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CopyTrader.Desktop.Services;
using CopyTrader.Desktop.Views.Settings;

namespace CopyTrader.Desktop.ViewModels.Settings;

public sealed partial class GlobalSettingsViewModel(
    IWindowService windowService,
    IDialogService dialogService,
    IMessageBoxService messageBoxService,
    MainViewModel mainViewModel) :
        ViewModel(windowService, dialogService, messageBoxService)
{
    private readonly MainViewModel _mainViewModel = mainViewModel;

    [ObservableProperty]
    private int _limit;

    [ObservableProperty]
    private int _lotsLimit;

    protected override Task InitializeAsync()
    {
        // Plain int values are copied rather than bound live, so edits stay local until Save.
        Limit = _mainViewModel.RateLimit.Limit;
        LotsLimit = _mainViewModel.RateLimit.LotsLimit;

        return Task.CompletedTask;
    }

    [RelayCommand]
    private void Save()
    {
        var result = _dialogService
            .GetDialog<UpdateSettingsConfirmDialog>()
            .ShowDialog();

        // ShowDialog returns a nullable bool, and only an explicit false cancels, so a null result
        // still saves.
        if(result == false)
            return;

        _mainViewModel.RateLimit.Limit = Limit;
        _mainViewModel.RateLimit.LotsLimit = LotsLimit;

        _messageBoxService.ShowSuccess($"設定成功 總委託筆數上限: {Limit} / 總委託口數上限 {LotsLimit}");

        CloseCommand.Execute(null);
    }

    [RelayCommand]
    private void Close()
    {
        _dialogService.CloseDialog<GlobalSettingsDialog>();
    }
}
