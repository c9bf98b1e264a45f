/*
 * Holds a settable flag that says whether the current user is authenticated.
 */
namespace CopyTrader.Infrastructure.Identity;

public interface ICurrentUser
{
    bool IsAuthenticated { get; set; }
}
