/*
 * Registers InstrumentDataStorage as a singleton, so one instance serves the whole container. It
 * returns the collection so calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;

namespace CopyTrader.Infrastructure.Storage.Instruments;

public static class InstrumentDataStorageServiceExtensions
{
    public static IServiceCollection AddInstrumentDataStorage(
        this IServiceCollection services)
    {
        services.AddSingleton<InstrumentDataStorage>();
        return services;
    }
}
