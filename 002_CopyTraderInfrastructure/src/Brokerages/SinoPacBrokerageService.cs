/*
 * Futures brokerage through the SinoPac order API client: signs in and out, lists the account,
 * fills in its balance and positions, and places orders with the symbol mapped to the broker's.
 * The client's connect, disconnect, fill and position events go out through the messenger.
 */
using CommunityToolkit.Mvvm.Messaging;

using CopyTrader.Domain;
using CopyTrader.Domain.Abstractions.Storage.Settings;
using CopyTrader.Domain.Events.Brokerages;
using CopyTrader.Modules;

using FuturesAI.SinoPac.Sor;

using Microsoft.Extensions.Logging;

using RichillCapital.SharedKernel;
using RichillCapital.SharedKernel.Monads;

namespace CopyTrader.Infrastructure.Brokerages;

/// <summary>
/// Status is changed only by SignInAsync and SignOutAsync. The client's Connected and Disconnected
/// events only forward messages.
/// </summary>
internal sealed class SinoPacBrokerageService : IBrokerageService
{
    /// <summary>
    /// Brokerage name stamped on each Account that ListAccounts builds.
    /// </summary>
    private const string BrokerageName = "SinoPac";

    private readonly ILogger<SinoPacBrokerageService> _logger;
    private readonly SorClient _client;
    private readonly IMessenger _messenger;
    private readonly SinoPacSymbolMapper _mapper;

    public SinoPacBrokerageService(
        ILogger<SinoPacBrokerageService> logger,
        SorClient client,
        IMessenger messenger,
        SinoPacSymbolMapper mapper,
        IUserSettingsStorageManager userSettingsStorage)
    {
        _logger = logger;
        _client = client;
        _messenger = messenger;
        _mapper = mapper;

        // The handler reads UserId when the event fires, which is why SignInAsync assigns it
        // before calling Connect.
        _client.Connected += (_, _) => _messenger.SendConnected(UserId);
        _client.Disconnected += (_, _) => _messenger.SendDisconnected();
        // Only the fill's order id is passed on. Position sizes go out through the PositionChanged
        // handler below.
        _client.OrderFilled += (_, fill) => _messenger.SendOrderExecuted(fill.OrderId);
        _client.PositionChanged += (_, position) => SendPositionUpdates(position);
    }

    public string UserId { get; private set; } = string.Empty;
    public ConnectionStatus Status { get; private set; } = ConnectionStatus.Disconnected;

    public async Task<Result> SignInAsync(
        string userId,
        string password,
        string apiHost,
        CancellationToken cancellationToken = default)
    {
        // Status and the connecting message come before Connect. On failure, Status drops back to
        // Disconnected while UserId keeps the id that was tried.
        Status = ConnectionStatus.Connecting;
        _messenger.SendConnecting();
        UserId = userId;

        var result = _client.Connect(apiHost, userId, password);
        if (!result.IsSuccess)
        {
            Status = ConnectionStatus.Disconnected;
            _logger.LogWarning("Brokerage sign-in failed: {message}", result.Message);
            return Result.Failure(Error.Invalid(result.Message));
        }

        // This must come before the balance loop, because ListAccounts returns a failure unless
        // Status is Connected.
        Status = ConnectionStatus.Connected;

        // The broker reports each account's balance after sign-in.
        foreach (var account in ListAccounts().Value)
        {
            // ListAccounts builds these Account objects afresh, and they are dropped after the
            // loop. What lasts is the account-update message each call sends.
            await GetAccountBalanceAsync(account);
        }

        return Result.Success;
    }

    public Task<Result> SignOutAsync(CancellationToken cancellationToken = default)
    {
        // A sign-out during Connecting or Disconnecting is refused the same way as one when
        // disconnected.
        if (Status != ConnectionStatus.Connected)
        {
            return Task.FromResult(Result.Failure(Error.Invalid("尚未登入")));
        }

        Status = ConnectionStatus.Disconnecting;
        _messenger.SendDisconnecting();
        _client.Disconnect();
        // Disconnecting lasts only for this synchronous call. The disconnected message comes from
        // the client's Disconnected event, not from here.
        Status = ConnectionStatus.Disconnected;

        return Task.FromResult(Result.Success);
    }

