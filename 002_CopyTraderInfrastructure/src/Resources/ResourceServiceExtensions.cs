/*
 * Registers the resource service as a singleton, so the whole app shares one hub connection, and
 * defines the reconnect delays that connection uses.
 */
using System.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;

namespace CopyTrader.Infrastructure.Resources;

public static class ResourceServiceExtensions
{
    public static IServiceCollection AddResources(
        this IServiceCollection services)
    {
        services.AddSingleton<IResourceService, ResourceService>();
        return services;
    }
}

internal sealed class RetryPolicy : IRetryPolicy
{
    public TimeSpan? NextRetryDelay(RetryContext retryContext)
    {
        // Integer division groups retries in fifties: counts 0–49 wait 5 seconds, 50–249 wait 30
        // seconds, and 250 onward wait 1 minute.
        var tries = retryContext.PreviousRetryCount / 50;
        return tries switch
        {
            < 1 => TimeSpan.FromSeconds(5),
            < 5 => TimeSpan.FromSeconds(30),
            _ => TimeSpan.FromMinutes(1),
        };
    }
}
