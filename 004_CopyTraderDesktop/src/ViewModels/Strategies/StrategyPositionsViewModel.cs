/*
 * Holds the strategy whose positions are displayed, and its initialization does nothing beyond the
 * base class.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CopyTrader.Desktop.Services;
using CopyTrader.Domain;

namespace CopyTrader.Desktop.ViewModels.Strategies;

public sealed partial class StrategyPositionsViewModel(
    IWindowService windowService,
    IDialogService dialogService,
    IMessageBoxService messageBoxService) :
    ViewModel(windowService, dialogService, messageBoxService)
{
    /// <summary>
    /// The generated public Strategy property raises change notifications when set.
    /// </summary>
    [ObservableProperty]
    private Strategy _strategy;

    protected override Task InitializeAsync()
    {
        return base.InitializeAsync();
    }
}
