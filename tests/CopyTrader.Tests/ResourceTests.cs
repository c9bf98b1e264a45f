/*
 * Runs a real signal server in-process and drives the resource service against it, checking
 * results through recorded domain events. xUnit builds one class instance per test, so each test
 * gets its own server, started in InitializeAsync and disposed after the test. A test signs in
 * first. It then calls the service, or posts to the server's HTTP endpoints as a pusher would, and
 * polls the recorded events for the expected one.
 */
using System.Net.Http.Json;

using CommunityToolkit.Mvvm.Messaging;

using CopyTrader.Domain;
using CopyTrader.Domain.Abstractions.Storage.Settings;
using CopyTrader.Domain.Events;
using CopyTrader.Domain.Events.SignalServer;
using CopyTrader.Infrastructure.Resources;

using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

using RichillCapital.SharedKernel.Monads;

using SignalServer;

namespace CopyTrader.Tests;

public sealed class ResourceTests : IAsyncLifetime
{
    private const string UserId = "A123456789";
    /// <summary>
    /// Port 0 lets the OS choose a free port. The 0.2 second heartbeat keeps waits short, and the
    /// 2.0.0 minimum is what makes version 1.2.3 too old below.
    /// </summary>
    private readonly WebApplication _server =
        SignalServerHost.Build(["--port", "0", "--HeartbeatSeconds", "0.2", "--MinimumVersion", "2.0.0"]);
    private readonly StrongReferenceMessenger _messenger = new();
    private readonly List<object> _events = [];

    /// <summary>
    /// Points the service at the given address. Write reports success without keeping anything.
    /// </summary>
    private sealed class Settings(string address) : IUserSettingsStorageManager
    {
        public Maybe<UserSettings> Read() => Maybe<UserSettings>.With(
            new UserSettings { UserId = UserId, ApiHost = "127.0.0.1", SignalServerBaseAddress = address });

        public Result Write(UserSettings userSettings) => Result.Success;
    }

    public async Task InitializeAsync() => await _server.StartAsync();

    public async Task DisposeAsync() => await _server.DisposeAsync();

    private IResourceService Resources(string address)
    {
        // StrongReferenceMessenger throws when a recipient registers twice for one message type,
        // so old registrations are dropped first. One test builds the service twice.
        _messenger.UnregisterAll(this);
        Record<SignalServerConnectedDomainEvent>();
        Record<SignalServerDisconnectedDomainEvent>();
        Record<SignalServerHeartbeatDomainEvent>();
        Record<SubscriptionsReceivedDomainEvent>();
        Record<InvalidVersionDomainEvent>();
        Record<PositionDetailReceivedDomainEvent>();
        Record<TransactionReceivedDomainEvent>();
        Record<OrderSignalReceivedDomainEvent>();
        Record<SignalServerAbortReasonReceivedDomainEvent>();
        Record<SystemLogDomainEvent>();

        return new ServiceCollection()
            .AddLogging()
            .AddSingleton<IMessenger>(_messenger)
            .AddSingleton<IUserSettingsStorageManager>(new Settings(address))
            .AddResources()
            .BuildServiceProvider()
            .GetRequiredService<IResourceService>();
    }

    /// <summary>
    /// Handlers may run off the test thread, so every add and read of the shared list is locked.
    /// </summary>
    private void Record<T>() where T : class =>
        _messenger.Register<T>(this, (_, message) => { lock (_events) _events.Add(message); });

    /// <summary>
    /// Polls every 50 ms, up to 100 times (about 5 seconds), for the first recorded T that passes
    /// match, or any T when match is null. Events are not removed, so asking twice for one type
    /// returns the same event.
    /// </summary>
    private async Task<T> Next<T>(Func<T, bool>? match = null)
    {
        for (var i = 0; i < 100; i++)
        {
            lock (_events)
            {
                if (_events.OfType<T>().FirstOrDefault(e => match?.Invoke(e) ?? true) is { } found)
                {
                    return found;
                }
            }

            await Task.Delay(50);
        }

        throw new TimeoutException(typeof(T).Name);
    }

    private async Task<IResourceService> SignedIn()
    {
        var resources = Resources(_server.Urls.First() + "/");
        Assert.True((await resources.SignInAsync(UserId)).IsSuccess);
        // Sign-in counts only once the connected event has been recorded, not just when the call
        // succeeds.
        await Next<SignalServerConnectedDomainEvent>();
        return resources;
    }

