/*
 * Edits one strategy's trading symbol, leverage, sensitivity and limits. Bind copies the
 * strategy's current values into bindable fields. After a confirmation dialog, Update checks
 * leverage (1–2) and sensitivity (1–100), then writes every field back to the strategy.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CopyTrader.Desktop.Services;
using CopyTrader.Desktop.Views.Settings;
using CopyTrader.Domain;

namespace CopyTrader.Desktop.ViewModels.Settings;

public sealed partial class StrategySettingsViewModel(
    IWindowService windowService,
    IDialogService dialogService,
    IMessageBoxService messageBoxService,
    MainViewModel mainViewModel) :
        ViewModel(windowService, dialogService, messageBoxService)
{
    [ObservableProperty]
    private MainViewModel _mainViewModel = mainViewModel;

    [ObservableProperty]
    private string _tradingSymbol = string.Empty;

    [ObservableProperty]
    private int _sensitivity;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(UpdateCommand))]
    private int _leverage;

    [ObservableProperty]
    private int _limit;

    [ObservableProperty]
    private int _lotsLimit;

    /// <summary>
    /// Must run before Update. Without it _strategy stays null, and Update returns silently after
    /// the confirmation.
    /// </summary>
    public void Bind(Strategy strategy)
    {
        _strategy = strategy;

        TradingSymbol = strategy.Config.TradingSymbol;
        Leverage = strategy.Config.Leverage;
        Limit = strategy.RateLimit.Limit;
        LotsLimit = strategy.RateLimit.LotsLimit;
        Sensitivity = strategy.Config.Sensitivity;
    }

    [RelayCommand]
    private void Update()
    {
        var result = _dialogService
            .GetDialog<UpdateSettingsConfirmDialog>()
            .ShowDialog();

        // Only an explicit false cancels, so a null dialog result carries on.
        if(result == false)
            return;

        if(_strategy is null)
            return;

        // Checks run in order and stop at the first failure. A leverage of 3 shows the maximum
        // message and 0 shows the minimum one. Sensitivity is checked only once the leverage is
        // valid.
        if(Leverage > 2)
        {
            HandleInvalidLeverage("跟單槓桿倍數最大設定值為2");

            return;
        }

        if(Leverage <= 0)
        {
            HandleInvalidLeverage("跟單槓桿倍數最小設定值為1");

            return;
        }

        if(Sensitivity <= 0)
        {
            _messageBoxService.ShowFailure("敏感度最小設定值為1");

            return;
        }

        if(Sensitivity > 100)
        {
            _messageBoxService.ShowFailure("敏感度最大設定值為100");

            return;
        }

        // Nothing reaches the strategy until all four checks pass, so a rejected value leaves it
        // unchanged.
        _strategy.ModifyLeverage(Leverage);
        _strategy.ModifySensitivity(Sensitivity);
        _strategy.SetTradingSymbol(TradingSymbol);
        _strategy.RateLimit.Limit = Limit;
        _strategy.RateLimit.LotsLimit = LotsLimit;

        _messageBoxService.ShowSuccess("設定成功");

        CloseCommand.Execute(null);
    }

    [RelayCommand]
    private void Close()
    {
        _dialogService.CloseDialog<StrategySettingsDialog>();
    }

    private Strategy? _strategy;

    private void HandleInvalidLeverage(string message)
    {
        _messageBoxService.ShowFailure(message);

        // After the failure message, finds the open StrategySettingsDialog among the application's
        // windows and focuses it if there is one.
        var dialog = Application
            .Current.Windows.OfType<StrategySettingsDialog>()
            .FirstOrDefault();

        dialog?.Focus();
    }
}
