/*
 * Registers the update service in dependency injection as scoped, so each scope gets a new
 * VelopackUpdateService bound to the fixed release feed address below.
 */
using CopyTrader.Modules;

using Microsoft.Extensions.DependencyInjection;

namespace CopyTrader.Infrastructure.Updates;

public static class UpdateExtensions
{
    private const string DistributionUrl = "https://updates.example/CopyTrader/Velopack";

    public static IServiceCollection AddUpdates(this IServiceCollection services)
    {
        services.AddScoped<IUpdateService>(
            provider => new VelopackUpdateService(DistributionUrl));

        return services;
    }
}
