/*
 * Registers the settings storage manager with a scoped lifetime, so each DI scope gets its own
 * instance. It returns the same collection so calls can be chained.
 */
using CopyTrader.Domain.Abstractions.Storage.Settings;

using Microsoft.Extensions.DependencyInjection;

namespace CopyTrader.Infrastructure.Storage.Settings;

public static class UserStorageServiceExtensions
{
    public static IServiceCollection AddUserSettingsStorage(this IServiceCollection services)
    {
        services.AddScoped<IUserSettingsStorageManager, UserSettingsStorageManager>();
        return services;
    }
}
