/*
 * Registers the windows with the service container. The main window, agreement and sign-in dialogs
 * are singletons that resolve to one shared instance. The rest are transient, so each resolve
 * builds a new window.
 */
using CopyTrader.Desktop.Views.Identity;
using CopyTrader.Desktop.Views.Instruments;
using CopyTrader.Desktop.Views.Settings;
using CopyTrader.Desktop.Views.Strategies;
using Microsoft.Extensions.DependencyInjection;

namespace CopyTrader.Desktop.Views;

internal static class ViewServiceExtensions
{
    internal static IServiceCollection AddViews(this IServiceCollection services)
    {
        services.AddSingleton<MainWindow>();
        services.AddSingleton<AgreementDialog>();
        services.AddSingleton<SignInDialog>();
        services.AddTransient<GlobalSettingsDialog>();
        services.AddTransient<UpdateSettingsConfirmDialog>();
        services.AddTransient<StrategySettingsDialog>();
        services.AddTransient<InstrumentsDialog>();
        services.AddTransient<StrategyPositionsDialog>();

        return services;
    }
}
