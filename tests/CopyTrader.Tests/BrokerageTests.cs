/*
 * Builds the SinoPac brokerage service from the container, with a settings store that holds
 * nothing and one strong-reference messenger the tests register handlers on. It then checks that
 * sign-in and orders are refused, and traces the position messages from three market orders.
 */
using CommunityToolkit.Mvvm.Messaging;

using CopyTrader.Domain;
using CopyTrader.Domain.Abstractions.Storage.Settings;
using CopyTrader.Domain.Events.Brokerages;
using CopyTrader.Infrastructure.Brokerages;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using RichillCapital.SharedKernel.Monads;

namespace CopyTrader.Tests;

public class BrokerageTests
{
    /// <summary>
    /// Read always reports no settings, and Write succeeds without storing anything.
    /// </summary>
    private sealed class NoSettings : IUserSettingsStorageManager
    {
        public Maybe<UserSettings> Read() => Maybe<UserSettings>.Null;
        public Result Write(UserSettings userSettings) => Result.Success;
    }

    private static (IBrokerageService Service, IMessenger Messenger) Build()
    {
        var provider = new ServiceCollection()
            .AddLogging()
            .AddSingleton<IMessenger>(new StrongReferenceMessenger())
            .AddSingleton<IUserSettingsStorageManager, NoSettings>()
            .AddSinoPacBrokerage()
            .BuildServiceProvider();
        // The messenger is registered as one instance, so the copy taken from the root provider is
        // the same one the scoped service sends on.
        var scope = provider.CreateScope();
        return (scope.ServiceProvider.GetRequiredService<IBrokerageService>(), provider.GetRequiredService<IMessenger>());
    }

    [Fact]
    public async Task Sign_in_refuses_a_blank_password_and_orders_before_sign_in()
    {
        var (service, _) = Build();

        // A whitespace password fails sign-in, so Status never reaches Connected and the order
        // below is refused before any symbol mapping.
        Assert.True((await service.SignInAsync("user", " ", "127.0.0.1:6003")).IsFailure);
        var order = await service.SubmitOrderAsync(new Account("SinoPac", "FUSER", "user"), "TXF", TradeType.Buy, OrderType.Limit, TimeInForce.IOC, 1, 100);
        Assert.True(order.IsFailure);
    }

    [Fact]
    public async Task Market_orders_fill_from_a_fresh_start_and_positions_report_both_sides()
    {
        var (service, messenger) = Build();
        var positions = new List<BrokeragePositionUpdatedDomainEvent>();
        var connected = new List<BrokerageConnectedDomainEvent>();
        messenger.Register<BrokeragePositionUpdatedDomainEvent>(this, (_, e) => positions.Add(e));
        messenger.Register<BrokerageConnectedDomainEvent>(this, (_, e) => connected.Add(e));

        Assert.True((await service.SignInAsync("user", "secret", "127.0.0.1:6003")).IsSuccess);
        var account = Assert.Single(service.ListAccounts().Value);
        await service.GetAccountBalanceAsync(account);
        // There is one balance because this Account object is new from ListAccounts. The balances
        // taken during sign-in went to other objects.
        Assert.Equal(1_000_000m, Assert.Single(account.Balances).Amount);
        Assert.Equal("user", Assert.Single(connected).UserId);

        // Open long 1, reverse to short 2, then close.
        foreach (var (tradeType, quantity) in new[] { (TradeType.Buy, 1), (TradeType.Sell, 3), (TradeType.Buy, 2) })
        {
            Assert.True((await service.SubmitOrderAsync(account, "MXF", tradeType, OrderType.Market, TimeInForce.IOC, quantity)).IsSuccess);
        }

        await service.GetAccountPositionsAsync(account);

        // Buy 1 gives +1 (Long 1, Short 0), Sell 3 gives −2 (Long 0, Short 2) and Buy 2 gives 0
        // (both 0). The final pair comes from GetAccountPositionsAsync, which still lists flat MXF
        // at 0. No last price is set, so fills rely on a starting price for MXF.
        Assert.Equal(
            ["Long 1", "Short 0", "Long 0", "Short 2", "Long 0", "Short 0", "Long 0", "Short 0"],
            positions.Select(p => $"{p.Side.Name} {p.Quantity}"));
        // The broker's month code is cut off again, so every message names MXF.
        Assert.All(positions, p => Assert.Equal("MXF", p.Symbol));
    }
}
