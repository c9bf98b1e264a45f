/*
 * Registers the strategy file storage as a singleton, so the application shares one watcher field
 * and one last-line cache.
 */
using CopyTrader.Modules;

using Microsoft.Extensions.DependencyInjection;

namespace CopyTrader.Infrastructure.Storage.Strategies;

public static class StrategyFileStorageServiceExtensions
{
    public static IServiceCollection AddStrategyFileStorage(this IServiceCollection services)
    {
        services.AddSingleton<IStrategyFileStorage, StrategyFileStorage>();

        return services;
    }
}
