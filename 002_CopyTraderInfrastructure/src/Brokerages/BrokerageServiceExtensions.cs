/*
 * Registers the brokerage service per scope through a factory that combines container services
 * with a client and symbol mapper it creates itself.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using CommunityToolkit.Mvvm.Messaging;

using CopyTrader.Domain.Abstractions.Storage.Settings;

using FuturesAI.SinoPac.Sor;

namespace CopyTrader.Infrastructure.Brokerages;

public static class BrokerageServiceExtensions
{
    public static IServiceCollection AddSinoPacBrokerage(
        this IServiceCollection services)
    {
        // Scoped, so each scope gets its own service with a newly built SorClient and mapper,
        // reused within that scope.
        _ = services.AddScoped<IBrokerageService, SinoPacBrokerageService>(
            sp =>
        {
            var logger = sp.GetRequiredService<ILogger<SinoPacBrokerageService>>();
            var client = new SorClient("FuturesAI.Sinopac", false);
            var messenger = sp.GetRequiredService<IMessenger>();
            var mapper = new SinoPacSymbolMapper();
            // GetRequiredService throws if the logger, messenger or settings storage was never
            // registered.
            var storage = sp.GetRequiredService<IUserSettingsStorageManager>();

            return new SinoPacBrokerageService(
                logger,
                client,
                messenger,
                mapper,
                storage);
        });

        return services;
    }
}
