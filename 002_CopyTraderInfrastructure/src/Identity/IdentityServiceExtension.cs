/*
 * Registers the sign-in holder as a singleton, so every consumer of ICurrentUser shares one
 * IsAuthenticated flag.
 */
using Microsoft.Extensions.DependencyInjection;


namespace CopyTrader.Infrastructure.Identity;

public static class IdentityServiceExtension
{
    public static IServiceCollection AddIdentity(this IServiceCollection services)
    {
        _ = services.AddSingleton<ICurrentUser, CurrentUser>();

        return services;
    }
}
