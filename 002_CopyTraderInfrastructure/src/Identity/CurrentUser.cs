/*
 * Holds a settable sign-in flag that starts false.
 */
namespace CopyTrader.Infrastructure.Identity;

internal sealed class CurrentUser() : ICurrentUser
{
    public bool IsAuthenticated { get; set; } = false;
}