    public Task<Result> SubmitOrderAsync(
        Account account,
        string symbol,
        TradeType tradeType,
        OrderType orderType,
        TimeInForce timeInForce,
        decimal quantity,
        decimal price = 0m,
        CancellationToken cancellationToken = default)
    {
        if (Status != ConnectionStatus.Connected)
        {
            return Task.FromResult(Result.Failure(Error.Invalid("尚未登入券商, 無法下單")));
        }

        if (tradeType == TradeType.None)
        {
            return Task.FromResult(Result.Failure(Error.Invalid("買賣別不可為 None")));
        }

        // The contract month comes from the local date at submission. TXF or TXF1 becomes TXF plus
        // this month's letter and the year's last digit, or next month's once past the third
        // Wednesday. A symbol already carrying a month code passes through unchanged.
        var brokerageSymbol = _mapper.ToBrokerageSymbol(symbol, DateTime.Today);
        _messenger.SendInformation(
            $"[SOR API] 送出委託 帳號: {account.Id} 商品: {brokerageSymbol} {tradeType} {quantity}口 {orderType} {timeInForce} 價格: {price}");

        // The (int) cast drops any fraction, so 2.5 lots go as 2. Market orders send price 0, and
        // timeInForce appears only in the information message above.
        var result = _client.PlaceOrder(
            account.Id,
            brokerageSymbol,
            tradeType == TradeType.Buy,
            (int)quantity,
            orderType == OrderType.Market ? 0m : price);

        return Task.FromResult(result.IsSuccess
            ? Result.Success
            : Result.Failure(Error.Invalid(result.Message)));
    }

    public Result<IEnumerable<Account>> ListAccounts()
    {
        if (Status != ConnectionStatus.Connected)
        {
            return Result<IEnumerable<Account>>.Failure(Error.Invalid("尚未登入券商"));
        }

        return Result<IEnumerable<Account>>.With(_client
            .GetAccounts()
            .Select(account => new Account(BrokerageName, account.Id, account.Name))
            .ToList());
    }

    /// <summary>
    /// Status is not checked here. The client's currency text is matched against each Currency
    /// member's Name, and no match gives Currency.Unknown. The Account passed in is updated in
    /// place as well as reported.
    /// </summary>
    public Task GetAccountBalanceAsync(Account account)
    {
        var balance = _client.GetBalance(account.Id);
        var currency = Currency.Members.FirstOrDefault(c => c.Name == balance.Currency) ?? Currency.Unknown;

        account.UpdateBalance(currency, balance.Amount, balance.UnrealizedPnl, balance.Equity);

        _messenger.SendDomesticAccountUpdate(new BrokerageAccountUpdatedDomainEvent
        {
            AccountId = account.Id,
            AccountName = account.Name,
            Currency = currency,
            Balance = balance.Amount,
            UnrealizedPnl = balance.UnrealizedPnl,
            Equity = balance.Equity,
        });

        return Task.CompletedTask;
    }

    public Task GetAccountPositionsAsync(Account account)
    {
        // Each client position becomes two messages, one per side.
        foreach (var position in _client.GetPositions(account.Id))
        {
            SendPositionUpdates(position);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// The broker holds one net position per symbol. It goes out as both sides, the held side with
    /// its size and the other with 0 (both 0 when flat), so a closed or reversed side is cleared.
    /// </summary>
    private void SendPositionUpdates(SorPosition position)
    {
        foreach (var side in new[] { PositionSide.Long, PositionSide.Short })
        {
            // With Quantity −2, Long gives (false == true) and is not held, while Short gives
            // (false == false) and is held with size 2. Quantity 0 holds neither side.
            var isHeld = position.Quantity != 0 && position.Quantity > 0 == (side == PositionSide.Long);

            _messenger.SendPositionUpdate(new BrokeragePositionUpdatedDomainEvent
            {
                AccountId = position.AccountId,
                Side = side,
                Symbol = _mapper.FromBrokerageSymbol(position.Symbol),
                AveragePrice = isHeld ? position.AveragePrice : 0m,
                Quantity = isHeld ? Math.Abs(position.Quantity) : 0,
                UnrealizedPnl = isHeld ? position.UnrealizedPnl : 0m,
            });
        }
    }
}
