/*
 * Sends the host's logs to daily files in a Logs folder beside the executable, and to the console.
 */
using Microsoft.Extensions.Hosting;

using Serilog;

namespace CopyTrader.Infrastructure.Logging;

public static class LoggingExtensions
{
    public static IHostBuilder UseCopyTraderLogging(this IHostBuilder hostBuilder) =>
        hostBuilder.UseSerilog((_, configuration) => configuration
            .MinimumLevel.Information()
            .WriteTo.Console()
            .WriteTo.File(
                Path.Combine(AppContext.BaseDirectory, "Logs", "copytrader-.log"),
                rollingInterval: RollingInterval.Day));
}
