/*
 * Runs the main window of the copy-trading station. It takes messenger domain events from the
 * brokerage, the signal server and strategy sources and copies them into bindable collections and
 * status texts. Orders come from two places: server order signals in
 * HandleOrderSignalReceivedDomainEvent, and position changes read from watched strategy files in
 * OnNewSignal. Both pass the same account, strategy and global rate-limit checks before
 * SubmitOrderAsync. CurrentAccount is the shared state that picks which balances are shown and
 * which account gets orders. No handler receives anything until InitializeAsync enables
 * cross-thread collection access and registers them all.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CopyTrader.Desktop.Common;
using CopyTrader.Desktop.Models;
using CopyTrader.Desktop.Services;
using CopyTrader.Desktop.ViewModels.Settings;
using CopyTrader.Desktop.ViewModels.Strategies;
using CopyTrader.Desktop.Views.Instruments;
using CopyTrader.Desktop.Views.Settings;
using CopyTrader.Desktop.Views.Strategies;
using CopyTrader.Desktop.Views.Identity;
using CopyTrader.Domain;
using CopyTrader.Domain.Events;
using CopyTrader.Domain.Events.Brokerages;
using CopyTrader.Domain.Events.SignalServer;
using CopyTrader.Infrastructure.Brokerages;
using CopyTrader.Infrastructure.Identity;
using CopyTrader.Infrastructure.Resources;
using CopyTrader.Modules;
using System.Windows;

namespace CopyTrader.Desktop.ViewModels;

public sealed partial class MainViewModel : ViewModel
{
    /// <summary>
    /// Status line for the brokerage API link. Each signal-server heartbeat rewrites it; a
    /// brokerage connection does not set it here.
    /// </summary>
    [ObservableProperty]
    private string _apiStatusText = "API 連線狀態: 未連線";

    /// <summary>
    /// Time since the brokerage connected. Each heartbeat recomputes it from
    /// _apiConnectionStartedTime, and a brokerage disconnect sets it to zero.
    /// </summary>
    [ObservableProperty]
    private TimeSpan? _apiConnectionElapsedTime;

    [ObservableProperty]
    private bool _isAuthenticated;

    [ObservableProperty]
    private string _title = string.Empty;

    [ObservableProperty]
    private string _defaultSymbol = string.Empty;

    [ObservableProperty]
    private string _lineNotifyToken = string.Empty;

    /// <summary>
    /// Decides whether a brokerage connection also signs in to the resource service. For
    /// SignalOriginTypes.Client that sign-in is skipped.
    /// </summary>
    [ObservableProperty]
    private SignalOriginTypes _signalOrigin;

    /// <summary>
    /// Station-wide daily counter of orders and lots. StartAll and strategy activation refuse to
    /// proceed while it is not valid, and each successful server-signal or strategy-file order
    /// raises it.
    /// </summary>
    [ObservableProperty]
    private RateLimit _rateLimit = RateLimit.GlobalDefault();

    /// <summary>
    /// The account that receives orders and whose balances fill Balances. The first account the
    /// brokerage reports becomes current, and every change runs OnCurrentAccountChanged.
    /// </summary>
    [ObservableProperty]
    private Account? _currentAccount;

    [ObservableProperty]
    private Strategy? _selectedStrategy;

    /// <summary>
    /// The view binds these collections, and messenger handlers may change them from other threads.
    /// That is why InitializeAsync enables synchronization on each one.
    /// </summary>
    public ObservableCollection<LogModel> Logs { get; } = [];
    public ObservableCollection<Account> Accounts { get; } = [];
    public ObservableCollection<Balance> Balances { get; } = [];
    public ObservableCollection<BrokeragePosition> Positions { get; } = [];
    public ObservableCollection<Strategy> Strategies { get; } = [];

    /// <summary>
    /// Changing the directory re-evaluates StartMonitorCommand, which is enabled only while the
    /// directory is non-empty.
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(StartMonitorCommand))]
    private string _targetDirectory = string.Empty;

    [ObservableProperty]
    private string _currentGateway = "國內";
    public IEnumerable<string> Gateways { get; private set; } = ["國內", "國外"];

    [ObservableProperty]
    private bool _isMonitorStarted;

    private readonly object _loggerLock = new();
    /// <summary>
    /// When an append would bring Logs to 2,000 entries, the oldest 500 are queued for removal
    /// first, so the list drops back to about 1,500.
    /// </summary>
    private const int MaxLogs = 2_000;
    private const int RemoveLogsCount = 500;

    public bool ShouldAutoScroll { get; set; }

    [ObservableProperty]
    private bool _canConnect;

    [ObservableProperty]
    private string _serverStatusText = "連線狀態: 未連線";

    [ObservableProperty]
    private TimeSpan? _connectionElapsedTime;
    /// <summary>
    /// Set when the signal server connects or reconnects, cleared on disconnect. Heartbeats derive
    /// ConnectionElapsedTime from it.
    /// </summary>
    private DateTime? _connectionStartedTime;

    private DateTime? _apiConnectionStartedTime;
    private readonly IMessenger _messenger;
    private readonly ICurrentUser _currentUser;
    private readonly IResourceService _resourceService;
    private readonly IBrokerageService _brokerageService;
    private readonly ResetRateLimitTimerFactory _timerFactory;
    private readonly IStrategyFileStorage _strategyFileStorage;

    /// <summary>
    /// Kept in a field so the timer stays referenced for the life of the view model. Its callback
    /// closes the application.
    /// </summary>
    private readonly System.Threading.Timer _resetTimer;

    /// <summary>
    /// Raised after each IsActive change on any strategy's Config has been handled, including
    /// changes the handler itself turned back.
    /// </summary>
    public Action? StrategyIsActiveChanged;

    public MainViewModel(
        IWindowService windowService,
        IDialogService dialogService,
        IMessageBoxService messageBoxService,
        IResourceService resourceService,
        IBrokerageService brokerageService,
        ResetRateLimitTimerFactory timerFactory,
        IMessenger messenger,
        ICurrentUser currentUser,
        IStrategyFileStorage strategyFileStorage)
        : base(
            windowService,
            dialogService,
            messageBoxService)
    {
        _messenger = messenger;
        _currentUser = currentUser;
        _resourceService = resourceService;
        _brokerageService = brokerageService;
        _timerFactory = timerFactory;
        _strategyFileStorage = strategyFileStorage;

        // The factory decides when the reset fires; ResetTimerCallback is the only work done at
        // that time.
        _resetTimer = _timerFactory.CreateResetRateLimitTimer(ResetTimerCallback);
    }

    protected override Task InitializeAsync()
    {
        // Each collection gets its own lock object, so WPF accepts changes made by messenger
        // handlers on non-UI threads.
        BindingOperations.EnableCollectionSynchronization(Logs, new object());
        BindingOperations.EnableCollectionSynchronization(Accounts, new object());
        BindingOperations.EnableCollectionSynchronization(Balances, new object());
        BindingOperations.EnableCollectionSynchronization(Positions, new object());
        BindingOperations.EnableCollectionSynchronization(Strategies, new object());

        // Every handler is registered with this view model as recipient.
        _messenger.Register<SystemLogDomainEvent>(this, HandleSystemLogDomainEvent);
        _messenger.Register<UserSignedInDomainEvent>(this, HandleUserSignedInDomainEvent);
        _messenger.Register<BrokerageConnectedDomainEvent>(this, HandleBrokerageConnectedDomainEvent);
        _messenger.Register<BrokerageDisconnectedDomainEvent>(this, HandleBrokerageDisconnectedDomainEvent);
        _messenger.Register<BrokerageAccountUpdatedDomainEvent>(this, HandleAccountUpdatedDomainEvent);
        _messenger.Register<BrokeragePositionUpdatedDomainEvent>(this, HandlePositionUpdatedDomainEvent);
        _messenger.Register<BrokerageOrderExecutedDomainEvent>(this, HandleOrderExecutedDomainEvent);
        _messenger.Register<SignalServerConnectedDomainEvent>(this, HandleSignalServerConnectedDomainEvent);
        _messenger.Register<SignalServerDisconnectedDomainEvent>(this, HandleSignalServerDisconnectedDomainEvent);
        _messenger.Register<SignalServerReconnectedDomainEvent>(this, HandleSignalServerReconnectedDomainEvent);
        _messenger.Register<SignalServerReconnectingDomainEvent>(this, HandleSignalServerReconnectingDomainEvent);
        _messenger.Register<SignalServerHeartbeatDomainEvent>(this, HandleSignalServerHeartbeatDomainEvent);
        _messenger.Register<InvalidVersionDomainEvent>(this, HandleInvalidVersionDomainEvent);
        _messenger.Register<SignalServerAbortReasonReceivedDomainEvent>(this, HandleAbortDomainEvent);
        _messenger.Register<OrderSignalReceivedDomainEvent>(this, HandleOrderSignalReceivedDomainEvent);
        _messenger.Register<TransactionReceivedDomainEvent>(this, HandleTransactionReceivedDomainEvent);
        _messenger.Register<PositionDetailReceivedDomainEvent>(this, HandlePositionDetailsReceivedDomainEvent);
        _messenger.Register<SubscriptionsReceivedDomainEvent>(this, HandleSubscriptionsReceivedDomainEvent);

        return Task.CompletedTask;
    }

    [RelayCommand]
    public async Task QueryBrokerageStrategyPositionsAsync()
    {
        if (SelectedStrategy is null)
        {
            return;
        }

        // Only success is checked here; the returned value is not read, and the dialog receives
        // just the selected strategy.
        var result = await _resourceService.GetPositionDetailsAsync(SelectedStrategy.Id);

        if (result.IsFailure)
        {
            LogError(result.Error.Message);

            return;
        }

        var dialog = _dialogService.GetDialog<StrategyPositionsDialog>();

        if (dialog.DataContext is not StrategyPositionsViewModel viewModel)
        {
            return;
        }

        viewModel.Strategy = SelectedStrategy;

        dialog.ShowDialog();
    }

    private async void HandleBrokerageConnectedDomainEvent(object recipient, BrokerageConnectedDomainEvent domainEvent)
    {
        // Recorded before the early return, so heartbeats report API elapsed time for both signal
        // origins.
        _apiConnectionStartedTime = DateTime.Now;

        // Client-origin signals need no resource-service sign-in, so in that case the sign-in
        // event is never sent.
        if (SignalOrigin == SignalOriginTypes.Client)
        {
            return;
        }

        var result = await _resourceService.SignInAsync(domainEvent.UserId);

        if (result.IsFailure)
        {
            LogError(result.Error.Message);

            return;
        }

        // This view model also receives the event, in HandleUserSignedInDomainEvent, which logs
        // the sign-in and rewrites Title.
        _messenger.Send(new UserSignedInDomainEvent
        {
            UserId = domainEvent.UserId,
            SignalOrigin = SignalOrigin,
        });
    }

    private async void HandleBrokerageDisconnectedDomainEvent(object recipient, BrokerageDisconnectedDomainEvent message)
    {
        // The start time is cleared along with the display, so later heartbeats leave the elapsed
        // time at zero.
        _apiConnectionStartedTime = null;
        ApiConnectionElapsedTime = TimeSpan.Zero;

        // Accounts, their positions and the balances go before sign-out. Clearing CurrentAccount
        // makes ValidateAccount reject orders until an account is reported again.
        RemoveBrokerageAccounts();

        await _resourceService.SignOutAsync();
    }

    private void HandleAccountUpdatedDomainEvent(object recipient, BrokerageAccountUpdatedDomainEvent message)
    {
        // Updates with an unknown currency are dropped entirely, even for an account not yet
        // listed.
        if (message.Currency == Currency.Unknown)
        {
            return;
        }

        // An account not yet listed is created with its first balance from this message. An
        // account already in the list has its balance in that currency updated.
        var account = Accounts.FirstOrDefault(a => a.Id == message.AccountId);

        if (account is null)
        {
            account = new Account("SinoPac", message.AccountId, message.AccountName);
            account.Balances.Add(Balance.Create(message.Balance, message.Currency));

            Accounts.Add(account);

            // The first account seen becomes current, which runs OnCurrentAccountChanged.
            if (CurrentAccount is null)
            {
                CurrentAccount = account;
            }
        }
        else
        {
            account.UpdateBalance(message.Currency, message.Balance, message.UnrealizedPnl, message.Equity);
        }

        // Balances mirrors only the current account; updates for other accounts change nothing
        // visible.
        if (CurrentAccount!.Id == account.Id)
        {
            Balances.Clear();

            foreach (var balance in account.Balances)
            {
                Balances.Add(balance);
            }
        }
    }

    private void HandlePositionUpdatedDomainEvent(object recipient, BrokeragePositionUpdatedDomainEvent message)
    {
        // Positions for accounts not in Accounts are ignored, so an account must be reported
        // before its positions show.
        if (Accounts.FirstOrDefault(account => account.Id == message.AccountId) is null)
        {
            return;
        }

        // A row is identified by account, symbol and side together, so one symbol reported with
        // two sides gives two rows.
        var brokeragePosition = Positions.FirstOrDefault(position =>
            position.AccountId == message.AccountId &&
            position.Symbol == message.Symbol &&
            position.Side == message.Side);

        if (brokeragePosition is null)
        {
            brokeragePosition = new BrokeragePosition(
                message.AccountId,
                message.Side,
                message.Symbol,
                message.AveragePrice,
                message.Quantity,
                message.UnrealizedPnl);

            Positions.Add(brokeragePosition);

            return;
        }

        // The existing object is updated in place, so it keeps its row in the bound Positions
        // collection. A zero quantity still leaves the row.
        brokeragePosition.AccountId = message.AccountId;
        brokeragePosition.Side = message.Side;
        brokeragePosition.Symbol = message.Symbol;
        brokeragePosition.AveragePrice = message.AveragePrice;
        brokeragePosition.Quantity = message.Quantity;
        brokeragePosition.UnrealizedPnl = message.UnrealizedPnl;
    }

    private async void HandleOrderExecutedDomainEvent(object recipient, BrokerageOrderExecutedDomainEvent message)
    {
        // Each execution refreshes the balance and positions of the current account.
        await UpdateAccountAndPositionsAsync();
    }

    private void RemoveBrokerageAccounts()
    {
        // ToList takes a snapshot, because removing from an ObservableCollection while enumerating
        // it throws InvalidOperationException.
        Accounts
            .ToList()
            .ForEach(account =>
            {
                RemoveAccountPositions(account);
                Accounts.Remove(account);
            });

        CurrentAccount = null;
        Balances.Clear();
    }

    private void RemoveAccountPositions(Account account)
    {
        // Same snapshot pattern; only positions carrying this account's id are removed.
        Positions
            .Where(position => position.AccountId == account.Id)
            .ToList()
            .ForEach(position => Positions.Remove(position));
    }

    /// <summary>
    /// Generated hook for CurrentAccount changes. A null value returns at once and leaves the lists
    /// as they are.
    /// </summary>
    async partial void OnCurrentAccountChanged(Account? value)
    {
        if (value is null)
        {
            return;
        }

        Balances.Clear();
        Positions.Clear();

        // Polls every 500 ms until the new account holds at least one balance. It then copies the
        // balances and asks the brokerage for a fresh balance and positions.
        while (!value.Balances.Any())
        {
            await Task.Delay(500);
        }

        value.Balances.ForEach(balance => Balances.Add(balance));

        await UpdateAccountAndPositionsAsync();
    }

    private void ResetTimerCallback(object? _)
    {
        // The timer callback runs off the UI thread, so the notice and the shutdown go to the UI
        // dispatcher through a blocking Invoke.
        Application.Current.Dispatcher.Invoke(() =>
        {
            MessageBox.Show("每日重置，請重新登入", "重置通知", MessageBoxButton.OK, MessageBoxImage.Information);
            Application.Current.Shutdown();
        });
    }

    [RelayCommand]
    private void OpenLogDirectory()
    {
        // Resolves a Logs folder beside the executing assembly. A missing location or directory
        // throws InvalidOperationException before Explorer starts.
        var logDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location
            ?? throw new InvalidOperationException("Installation location not found."))
            ?? throw new InvalidOperationException("無法取得安裝路徑"), "Logs");

        System.Diagnostics.Process.Start("explorer.exe", logDirectory);
    }

    [RelayCommand]
    private void OpenInstallLocation()
    {
        // An unresolved location falls back to an empty argument for Explorer.
        var installLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;

        System.Diagnostics.Process.Start("explorer.exe", installLocation);
    }

    [RelayCommand]
    private void OpenInstrumentsDialog()
    {
        _dialogService.ShowDialog<InstrumentsDialog>();
    }

    [RelayCommand]
    private void OpenGlobalSettings()
    {
        _dialogService.ShowDialog<GlobalSettingsDialog>();
    }

    [RelayCommand]
    private void OpenSignInDialog()
    {
        _dialogService.ShowDialog<SignInDialog>();
    }

    [RelayCommand]
    private void StartAll()
    {
        // The global limit and every strategy's parameters must be valid before any strategy
        // starts. The message names only the first invalid strategy found.
        if (!RateLimit.IsValid())
        {
            _messageBoxService.ShowFailure("請先設定總體策略每日委託上限");
            return;
        }

        if (Strategies.Any(s => !s.IsParameterValid))
        {
            var invalidStrategy = Strategies.First(s => !s.IsParameterValid);
            _messageBoxService.ShowFailure($"請先設定策略 {invalidStrategy.DisplayName} 參數");
            return;
        }

        // Only enabled strategies that are not already active are started. ToList fixes that set
        // before any Start call runs.
        Strategies
            .Where(strategy => !strategy.Config.IsActive && strategy.Enabled)
            .ToList()
            .ForEach(strategy => strategy.Start());
    }

    [RelayCommand]
    private void StopAll()
    {
        // Nothing stops unless the user confirms; then only active strategies are stopped.
        if (!_messageBoxService.RequestConfirm("確定要停止所有策略?"))
        {
            return;
        }

        Strategies
            .Where(strategy => strategy.Config.IsActive)
            .ToList()
            .ForEach(strategy => strategy.Stop());
    }

    [RelayCommand]
    private void OpenStrategySettings()
    {
        if (SelectedStrategy is null)
        {
            return;
        }

        // The dialog opens only when its DataContext is a StrategySettingsViewModel, which is
        // bound to the selected strategy first.
        var dialog = _dialogService.GetDialog<StrategySettingsDialog>();

        if (dialog.DataContext is not StrategySettingsViewModel viewModel)
        {
            return;
        }

        viewModel.Bind(SelectedStrategy);

        dialog.ShowDialog();
    }

    [RelayCommand]
    private async Task TestOrderAsync()
    {
        if (CurrentAccount is null)
        {
            return;
        }

        // The test order is fixed: buy 1 lot of DefaultSymbol as an IOC limit order at price 1. It
        // is sent only after the user confirms the summary.
        var tradeType = TradeType.Buy;
        var orderType = OrderType.Limit;

        int quantity = 1;
        int price = 1;

        var question = new StringBuilder()
            .Append("此功能將實際送出委託至交易所，是否確認要進行委託測試?")
            .AppendLine($"帳號: {CurrentAccount.Id}")
            .AppendLine($"買賣別: {tradeType}")
            .AppendLine($"委託類型: {orderType}")
            .AppendLine($"商品: {DefaultSymbol}")
            .AppendLine($"數量: {quantity}")
            .AppendLine($"價格: {price}")
            .ToString();

        if (!_messageBoxService.RequestConfirm(question))
        {
            return;
        }

        // The account list is fetched again and matched by id, so the order uses the brokerage's
        // current entry for CurrentAccount. A missing id stops with an error log.
        var accountsResult = _brokerageService.ListAccounts();

        if (accountsResult.IsFailure)
        {
            LogError($"無法取得帳戶資訊. {accountsResult.Error}");
            return;
        }

        var account = accountsResult.Value.FirstOrDefault(x => x.Id == CurrentAccount.Id);

        if (account is null)
        {
            LogError($"交易帳號 {CurrentAccount.Id} 不存在.");
            return;
        }

        var result = await _brokerageService.SubmitOrderAsync(account, DefaultSymbol, tradeType, orderType, TimeInForce.IOC, quantity, price);

        if (result.IsFailure)
        {
            LogError($"委託測試失敗. {result.Error}");

            return;
        }

        LogInformation("委託測試成功");
    }

    private void HandleUserSignedInDomainEvent(object recipient, UserSignedInDomainEvent domainEvent)
    {
        // The title shows user id, signal origin and the executing assembly version, separated by
        // tabs.
        LogInformation("使用者 " + domainEvent.UserId + " 身分驗證完成");

        Title = new StringBuilder()
            .Append($"永豐期貨顧問跟單機 - 使用者: {domainEvent.UserId}\t")
            .Append($"訊號來源: {domainEvent.SignalOrigin}\t")
            .Append($"版本 [{Assembly.GetExecutingAssembly().GetName().Version}]")
            .ToString();
    }

    /// <summary>
    /// First of the three checks every order passes: account, then strategy, then global rate
    /// limit. Each logs its own reason, and the first failure skips the rest.
    /// </summary>
    private bool ValidateAccount()
    {
        if (CurrentAccount is null)
        {
            LogWarning("無法下單。 無選取的交易帳戶，請先進行交易連線取得交易帳戶。");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Looks up the strategy by id; an unknown id logs a warning and blocks the order.
    /// </summary>
    private bool ValidateStrategy(int strategyId)
    {
        var strategy = Strategies.FirstOrDefault(strategy => strategy.Id == strategyId);

        if (strategy is null)
        {
            LogWarning($"無法下單。 找不到指定策略 Id={strategyId}");
            return false;
        }

        return ValidateStrategy(strategy);
    }

    private bool ValidateStrategy(Strategy strategy)
    {
        // A strategy that cannot place orders is reported at information level. Otherwise its own
        // daily limit decides.
        if (!strategy.CanPlaceOrder())
        {
            LogInformation("要送出委託請先啟動策略: " + strategy.Name);
            return false;
        }

        return CheckStrategyRateLimit(strategy);
    }

    private bool CheckStrategyRateLimit(Strategy strategy)
    {
        // Checked before submitting. Counters rise only after a successful order, in
        // AfterPlaceOrder.
        if (strategy.RateLimit.IsExceeded())
        {
            LogWarning($"策略 {strategy.Name} 已達每日委託次數上限 {strategy.RateLimit}");
            return false;
        }

        return true;
    }

    private bool CheckRateLimit()
    {
        // Same check against the station-wide RateLimit, which all strategies share.
        if (RateLimit.IsExceeded())
        {
            LogWarning($"已達每日委託次數上限 {RateLimit}");

            return false;
        }

        return true;
    }

    [RelayCommand]
    public async Task SelectTargetDirectoryAsync()
    {
        // A blank choice, or the directory already loaded, leaves everything unchanged.
        var directory = _dialogService.SelectDirectory(TargetDirectory);

        if (string.IsNullOrWhiteSpace(directory) || directory == TargetDirectory)
        {
            return;
        }

        // Only *.txt files in the chosen directory are read as strategies.
        var result = await _strategyFileStorage.ReadStrategiesAsync(directory, "*.txt");

        if (result.IsFailure)
        {
            _messageBoxService.ShowFailureResult(result);

            return;
        }

        _messageBoxService.ShowSuccess($"策略載入完成. 共{result.Value.Count()}");

        // Setting TargetDirectory enables monitoring. The strategies just read then replace the
        // previous list in full.
        TargetDirectory = directory;

        Strategies.Clear();
        result.Value
            .ToList()
            .ForEach(strategy =>
            {
                // Each loaded strategy's Config is watched, so IsActive changes go through
                // HandleStrategyIsActiveChanged.
                strategy
                    .Config
                    .PropertyChanged += (_, e) => HandleStrategyIsActiveChanged(strategy, e);

                Strategies.Add(strategy);
            });
    }

    [RelayCommand(CanExecute = nameof(CanStartMonitor))]
    private Task StartMonitorAsync()
    {
        // File changes arrive through OnNewSignal and parse errors through OnWatcherException.
        // IsMonitorStarted becomes true only when monitoring actually started.
        var result = _strategyFileStorage.StartMonitoring(TargetDirectory, OnNewSignal, OnWatcherException);

        if (result.IsFailure)
        {
            LogError(result.Error.Message);

            return Task.CompletedTask;
        }

        IsMonitorStarted = true;

        LogInformation("策略監控服務已啟動: " + TargetDirectory);

        return Task.CompletedTask;
    }

    [RelayCommand]
    private Task StopMonitorAsync()
    {
        // On failure IsMonitorStarted keeps its value and only an error is logged.
        var result = _strategyFileStorage.StopMonitoring();

        if (result.IsFailure)
        {
            LogError(result.Error.Message);

            return Task.CompletedTask;
        }

        IsMonitorStarted = false;

        LogInformation("策略監控服務已停止");

        return Task.CompletedTask;
    }

    private void OnWatcherException(object? sender, WatcherExceptionEvent e)
    {
        // Reports the file path, the line that failed and the exception message.
        LogError($"【{e.Path}檔案解析異常】 | 資料行: {e.Line} | 錯誤訊息: {e.Exception.Message}");
    }

    [RelayCommand]
    private async Task UpdateAccountAndPositionsAsync()
    {
        if (CurrentAccount is null)
        {
            return;
        }

        // The brokerage's account list is read to find the entry for CurrentAccount. The results
        // of the two get calls below are not read here.
        var result = _brokerageService.ListAccounts();

        if (result.IsFailure)
        {
            LogError(result.Error.Message);
            return;
        }

        var account = result.Value.FirstOrDefault(a => a.Id == CurrentAccount.Id);

        if (account is null)
        {
            LogError($"Account {CurrentAccount.Id} not found.");

            return;
        }

        await _brokerageService.GetAccountBalanceAsync(account);
        await _brokerageService.GetAccountPositionsAsync(account);
    }

    private bool CanStartMonitor()
    {
        // Enables StartMonitorCommand only once a directory has been chosen.
        return !string.IsNullOrEmpty(TargetDirectory);
    }

    private void OnNewSignal(
        object? sender,
        RawDataEvent<MultiChartsSignalRawData> e)
    {
        // Each record is matched to a strategy by name, and records with unknown names are
        // skipped. CurrentPosition must parse as an integer, or int.Parse throws.
        foreach (var rawData in e.RawData)
        {
            var strategy = Strategies.FirstOrDefault(strategy => strategy.Name == rawData.StrategyName);

            if (strategy is not null)
            {
                var currentPosition = int.Parse(rawData.CurrentPosition);

                // An order is considered only when the reported position differs from the
                // strategy's first position. HandlePositionChangedAsync runs synchronously up to
                // its first await, so it reads the old quantity before UpdateFromRawData applies
                // the new data.
                if (strategy.Positions.First().Quantity != currentPosition)
                {
                    HandlePositionChangedAsync(strategy, rawData);
                }

                strategy.UpdateFromRawData(rawData);
            }
        }
    }

    private async void HandlePositionChangedAsync(Strategy strategy, MultiChartsSignalRawData rawData)
    {
        // Same account, strategy and global checks as server signals, in the same order.
        if (!ValidateAccount() || !ValidateStrategy(strategy) || !CheckRateLimit())
        {
            return;
        }

        var symbol = WhichSymbol(strategy);

        if (string.IsNullOrEmpty(symbol))
        {
            LogWarning("無法送出委託，請設定預設下單商品或指定策略下單商品。");
            return;
        }

        // Example: the file reports 3 and the strategy held 1, with leverage 2. The change is +2,
        // giving a Buy of 4 lots. A report of -1 against 1 gives -2, a Sell of 2 times the
        // leverage.
        var quantityChanged = int.Parse(rawData.CurrentPosition) - strategy.Positions.First().Quantity;

        var tradeType = quantityChanged > 0 ? TradeType.Buy : TradeType.Sell;
        int quantity = Math.Abs(quantityChanged) * strategy.Config.Leverage;

        // Sent to the current account as a market IOC order with price 0. Failures are logged and
        // nothing else follows; a success counts the lots sent.
        var result = await _brokerageService.SubmitOrderAsync(CurrentAccount!, symbol, tradeType, OrderType.Market, TimeInForce.IOC, quantity, price: 0);

        if (result.IsFailure)
        {
            LogError(result.Error.Message);

            return;
        }

        AfterPlaceOrder(strategy, CurrentAccount!.Id, tradeType, symbol, quantity);
    }

    /// <summary>
    /// The strategy's own trading symbol wins, otherwise DefaultSymbol is used. An empty result
    /// blocks the order.
    /// </summary>
    private string WhichSymbol(Strategy strategy)
    {
        if (!strategy.HasSpecifiedTradingSymbol())
        {
            if (string.IsNullOrEmpty(DefaultSymbol))
            {
                return string.Empty;
            }

            return DefaultSymbol;
        }

        return strategy.Config.TradingSymbol;
    }

    public void LogDebug(string message) => Log(LogModel.Debug(message));
    public void LogInformation(string message) => Log(LogModel.Info(message));
    public void LogWarning(string message) => Log(LogModel.Warning(message));
    public void LogError(string message) => Log(LogModel.Error(message));

    private void Log(LogModel model)
    {
        // Example: at 1,999 entries, 500 removals are queued and then one add, which leaves 1,500.
        // The entries to remove are read on the UI thread, which alone changes Logs.
        if (Logs.Count + 1 >= MaxLogs)
        {
            foreach (var log in Application.Current.Dispatcher.Invoke(() => Logs.Take(RemoveLogsCount).ToList()))
            {
                Application.Current.Dispatcher.BeginInvoke(() => Logs.Remove(log));
            }
        }

        // BeginInvoke queues the add on the UI dispatcher behind any removals queued above, so
        // callers on any thread return without waiting for it.
        Application.Current.Dispatcher.BeginInvoke(() => Logs.Add(model));

        // Set on every log so the view can scroll to the newest entry.
        ShouldAutoScroll = true;
    }

    private void HandleSystemLogDomainEvent(object recipient, SystemLogDomainEvent domainEvent)
    {
        // Entries from this event keep the level and message sent with it.
        Log(new LogModel(domainEvent.Level, domainEvent.Message, true));
    }

    private void HandleSubscriptionsReceivedDomainEvent(object recipient, SubscriptionsReceivedDomainEvent message)
    {
        foreach (var strategy in message.Strategies)
        {
            // Only strategies with a new Id are added and hooked, so a repeated subscription list
            // adds no duplicate rows and no second handler.
            if (!Strategies.Any(existingStrategy => existingStrategy.Id == strategy.Id))
            {
                strategy.Config.PropertyChanged += (_, e) => HandleStrategyIsActiveChanged(strategy, e);

                Strategies.Add(strategy);
            }
        }
    }

    private void HandleSignalServerReconnectedDomainEvent(object recipient, SignalServerReconnectedDomainEvent domainEvent)
    {
        // A reconnect restarts the elapsed-time clock from now.
        var now = DateTime.Now;

        ServerStatusText = $"SignalServer 已連線 {now:T}";

        _connectionStartedTime = now;

        // CanConnect is false while connected or reconnecting, and true only after a disconnect.
        CanConnect = false;
    }

    private void HandleSignalServerReconnectingDomainEvent(object recipient, SignalServerReconnectingDomainEvent domainEvent)
    {
        ServerStatusText = "SignalServer 重新連線中";

        CanConnect = false;
    }

    private async void HandleSignalServerConnectedDomainEvent(object recipient, SignalServerConnectedDomainEvent domainEvent)
    {
        var now = DateTime.Now;

        ServerStatusText = $"SignalServer 已連線 {now:T}";
        CanConnect = false;
        _connectionStartedTime = now;

        // After each connect the running assembly version is checked; a failed call is only
        // logged.
        var result = await _resourceService.CheckVersionAsync(Assembly.GetExecutingAssembly().GetName().Version);

        if (result.IsFailure)
        {
            LogError(result.Error.Message);
        }
    }

    private void HandleSignalServerDisconnectedDomainEvent(object recipient, SignalServerDisconnectedDomainEvent domainEvent)
    {
        ServerStatusText = "SignalServer 未連線";

        _connectionStartedTime = null;
        ConnectionElapsedTime = TimeSpan.Zero;
        CanConnect = true;
    }

    private void HandleSignalServerHeartbeatDomainEvent(object recipient, SignalServerHeartbeatDomainEvent message)
    {
        var now = DateTime.Now;

        ServerStatusText = $"SignalServer 已連線 {now:T}";

        // Example: connected at 10:00:00 with a heartbeat at 10:05:30 gives 00:05:30. With no
        // start time the previous value stays.
        if (_connectionStartedTime.HasValue)
        {
            ConnectionElapsedTime = now - _connectionStartedTime.Value;
        }

        // The brokerage status text is rewritten on each signal-server heartbeat. Only its elapsed
        // time depends on a recorded brokerage connection.
        ApiStatusText = $"SOR API 已連線 {now:T}";

        if (_apiConnectionStartedTime.HasValue)
        {
            ApiConnectionElapsedTime = now - _apiConnectionStartedTime.Value;
        }
    }

    private void HandleInvalidVersionDomainEvent(object recipient, InvalidVersionDomainEvent message)
    {
        // The message is shown first; then the sign-in window is hidden and the application shut
        // down on the UI thread.
        _messageBoxService.ShowFailure(message.Message);

        Application.Current.Dispatcher.Invoke(() =>
        {
            _windowService.HideWindow<SignInDialog>();
            Application.Current.Shutdown();
        });
    }

    private void HandleTransactionReceivedDomainEvent(object recipient, TransactionReceivedDomainEvent message)
    {
        var strategy = Strategies.FirstOrDefault(strategy => strategy.Id == message.StrategyId);

        if (strategy is null)
        {
            return;
        }

        // The transaction's DateTimeOffset is converted to local time for display.
        strategy.SignalTime = message.Transaction.DateTime.LocalDateTime;
    }

    private void HandlePositionDetailsReceivedDomainEvent(object recipient, PositionDetailReceivedDomainEvent message)
    {
        var strategy = Strategies.FirstOrDefault(a => a.Id == message.StrategyId);

        if (strategy is null)
        {
            return;
        }

        // The server's list replaces the strategy's positions. OnNewSignal later compares against
        // the first entry of this list.
        strategy.Positions.Clear();

        message.Positions
            .ToList()
            .ForEach(position => strategy.Positions.Add(position));
    }

    private void HandleAbortDomainEvent(object recipient, SignalServerAbortReasonReceivedDomainEvent message)
    {
        // An abort reason from the signal server is shown, then the application ends on the UI
        // thread.
        _messageBoxService.ShowFailure(message.Reason);

        Application.Current.Dispatcher.Invoke(() => Application.Current.Shutdown());
    }

    private async void HandleOrderSignalReceivedDomainEvent(object recipient, OrderSignalReceivedDomainEvent message)
    {
        var strategy = Strategies.FirstOrDefault(strategy => strategy.Id == message.StrategyId);

        if (strategy is null)
        {
            return;
        }

        // SignalTime is recorded even when the checks below reject the order.
        strategy.SignalTime = message.DateTime;

        if (!ValidateAccount() || !ValidateStrategy(message.StrategyId) || !CheckRateLimit())
        {
            return;
        }

        // Example: a signal for 2 lots with leverage 3 submits a market IOC order for 6 lots to
        // CurrentAccount.
        var quantity = message.Quantity * strategy.Config.Leverage;
        var result = await _brokerageService.SubmitOrderAsync(CurrentAccount!, message.Symbol, message.TradeType, OrderType.Market, TimeInForce.IOC, quantity, price: 0);

        if (result.IsFailure)
        {
            LogError("下單失敗: " + result.Error.Message);

            return;
        }

        // Counters are updated only after a successful submit, with the lots that were sent.
        AfterPlaceOrder(message.StrategyId, CurrentAccount!.Id, message.TradeType, message.Symbol, quantity);
    }

    private void AfterPlaceOrder(int strategyId, string accountId, TradeType tradeType, string symbol, int quantity)
    {
        // A strategy no longer in the list is skipped without a log.
        var strategy = Strategies.FirstOrDefault(strategy => strategy.Id == strategyId);

        if (strategy is not null)
        {
            AfterPlaceOrder(strategy, accountId, tradeType, symbol, quantity);
        }
    }

    private async void AfterPlaceOrder(Strategy strategy, string accountId, TradeType tradeType, string symbol, int quantity)
    {
        var title = $"策略 {strategy.Name} (Id={strategy.Id})\n";
        var body = $"委託送出成功. 帳號={accountId}, 買賣別={tradeType}, 商品: {symbol}, 口數: {quantity} | 範圍市價";

        LogInformation(title + body);

        // Each successful order adds one order, and the absolute quantity in lots, to both the
        // global and the strategy limit. A quantity of -2 counts as 2 lots.
        RateLimit.Increase(1, Math.Abs(quantity));

        strategy.RateLimit.Increase(1, Math.Abs(quantity));

        LogInformation(title + $"委託次數更新 {strategy.RateLimit} | 全部 {RateLimit}");
    }

    private void HandleStrategyIsActiveChanged(Strategy strategy, PropertyChangedEventArgs e)
    {
        // Only IsActive changes matter here; other Config properties are ignored.
        if (!e.PropertyName.Equals(nameof(StrategyConfig.IsActive)))
        {
            return;
        }

        var currentValue = strategy.Config.IsActive;

        if (currentValue)
        {
            // Activation is refused, and IsActive set back to false, when the global limit or the
            // strategy's parameters are invalid. Otherwise the user must confirm in
            // ActivateStrategyConfirmDialog, and cancelling sets it back too.
            if (!RateLimit.IsValid())
            {
                MessageBox.Show("請先設定總體策略每日委託上限");
                strategy.Config.IsActive = false;
                return;
            }

            if (!strategy.IsParameterValid)
            {
                MessageBox.Show("請先設定策略 " + strategy.DisplayName + " 參數");
                strategy.Config.IsActive = false;
                return;
            }

            var confirmDialog = new ActivateStrategyConfirmDialog();

            strategy.Config.IsActive = confirmDialog.ShowDialog() == true;
        }

        StrategyIsActiveChanged?.Invoke();

        // Logs only when IsActive still holds the value this call started with. A call whose
        // dialog turned the value back writes no message here.
        if (currentValue == strategy.Config.IsActive)
        {
            if (strategy.Config.IsActive)
            {
                LogInformation($"策略已啟動: {strategy.Name} | 跟單倍數: {strategy.Config.Leverage} | 委託上限: {strategy.RateLimit.LotsLimit}口 / {strategy.RateLimit.Limit}筆 | 敏感度: {strategy.Config.Sensitivity}");
            }
            else
            {
                LogInformation("策略已停止: " + strategy.Name);
            }
        }
    }
}
