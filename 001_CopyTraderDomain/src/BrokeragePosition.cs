/*
 * Represents an open position as a bindable object: each annotated field gets a generated public
 * property that raises change notifications, so views bound to it refresh when price, quantity or
 * P&L change.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CopyTrader.Domain;

public sealed partial class BrokeragePosition : ObservableObject
{
    [ObservableProperty] private string _accountId;
    [ObservableProperty] private PositionSide _side;
    [ObservableProperty] private string _symbol;
    [ObservableProperty] private decimal _averagePrice;
    [ObservableProperty] private decimal _quantity;
    [ObservableProperty] private decimal _unrealizedPnl;

    public BrokeragePosition(
        string accountId,
        PositionSide side,
        string symbol,
        decimal averagePrice,
        decimal quantity,
        decimal unrealizedPnl
    )
    {
        // Assigning through the generated properties keeps the toolkit's notification path; no
        // handler can be attached yet while the constructor runs.
        AccountId = accountId;
        Side = side;
        Symbol = symbol;
        AveragePrice = averagePrice;
        Quantity = quantity;
        UnrealizedPnl = unrealizedPnl;
    }
}