    [Fact]
    public async Task Sign_in_connects_receives_subscribed_strategies_and_heartbeats()
    {
        await SignedIn();

        var strategy = Assert.Single((await Next<SubscriptionsReceivedDomainEvent>()).Strategies);
        Assert.Equal((1, "Alpha", "TXF"), (strategy.Id, strategy.Name, strategy.Symbol));
        await Next<SignalServerHeartbeatDomainEvent>();
    }

    [Fact]
    public async Task An_old_version_raises_the_invalid_version_event()
    {
        var resources = await SignedIn();

        // The call itself succeeds. The rejection of a version under 2.0.0 arrives later as an
        // event naming that version.
        Assert.True((await resources.CheckVersionAsync(new Version(1, 2, 3))).IsSuccess);

        Assert.Contains("1.2.3", (await Next<InvalidVersionDomainEvent>()).Message);
    }

    [Fact]
    public async Task Position_details_transactions_and_change_log_come_back()
    {
        var resources = await SignedIn();

        Assert.True((await resources.GetPositionDetailsAsync(1)).IsSuccess);
        // These two results go unchecked; the events below show whether they worked.
        await resources.GetTransactionsAsync(1);
        await resources.GetPositionChangeLogAsync(1);

        var details = await Next<PositionDetailReceivedDomainEvent>();
        Assert.Equal(1, Assert.Single(details.Positions).Quantity);
        var transaction = await Next<TransactionReceivedDomainEvent>();
        Assert.Equal((1, "TXF", 23000m), (transaction.StrategyId, transaction.Transaction.Symbol, transaction.Transaction.Price));
        // The log line is expected to report strategy 1, symbol TXF and its position moving from 0
        // to 1.
        await Next<SystemLogDomainEvent>(log => log.Message.Contains("策略: 1, 商品: TXF, 部位: 0 → 1"));
    }

    [Fact]
    public async Task Pushed_order_signal_transactions_and_abort_reason_reach_the_messenger()
    {
        await SignedIn();
        using var http = new HttpClient { BaseAddress = new Uri(_server.Urls.First()) };

        // The final assert expects only ids 7 and 8, so this empty batch must raise no transaction
        // event.
        await http.PostAsJsonAsync($"/users/{UserId}/transactions/1", Array.Empty<object>());
        await http.PostAsJsonAsync($"/users/{UserId}/transactions/1", new[] { 7, 8 }.Select(id => new
        {
            id, strategyId = 1, internalOrderId = 100, symbol = "TXF", price = 23000, commission = 60,
            tax = 46, datetime = "2024-12-20T09:30:00", qty = 1, bs = "B", positionType = "Open",
        }));
        await http.PostAsJsonAsync($"/users/{UserId}/signals",
            new { strategyId = 1, symbol = "TXF", qty = 2, bs = "S", price = 23100, datetime = "2024-12-20T10:00:00" });
        await http.PostAsJsonAsync($"/users/{UserId}/abort", new { reason = "duplicate sign-in" });

        var signal = await Next<OrderSignalReceivedDomainEvent>();
        Assert.Equal((1, TradeType.Sell, "TXF", 2), (signal.StrategyId, signal.TradeType, signal.Symbol, signal.Quantity));
        Assert.Equal("duplicate sign-in", (await Next<SignalServerAbortReasonReceivedDomainEvent>()).Reason);
        // Transactions are read once, not polled, after the later signal and abort events are in,
        // so both must be recorded by then.
        lock (_events)
        {
            Assert.Equal([7L, 8L], _events.OfType<TransactionReceivedDomainEvent>().Select(t => t.Transaction.Id));
        }
    }

    [Fact]
    public async Task Sign_out_disconnects_and_later_queries_are_refused()
    {
        var resources = await SignedIn();

        Assert.True((await resources.SignOutAsync()).IsSuccess);

        await Next<SignalServerDisconnectedDomainEvent>();
        Assert.True((await resources.GetPositionDetailsAsync(1)).IsFailure);
    }

    [Fact]
    public async Task Sign_in_to_an_unreachable_server_fails()
    {
        // Nothing is expected to listen on loopback port 1, and "not a url" is not an address.
        // Both sign-ins must return failures.
        var resources = Resources("http://127.0.0.1:1");

        Assert.True((await resources.SignInAsync(UserId)).IsFailure);
        Assert.True((await Resources("not a url").SignInAsync(UserId)).IsFailure);
    }
}
