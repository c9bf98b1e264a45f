/*
 * Adds no services and returns the same collection, so registration calls can chain.
 */
using Microsoft.Extensions.DependencyInjection;

namespace CopyTrader.Infrastructure.Notifications;

public static class NotificationServiceExtensions
{
    public static IServiceCollection AddNotifications(
        this IServiceCollection services)
    {
        return services;
    }
}
