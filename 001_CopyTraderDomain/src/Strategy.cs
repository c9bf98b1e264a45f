/*
 * Holds a copied trading strategy as observable objects, so bound views see each change: a
 * Strategy owns one StrategyConfig and a list of StrategyPosition objects. Create builds a
 * strategy with the default config and no positions, while FromRawData builds one from a
 * charting-platform signal with a single position. Later signals go through UpdateFromRawData,
 * which refreshes symbol, signal time, profit and the matching position. Start, Stop and the
 * leverage, sensitivity and trading-symbol setters all edit the same config object that
 * IsParameterValid and the order checks read.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CopyTrader.Domain;

public sealed partial class Strategy : ObservableObject
{
    [ObservableProperty] private int _id;

    [ObservableProperty] private DateTimeOffset _expiredAt;
    [ObservableProperty] private string _name;
    [ObservableProperty] private string _displayName;
    [ObservableProperty] private string _symbol;
    [ObservableProperty] private DateTime _signalTime;
    /// <summary>
    /// Only ModifyLeverage sets this, and only when at least one position exists.
    /// </summary>
    [ObservableProperty] private int _orderQuantity;
    [ObservableProperty] private decimal _currentPnl;
    [ObservableProperty] private StrategyConfig _config;
    [ObservableProperty] private List<StrategyPosition> _positions;
    [ObservableProperty] private bool _enabled;
    [ObservableProperty] private RateLimit _rateLimit;

    private Strategy(
        int id,
        string symbol,
        string name,
        string displayName,
        DateTime signalTime,
        decimal currentPnl,
        List<StrategyPosition> positions,
        StrategyConfig config,
        RateLimit rateLimit,
        DateTimeOffset expiredAt)
    {
        Id = id;
        Symbol = symbol;
        Name = name;
        DisplayName = displayName;
        SignalTime = signalTime;
        CurrentPnl = currentPnl;
        Positions = positions;
        Config = config;
        RateLimit = rateLimit;
        ExpiredAt = expiredAt;
        // Computed once at construction by comparing local now with ExpiredAt; nothing in this
        // class recomputes it as time passes.
        Enabled = DateTime.Now <= ExpiredAt;
    }

    /// <summary>
    /// A strategy from Create or FromRawData starts with leverage and sensitivity 0, so this stays
    /// false until ModifyLeverage and ModifySensitivity run, which clamp both to at least 1.
    /// </summary>
    public bool IsParameterValid => Config.Leverage > 0 && Config.Sensitivity > 0 && RateLimit.IsValid();

    public static Strategy Create(
        int id,
        string symbol,
        string name,
        string displayName,
        DateTimeOffset expiredAt)
    {
        var positions = new List<StrategyPosition>();

        return new Strategy(
            id,
            symbol,
            name,
            displayName,
            DateTime.Now,
            decimal.Zero,
            positions,
            StrategyConfig.Default(),
            RateLimit.Default(),
            expiredAt);
    }

    public static Strategy FromRawData(MultiChartsSignalRawData rawData)
    {
        // Adds 19000000 to the date number to get yyyyMMdd digits and pads the time to four
        // digits, e.g. SignalTime "930" becomes "0930", read as 09:30; non-numeric input throws.
        DateTime ParseTime(MultiChartsSignalRawData rawData) =>
            DateTime.ParseExact(
                (19000000 + int.Parse(rawData.SignalDate)).ToString() + int.Parse(rawData.SignalTime).ToString("0000"),
                "yyyyMMddHHmm",
                null);

        // The raw signal yields exactly one position, stamped with the current UTC time.
        var positions = new List<StrategyPosition>
        {
            new(
                rawData.Symbol,
                decimal.Parse(rawData.EntryPrice),
                int.Parse(rawData.CurrentPosition),
                DateTimeOffset.UtcNow)
        };

        // The id is random in 1 to 1000, and the display name starts empty.
        return new Strategy(
            new Random().Next(1, 1001),
            rawData.Symbol,
            rawData.StrategyName,
            string.Empty,
            ParseTime(rawData),
            decimal.Parse(rawData.CurrentPnl),
            positions,
            StrategyConfig.Default(),
            RateLimit.Default(),
            DateTimeOffset.MaxValue);
    }

    public void Start()
    {
        Config.IsActive = true;
    }

    public void Stop()
    {
        Config.IsActive = false;
    }

    public void UpdateFromRawData(MultiChartsSignalRawData rawData)
    {
        Symbol = rawData.Symbol;

        // Same conversion as ParseTime in FromRawData; a parse failure here throws after Symbol
        // has already changed.
        SignalTime = DateTime.ParseExact(
            (19000000 + int.Parse(rawData.SignalDate)).ToString() + int.Parse(rawData.SignalTime).ToString("0000"),
            "yyyyMMddHHmm",
            null);

        CurrentPnl = decimal.Parse(rawData.CurrentPnl);

        // Only a position whose symbol matches the signal is updated; if none matches, no position
        // is added.
        var position = Positions.FirstOrDefault(position => position.Symbol == rawData.Symbol);

        position?.Update(
            decimal.Parse(rawData.EntryPrice),
            int.Parse(rawData.CurrentPosition));
    }

    public void ModifyLeverage(int leverage)
    {
        // Values below 1 are stored as 1.
        Config.Leverage = leverage < 1 ? 1 : leverage;

        var position = Positions.FirstOrDefault();

        if (position is null)
        {
            return;
        }

        // Example: leverage 3 and a first position of quantity 2 give an OrderQuantity of 6; the
        // stored leverage is used, so a value below 1 counts as 1.
        OrderQuantity = Config.Leverage * position.Quantity;
    }

    public void ModifySensitivity(int sensitivity)
    {
        // Values below 1 are stored as 1, as for leverage.
        Config.Sensitivity = sensitivity < 1 ? 1 : sensitivity;
    }

    public void SetTradingSymbol(string tradingSymbol)
    {
        Config.TradingSymbol = tradingSymbol;
    }
}

public sealed partial class StrategyPosition : ObservableObject
{
    [ObservableProperty] private string _symbol;
    [ObservableProperty] private decimal _entryPrice;
    [ObservableProperty] private int _quantity;
    [ObservableProperty] private DateTimeOffset _entryTime;

    public StrategyPosition(
        string symbol,
        decimal entryPrice,
        int quantity,
        DateTimeOffset entryTime)
    {
        Symbol = symbol;
        EntryPrice = entryPrice;
        Quantity = quantity;
        EntryTime = entryTime;
    }

    public void Update(
        decimal price,
        int quantity)
    {
        EntryPrice = price;
        Quantity = quantity;
    }
}

public sealed partial class StrategyConfig : ObservableObject
{
    [ObservableProperty] private bool _isActive;
    [ObservableProperty] private string _tradingSymbol;
    [ObservableProperty] private int _leverage;
    [ObservableProperty] private int _sensitivity;

    public StrategyConfig(
        bool isActive,
        string tradingSymbol,
        int leverage,
        int sensitivity)
    {
        IsActive = isActive;
        TradingSymbol = tradingSymbol;
        Leverage = leverage;
        Sensitivity = sensitivity;
    }

    public static StrategyConfig Default() =>
        new(
            false /* IsActive */,
            string.Empty /* TradingSymbol */,
            0 /* Leverage */,
            0 /* Sensitivity */);
}
