/*
 * Turns signal-server events into domain events sent through an IMessenger. Most of these helpers
 * first log an informational line through SendInformation. Every helper returns the same messenger
 * so calls can be chained. SendVersionReceived logs every version sync but raises the
 * invalid-version event only when the check fails. SendOrderSignal converts the wire-format order
 * message into an OrderSignalReceivedDomainEvent, then logs it and sends it. SendPositionChangeLog
 * logs one line per change log entry and raises no event.
 */
using CommunityToolkit.Mvvm.Messaging;

using CopyTrader.Domain;
using CopyTrader.Domain.Events.SignalServer;
using CopyTrader.Infrastructure.Resources.Contracts;
using CopyTrader.Modules;

namespace CopyTrader.Infrastructure.Resources;

internal static class ResourceServiceMessagingExtensions
{
    private const string MessagePrefix = "[SignalServer]";

    internal static IMessenger SendSubscriptions(
        this IMessenger messenger,
        IEnumerable<Strategy> strategies)
    {
        // Count() enumerates the strategies for the log text, and the same sequence, not a copied
        // list, is then placed in the event.
        messenger
            .SendInformation($"{MessagePrefix} 接收策略訂閱清單資訊. 策略訂閱數量: {strategies.Count()}")
            .Send(new SubscriptionsReceivedDomainEvent()
            {
                Strategies = strategies
            });
        return messenger;
    }

    internal static IMessenger SendHeartbeat(this IMessenger messenger)
    {
        messenger.Send(new SignalServerHeartbeatDomainEvent());
        return messenger;
    }

    internal static IMessenger SendInvalidVersion(
        this IMessenger messenger,
        string message)
    {
        messenger.Send(new InvalidVersionDomainEvent()
        {
            Message = message
        });
        return messenger;
    }

    internal static IMessenger SendConnected(this IMessenger messenger)
    {
        messenger
            .SendInformation($"{MessagePrefix} 已連線至伺服器")
            .Send(new SignalServerConnectedDomainEvent());
        return messenger;
    }

    internal static IMessenger SendDisconnected(this IMessenger messenger)
    {
        messenger
            .SendInformation($"{MessagePrefix} 已斷開伺服器連線")
            .Send(new SignalServerDisconnectedDomainEvent());
        return messenger;
    }

    internal static IMessenger SendReconnected(this IMessenger messenger)
    {
        messenger
            .SendInformation($"{MessagePrefix} 已重新連線至伺服器")
            .Send(new SignalServerReconnectedDomainEvent());
        return messenger;
    }

    internal static IMessenger SendReconnecting(this IMessenger messenger)
    {
        messenger
            .SendInformation($"{MessagePrefix} 正在重新連線至伺服器")
            .Send(new SignalServerReconnectingDomainEvent());
        return messenger;
    }

    internal static IMessenger SendVersionReceived(
        this IMessenger messenger,
        bool isValid,
        string message)
    {
        // The sync message is logged whether or not the version is valid; only the invalid case
        // also sends InvalidVersionDomainEvent.
        messenger.SendInformation($"{MessagePrefix} 版本同步完成. {message}");
        if (!isValid)
        {
            messenger.SendInvalidVersion(message);
        }

        return messenger;
    }

    internal static IMessenger SendOrderSignal(
        this IMessenger messenger,
        OrderSignalMessage message)
    {
        var @event = new OrderSignalReceivedDomainEvent()
        {
            StrategyId = message.StrategyId,
            TradeType = message.Bs.ToLower() switch
            {
                "b" => TradeType.Buy,
                "s" => TradeType.Sell,
                _ => TradeType.None
            },
            Symbol = message.Symbol,
            Quantity = message.Qty,
            DateTime = message.DateTime,
        };

        // The log line interpolates @event, so its text comes from the event's ToString.
        messenger
            .SendInformation($"{MessagePrefix} 接收到策略訊號: {@event}")
            .Send(@event);

        return messenger;
    }

    internal static IMessenger SendPositionChangeLog(
        this IMessenger messenger,
        IEnumerable<PositionChangeLogMessage> logs)
    {
        foreach (var log in logs)
        {
            messenger.SendInformation(
                $"{MessagePrefix} 接收策略部位變動紀錄. 策略: {log.StrategyId}, 商品: {log.Symbol}, 部位: {log.PreviousPosition} → {log.CurrentPosition}, 價格: {log.Price}, 時間: {log.DateTime:yyyy/MM/dd HH:mm:ss}");
        }

        return messenger;
    }
}
