/*
 * Links a user to a strategy until the given expiry instant.
 */
namespace CopyTrader.Infrastructure.Resources.Contracts;

public sealed record SubscriptionMessage(string UserId, int StrategyId, DateTimeOffset ExpiredAt);
