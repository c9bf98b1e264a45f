/*
 * Stand-in for the broker's order API client: a simulated futures broker held in memory. It signs
 * a user in (refusing a blank user or password), holds one account with a cash balance, fills
 * orders at once (market orders at the symbol's last fill price, else at its product's starting
 * price from starting-prices.json beside the program; limit orders at their price), moves the
 * account's position on each fill and raises events for connect, disconnect, fill and position
 * change. A symbol that went flat stays in the positions at 0. The API host is only recorded;
 * nothing is sent over a network.
 */
using System.Text.Json;

namespace FuturesAI.SinoPac.Sor;

public sealed record SorResult(bool IsSuccess, string Message);

public sealed record SorAccount(string Id, string Name, string Currency);

public sealed record SorBalance(string AccountId, string Currency, decimal Amount, decimal UnrealizedPnl, decimal Equity);

public sealed record SorPosition(string AccountId, string Symbol, int Quantity, decimal AveragePrice, decimal UnrealizedPnl);

public sealed record SorFill(string OrderId, string AccountId, string Symbol, bool IsBuy, int Quantity, decimal Price);

public sealed class SorClient
{
    public const decimal InitialBalance = 1_000_000m;

    private readonly object _lock = new();
    private readonly Dictionary<string, decimal> _lastPrices = [];
    private readonly Dictionary<string, decimal> _startingPrices;
    private readonly Dictionary<string, (int Quantity, decimal AveragePrice)> _positions = [];
    private decimal _cash = InitialBalance;
    private int _orderCount;

    public SorClient(string applicationName, bool isProduction)
    {
        ApplicationName = applicationName;
        IsProduction = isProduction;

        var pricesFile = Path.Combine(AppContext.BaseDirectory, "starting-prices.json");
        _startingPrices = File.Exists(pricesFile)
            ? JsonSerializer.Deserialize<Dictionary<string, decimal>>(File.ReadAllText(pricesFile)) ?? []
            : [];
    }

    public string ApplicationName { get; }
    public bool IsProduction { get; }
    public string Host { get; private set; } = string.Empty;
    public bool IsConnected { get; private set; }
    public SorAccount? Account { get; private set; }

    public event EventHandler? Connected;
    public event EventHandler? Disconnected;
    public event EventHandler<SorFill>? OrderFilled;
    public event EventHandler<SorPosition>? PositionChanged;

    public SorResult Connect(string host, string userId, string password)
    {
        if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(password))
        {
            return new SorResult(false, "帳號或密碼不可為空白");
        }

        lock (_lock)
        {
            Host = host;
            Account ??= new SorAccount("F" + userId.Trim().ToUpperInvariant(), userId.Trim(), "TWD");
            IsConnected = true;
        }

        Connected?.Invoke(this, EventArgs.Empty);
        return new SorResult(true, "登入成功");
    }

    public void Disconnect()
    {
        if (!IsConnected)
        {
            return;
        }

        IsConnected = false;
        Disconnected?.Invoke(this, EventArgs.Empty);
    }

    public IReadOnlyList<SorAccount> GetAccounts() =>
        IsConnected && Account is not null ? [Account] : [];

    /// <summary>
    /// Sets the price market orders for the symbol fill at.
    /// </summary>
    public void SetLastPrice(string symbol, decimal price)
    {
        lock (_lock)
        {
            _lastPrices[symbol] = price;
        }
    }

    public SorBalance GetBalance(string accountId)
    {
        lock (_lock)
        {
            var unrealized = _positions.Sum(pair => UnrealizedPnl(pair.Key, pair.Value));
            return new SorBalance(accountId, Account?.Currency ?? "TWD", _cash, unrealized, _cash + unrealized);
        }
    }

    public IReadOnlyList<SorPosition> GetPositions(string accountId)
    {
        lock (_lock)
        {
            return _positions
                .Select(pair => new SorPosition(accountId, pair.Key, pair.Value.Quantity, pair.Value.AveragePrice, UnrealizedPnl(pair.Key, pair.Value)))
                .ToList();
        }
    }

    /// <summary>
    /// A price of 0 places a market order.
    /// </summary>
    public SorResult PlaceOrder(string accountId, string symbol, bool isBuy, int quantity, decimal price)
    {
        SorFill fill;
        SorPosition position;

        lock (_lock)
        {
            if (!IsConnected || Account is null)
                return new SorResult(false, "尚未登入");
            if (Account.Id != accountId)
                return new SorResult(false, $"帳號 {accountId} 不存在");
            if (quantity <= 0)
                return new SorResult(false, "委託數量須大於0");

            // The product code is the symbol without its month letter and year digit: TXFA7 is TXF.
            if (price <= 0
                && !_lastPrices.TryGetValue(symbol, out price)
                && !_startingPrices.TryGetValue(symbol.Length > 2 ? symbol[..^2] : symbol, out price))
                return new SorResult(false, $"商品 {symbol} 無成交價, 無法以市價成交");

            _lastPrices[symbol] = price;
            fill = new SorFill($"{++_orderCount:D6}", accountId, symbol, isBuy, quantity, price);
            position = Move(accountId, symbol, isBuy ? quantity : -quantity, price);
        }

        OrderFilled?.Invoke(this, fill);
        PositionChanged?.Invoke(this, position);
        return new SorResult(true, fill.OrderId);
    }

    private SorPosition Move(string accountId, string symbol, int change, decimal price)
    {
        _positions.TryGetValue(symbol, out var held);
        var quantity = held.Quantity + change;
        var average = held.AveragePrice;

        if (held.Quantity == 0 || Math.Sign(held.Quantity) == Math.Sign(change))
        {
            // Opening or adding: the average moves toward the fill price.
            average = (held.AveragePrice * Math.Abs(held.Quantity) + price * Math.Abs(change)) / Math.Abs(quantity);
        }
        else
        {
            // Closing part or all: the closed lots realize their profit into cash.
            var closed = Math.Min(Math.Abs(change), Math.Abs(held.Quantity));
            _cash += (price - held.AveragePrice) * closed * Math.Sign(held.Quantity);
            if (Math.Sign(quantity) != Math.Sign(held.Quantity))
                average = quantity == 0 ? 0 : price;
        }

        _positions[symbol] = (quantity, average);
        return new SorPosition(accountId, symbol, quantity, average, UnrealizedPnl(symbol, (quantity, average)));
    }

    private decimal UnrealizedPnl(string symbol, (int Quantity, decimal AveragePrice) held) =>
        _lastPrices.TryGetValue(symbol, out var last) ? (last - held.AveragePrice) * held.Quantity : 0m;
}
