/*
 * Declares the strategy data service contract. It signs in with a user id alone, fetches position
 * change logs, position details and transactions by strategy id, lists subscriptions and checks a
 * client version. Only sign-in, sign-out, position details and version checks return a Result.
 */
using RichillCapital.SharedKernel.Monads;

namespace CopyTrader.Infrastructure.Resources;

public interface IResourceService
{
    Task<Result> SignInAsync(string userId, CancellationToken cancellationToken = default);

    Task<Result> SignOutAsync(CancellationToken cancellationToken = default);

    Task GetPositionChangeLogAsync(int strategyId, CancellationToken cancellationToken = default);

    Task<Result> GetPositionDetailsAsync(int strategyId, CancellationToken cancellationToken = default);

    Task GetTransactionsAsync(int strategyId, CancellationToken cancellationToken = default);

    Task GetSubscriptionsAsync(CancellationToken cancellationToken = default);

    Task<Result> CheckVersionAsync(Version version, CancellationToken cancellationToken = default);
}
