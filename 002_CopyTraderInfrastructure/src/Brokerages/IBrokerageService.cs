/*
 * Declares the futures broker contract: sign in with a user id, password and API host, list
 * accounts, fill in each Account's balance and positions, submit orders, and sign out. UserId and
 * Status expose the session state. Sign-in, sign-out and order submission report their outcome as
 * a Result.
 */
using CopyTrader.Domain;

using RichillCapital.SharedKernel.Monads;

namespace CopyTrader.Infrastructure.Brokerages;

public interface IBrokerageService
{
    string UserId { get; }
    ConnectionStatus Status { get; }

    Task<Result> SignInAsync(
        string userId,
        string password,
        string apiHost,
        CancellationToken cancellationToken = default);

    Task<Result> SignOutAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Price defaults to 0m, so callers that leave it out send zero.
    /// </summary>
    Task<Result> SubmitOrderAsync(
        Account account,
        string symbol,
        TradeType tradeType,
        OrderType orderType,
        TimeInForce timeInForce,
        decimal quantity,
        decimal price = 0m,
        CancellationToken cancellationToken = default);


    /// <summary>
    /// Query and populate the all <see cref="Account"/>s.
    /// </summary>
    Result<IEnumerable<Account>> ListAccounts();

    /// <summary>
    /// Query and populate the specified <paramref name="account"/>'s balance.
    /// </summary>
    /// <param name="account">
    /// <see cref="Account"/> to query balance.
    /// </param>
    /// <returns>
    /// A task representing the asynchronous operation.
    /// </returns>
    Task GetAccountBalanceAsync(Account account);

    /// <summary>
    /// Query and populate the specified <paramref name="account"/>'s positions.
    /// </summary>
    /// <param name="account">
    /// <see cref="Account"/> to query positions.
    /// </param>
    /// <returns>
    /// A task representing the asynchronous operation.
    /// </returns>
    Task GetAccountPositionsAsync(Account account);
}
