/*
 * Registers a rate-limit timer factory and every view model in the dependency injection container.
 */
using CopyTrader.Desktop.Common;
using CopyTrader.Desktop.ViewModels.Identity;
using CopyTrader.Desktop.ViewModels.Instruments;
using CopyTrader.Desktop.ViewModels.Settings;
using CopyTrader.Desktop.ViewModels.Strategies;
using Microsoft.Extensions.DependencyInjection;

namespace CopyTrader.Desktop.ViewModels;

internal static class ViewModelServiceExtensions
{
    internal static IServiceCollection AddViewModels(
        this IServiceCollection services)
    {
        services.AddSingleton<ResetRateLimitTimerFactory>();
        // Singletons give one instance for the app's lifetime, so the settings view models, which
        // take MainViewModel in their constructors, read and write the same RateLimit objects.
        services.AddSingleton<MainViewModel>();
        services.AddSingleton<AgreementViewModel>();
        services.AddSingleton<SignInViewModel>();

        // Transient registrations give a new instance on each resolve, so each dialog starts with
        // fresh field values.
        services.AddTransient<GlobalSettingsViewModel>();
        services.AddTransient<StrategySettingsViewModel>();
        services.AddTransient<InstrumentsViewModel>();
        services.AddTransient<StrategyPositionsViewModel>();

        return services;
    }
}
