/*
 * Keeps one SignalR hub connection to the signal server and turns its traffic into messenger
 * messages for the rest of the app. SignInAsync must run first. It disposes any earlier
 * connection, builds a new one from the stored server address and the user id, attaches lifecycle
 * events and server-method handlers, then starts it. CheckVersionAsync, GetPositionDetailsAsync
 * and SignOutAsync only send over that connection and return an Invalid result while it is null;
 * any replies come back through the handlers. The Closed handler disposes its own connection and
 * clears the field only while it still holds that connection.
 */
using CommunityToolkit.Mvvm.Messaging;
using CopyTrader.Domain.Abstractions.Storage.Settings;
using CopyTrader.Domain.Events.SignalServer;
using CopyTrader.Infrastructure.Resources.Contracts;
using CopyTrader.Modules;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using RichillCapital.SharedKernel;
using RichillCapital.SharedKernel.Monads;

namespace CopyTrader.Infrastructure.Resources;

internal sealed class ResourceService : IResourceService
{
    private readonly ILogger<ResourceService> _logger;
    private readonly IUserSettingsStorageManager _userSettingsStorageManager;
    private readonly IMessenger _messenger;

    /// <summary>
    /// Null until SignInAsync builds it, and null again after sign-out or close; every public
    /// method checks it before use.
    /// </summary>
    private HubConnection? _connection;

    public ResourceService(
        ILogger<ResourceService> logger,
        IUserSettingsStorageManager userSettingsStorageManager,
        IMessenger messenger)
    {
        _logger = logger;
        _userSettingsStorageManager = userSettingsStorageManager;
        _messenger = messenger;
    }

    public async Task<Result> CheckVersionAsync(
        Version version,
        CancellationToken cancellationToken = default)
    {
        if (_connection == null)
            return Result.Failure(Error.Invalid("Connection is not established"));

        try
        {
            _messenger.SendInformation($"[SignalServer] 正在同步伺服器版本 {version} ...");
            await _connection.InvokeAsync(
                "CheckVersion",
                $"{version.Major}.{version.Minor}.{version.Build}",
                cancellationToken);

            return Result.Success;
        }
        catch (Exception ex)
        {
            return Result.Failure(Error.Unexpected(ex.Message));
        }
    }

    public async Task<Result> GetPositionDetailsAsync(int strategyId, CancellationToken cancellationToken = default)
    {
        if (_connection == null)
            return Result.Failure(Error.Invalid("Connection is not established"));

        try
        {
            _messenger.SendInformation("[SignalServer] 正在取得策略部位資訊  ...");
            // The positions are not this call's result; they come back through the
            // PositionDetailsReceived handler.
            await _connection.InvokeAsync(
                "GetPositionDetails",
                strategyId,
                cancellationToken);

            return Result.Success;
        }
        catch (Exception ex)
        {
            return Result.Failure(Error.Unexpected(ex.Message));
        }
    }

    public async Task GetPositionChangeLogAsync(int strategyId, CancellationToken cancellationToken = default) =>
        await InvokeQueryAsync("GetPositionChangeLog", [strategyId], cancellationToken);

    public async Task GetTransactionsAsync(int strategyId, CancellationToken cancellationToken = default) =>
        await InvokeQueryAsync("GetTransactions", [strategyId], cancellationToken);

    public async Task GetSubscriptionsAsync(CancellationToken cancellationToken = default) =>
        await InvokeQueryAsync("GetSubscriptions", [], cancellationToken);

