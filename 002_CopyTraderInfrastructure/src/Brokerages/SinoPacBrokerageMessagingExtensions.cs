/*
 * Extension methods on IMessenger that turn each brokerage change into an information text for
 * display plus a typed domain event for subscribers. Each passes the text first, then the event,
 * and returns the same messenger so calls chain. Connection events carry only their type; the fill
 * event carries the order id, and account and position updates forward an event the caller built.
 */
using CopyTrader.Domain.Events.Brokerages;
using CopyTrader.Modules;

using CommunityToolkit.Mvvm.Messaging;

namespace CopyTrader.Infrastructure.Brokerages;

internal static class SinoPacBrokerageMessagingExtensions
{
    private const string MessagePrefix = "[SOR API]";

    /// <summary>
    /// The user id goes only into the event, not into the displayed text.
    /// </summary>
    internal static IMessenger SendConnected(this IMessenger messenger, string userId)
    {
        messenger
            .SendInformation($"{MessagePrefix} 已連線")
            .Send(new BrokerageConnectedDomainEvent { UserId = userId });

        return messenger;
    }

    internal static IMessenger SendDisconnected(this IMessenger messenger)
    {
        messenger
            .SendInformation($"{MessagePrefix} 已斷線")
            .Send(new BrokerageDisconnectedDomainEvent());

        return messenger;
    }

    internal static IMessenger SendReconnecting(this IMessenger messenger)
    {
        messenger
            .SendInformation($"{MessagePrefix} 重新連線中")
            .Send(new BrokerageReconnectingDomainEvent());

        return messenger;
    }

    internal static IMessenger SendConnecting(this IMessenger messenger)
    {
        messenger
            .SendInformation($"{MessagePrefix} 連線中")
            .Send(new BrokerageConnectingDomainEvent());

        return messenger;
    }

    internal static IMessenger SendDisconnecting(this IMessenger messenger)
    {
        messenger
            .SendInformation($"{MessagePrefix} 斷線中")
            .Send(new BrokerageDisconnectingDomainEvent());

        return messenger;
    }

    internal static IMessenger SendOrderExecuted(this IMessenger messenger, string orderId)
    {
        // Plain concatenation, so id "A1" ends the text with ": A1", and a null id leaves nothing
        // after the colon.
        messenger
            .SendInformation($"{MessagePrefix} 委託已成交 委託編號: " + orderId)
            .Send(new BrokerageOrderExecutedDomainEvent { OrderId = orderId });

        return messenger;
    }

    internal static IMessenger SendDomesticAccountUpdate(
        this IMessenger messenger,
        BrokerageAccountUpdatedDomainEvent domainEvent)
    {
        // The event is formatted into the text through its ToString, then sent unchanged.
        messenger
            .SendInformation($"{MessagePrefix} 接收內期帳務資訊: {domainEvent}")
            .Send(domainEvent);

        return messenger;
    }

    /// <summary>
    /// Same event type as the domestic update; only the text differs, so subscribers to that type
    /// receive both.
    /// </summary>
    internal static IMessenger SendOverseaAccountUpdate(
        this IMessenger messenger,
        BrokerageAccountUpdatedDomainEvent domainEvent)
    {
        messenger
            .SendInformation($"{MessagePrefix} 接收外期帳務資訊: {domainEvent}")
            .Send(domainEvent);

        return messenger;
    }

    internal static IMessenger SendPositionUpdate(
        this IMessenger messenger,
        BrokeragePositionUpdatedDomainEvent domainEvent)
    {
        messenger
            .SendInformation($"{MessagePrefix} 接收部位資訊: {domainEvent}")
            .Send(domainEvent);

        return messenger;
    }
}