    /// <summary>
    /// Replies come back through the handlers registered in SignInAsync; failures are logged.
    /// </summary>
    private async Task InvokeQueryAsync(string methodName, object?[] args, CancellationToken cancellationToken)
    {
        if (_connection == null)
        {
            _messenger.SendError("[SignalServer] Connection is not established");
            return;
        }

        try
        {
            await _connection.InvokeCoreAsync(methodName, args, cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to invoke {method}", methodName);
            _messenger.SendError($"[SignalServer] {methodName} 失敗: {ex.Message}");
        }
    }

    public async Task<Result> SignInAsync(
        string userId,
        CancellationToken cancellationToken = default)
    {
        // The progress message goes out before validation, so it appears even when an empty userId
        // is rejected.
        _messenger.SendInformation("[SignalServer] 正在建立連線 ...");

        if (string.IsNullOrWhiteSpace(userId))
            return Result.Failure(Error.Invalid("userId is required"));

        try
        {
            // The earlier connection is disposed first so its socket and handlers do not live on
            // beside the new one; a disposal error aborts sign-in.
            if (_connection != null)
            {
                await _connection.DisposeAsync();
                _connection = null;
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to dispose existing connection");
            _messenger.SendError("[SignalServer] 連線建立失敗");
            return Result.Failure(Error.Unexpected(ex.Message));
        }

        var settings = _userSettingsStorageManager.Read().ThrowIfNull();
        // Trimming the trailing slash makes a base address with or without a final '/' give the
        // same "/ws" URL; the user id goes through ToBase64 before entering the query.
        var serverUrl = $"{settings.Value.SignalServerBaseAddress.TrimEnd('/')}" + $"/ws?userId={userId.ToBase64()}";

        _logger.LogInformation("Building connection to SignalR server, Url: {url}", serverUrl);

        if (!Uri.TryCreate(serverUrl, UriKind.Absolute, out _))
        {
            _logger.LogError("Failed to connect to SignalR server. Invalid server url");
            return Result.Failure(Error.Invalid("Invalid server url"));
        }

        if (_connection == null)
        {
            // Reconnection uses RetryPolicy, which never returns null, so the client keeps
            // retrying instead of giving up.
            _connection = new HubConnectionBuilder()
                .WithUrl(serverUrl)
                .ConfigureLogging(logging =>
                {
                    logging.AddConsole();
                    logging.SetMinimumLevel(LogLevel.Information);
                })
            .WithAutomaticReconnect(new RetryPolicy())
                .Build();
        }

        // These handlers attach to the newly built connection, so each sign-in registers them
        // exactly once.
        _connection.Reconnecting += exception =>
        {
            _logger.LogWarning(exception, "Reconnecting to signal server");
            _messenger.SendReconnecting();
            return Task.CompletedTask;
        };

        _connection.Reconnected += connectionId =>
        {
            _logger.LogInformation("Reconnected to SignalR server");
            _messenger.SendReconnected();
            return Task.CompletedTask;
        };

        // After disposal the field is null, so later calls report "Connection is not established"
        // until SignInAsync runs again.
        var connection = _connection;
        _connection.Closed += async exception =>
        {
            _logger.LogError(exception, "SignalR connection closed");
            await connection.DisposeAsync();
            if (_connection == connection)
                _connection = null;
            _messenger.SendDisconnected();
        };

        // The heartbeat's integer payload is ignored.
        _connection.On<int>("Heartbeat", _ => _messenger.SendHeartbeat());
        _connection.On<bool, string>("CheckVersionReceived",
            (isValid, message) => _messenger.SendVersionReceived(isValid, message));
        _connection.On<OrderSignalMessage>(
            "OrderSignalReceived",
            signal =>
            {
                _logger.LogInformation("Order signal received: {signal}", signal);
                _messenger.SendOrderSignal(signal);
            });

        _connection.On<string>(
            "AbortReasonReceived",
            reason =>
            {
                _messenger.SendWarning($"連線被伺服器強制結束 - {reason}");
                _messenger.Send(new SignalServerAbortReasonReceivedDomainEvent
                {
                    Reason = reason,
                });
            });

        _connection.On<IEnumerable<SubscriptionMessage>, IEnumerable<StrategyMessage>>(
            "SubscriptionsReceived",
            (subscriptions, strategies) =>
            {
                // Joins strategies to subscriptions by StrategyId: a strategy with no subscription
                // is dropped, and among duplicates the first subscription wins. For example,
                // strategies 1, 2 and 3 with subscriptions for 1 and 3 yield two Strategy objects,
                // each expiring at its subscription's ExpiredAt in local time.
                var subscribedStrategies = new List<CopyTrader.Domain.Strategy>();

                foreach (var strategy in strategies)
                {
                    var subscription = subscriptions.FirstOrDefault(s => s.StrategyId == strategy.Id);
                    if (subscription == null)
                        continue;

                    subscribedStrategies.Add(CopyTrader.Domain.Strategy.Create(
                        strategy.Id,
                        strategy.SymbolRoot,
                        strategy.Name,
                        strategy.DisplayName,
                        subscription.ExpiredAt.ToLocalTime()));
                }

                _messenger.SendSubscriptions(subscribedStrategies);
            });

        _connection.On<int, IEnumerable<PositionDetailMessage>>("PositionDetailsReceived", HandlePositionDetailsReceived);
        _connection.On<int, IEnumerable<TransactionMessage>>("TransactionsReceived", HandleTransactionsReceived);
        _connection.On<int, IEnumerable<PositionChangeLogMessage>>(
            "PositionChangeLogReceived",
            (_, logs) => _messenger.SendPositionChangeLog(logs));

        return await StartConnectionAsync(cancellationToken);
    }

    public async Task<Result> SignOutAsync(CancellationToken cancellationToken = default)
    {
        if (_connection == null)
            return Result.Failure(Error.Invalid("Connection is not established"));

        try
        {
            _messenger.SendInformation("[SignalServer] 正在關閉連線 ...");
            // StopAsync gets no token, so cancellation cannot interrupt the stop; if it throws,
            // the field keeps the old connection.
            await _connection.StopAsync();
            _connection = null;
            return Result.Success;
        }
        catch (Exception ex)
        {
            return Result.Failure(Error.Unexpected(ex.Message));
        }
    }

    private async Task<Result> StartConnectionAsync(
        CancellationToken cancellationToken = default)
    {
        if (_connection == null)
            return Result.Failure(Error.Invalid("Connection is not established"));

        try
        {
            // A malformed server address is refused as Invalid before the connection is built; a
            // UriFormatException here becomes Invalid too, and any other failure Unexpected. The
            // connected message is sent only after a successful start.
            await _connection.StartAsync(cancellationToken);
            _logger.LogInformation("Connection to SignalR server established");
            _messenger.SendConnected();
            return Result.Success;
        }
        catch (UriFormatException)
        {
            _logger.LogError("Failed to connect to SignalR server. Invalid server url");
            return Result.Failure(Error.Invalid("Invalid server url"));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to connect to SignalR server");
            return Result.Failure(Error.Unexpected(ex.Message));
        }
    }

    private void HandleTransactionsReceived(int strategyId, IEnumerable<TransactionMessage> transactions)
    {
        // Each transaction in the batch is forwarded as its own event; an empty batch sends none.
        foreach (var transaction in transactions)
        {
            this._messenger.Send(new TransactionReceivedDomainEvent
            {
                StrategyId = strategyId,
                Transaction = MapToDomainTransaction(transaction),
            });
        }
    }

    private void HandlePositionDetailsReceived(int strategyId, IEnumerable<PositionDetailMessage> positions)
    {
        // Select is deferred, so each position becomes a StrategyPosition, with its time in local
        // time, only when a receiver enumerates Positions.
        this._messenger.Send(new PositionDetailReceivedDomainEvent
        {
            StrategyId = strategyId,
            Positions = positions.Select(p => new CopyTrader.Domain.StrategyPosition(
                p.Symbol,
                p.AveragePrice,
                p.Qty,
                p.DateTime.ToLocalTime())),
        });
    }

    internal static CopyTrader.Domain.Transaction MapToDomainTransaction(TransactionMessage? transaction)
    {
        // A null message becomes a placeholder with zero numbers, empty strings and
        // DateTimeOffset.MinValue, so receivers always get a non-null Transaction.
        return transaction is null
            ? new CopyTrader.Domain.Transaction(0, 0, 0, string.Empty, 0, 0, 0, DateTimeOffset.MinValue, 0, string.Empty, string.Empty)
            : new CopyTrader.Domain.Transaction(
                transaction.Id,
                transaction.StrategyId,
                transaction.InternalOrderId,
                transaction.Symbol,
                transaction.Price,
                transaction.Commission,
                transaction.Tax,
                transaction.Datetime,
                transaction.Qty,
                transaction.Bs,
                transaction.PositionType
            );
    }
}
