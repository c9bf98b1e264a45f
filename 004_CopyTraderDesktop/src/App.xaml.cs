using System.Net.Http;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Messaging;
using CopyTrader.Desktop.Services;
using CopyTrader.Desktop.ViewModels;
using CopyTrader.Desktop.ViewModels.Identity;
using CopyTrader.Desktop.ViewModels.Instruments;
using CopyTrader.Desktop.ViewModels.Settings;
using CopyTrader.Desktop.ViewModels.Strategies;
using CopyTrader.Desktop.Views;
using CopyTrader.Desktop.Views.Identity;
using CopyTrader.Desktop.Views.Instruments;
using CopyTrader.Desktop.Views.Settings;
using CopyTrader.Desktop.Views.Strategies;
using CopyTrader.Infrastructure.Brokerages;
using CopyTrader.Infrastructure.Identity;
using CopyTrader.Infrastructure.Logging;
using CopyTrader.Infrastructure.Notifications;
using CopyTrader.Infrastructure.Resources;
using CopyTrader.Infrastructure.Storage.Instruments;
using CopyTrader.Infrastructure.Storage.Settings;
using CopyTrader.Infrastructure.Storage.Strategies;
using CopyTrader.Infrastructure.Updates;
using CopyTrader.Modules;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using RichillCapital.SharedKernel;
using RichillCapital.SharedKernel.Monads;
using Velopack;

namespace CopyTrader.Desktop;

public sealed partial class App : Application
{
    public static IServiceProvider Services { get; private set; } =
        new ServiceCollection().BuildServiceProvider();

    private bool _isUpdateDeclined;

    [STAThread]
    private static void Main(string[] args)
    {
#if RELEASE
        VelopackApp
            .Build()
            .WithFirstRun(_ =>
            {
                MessageBox.Show(
                    "安裝完成，請點擊「確定」開始使用。",
                    "安裝完成",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );
            })
            .Run();
#endif

        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

        StartAsync(args).GetAwaiter().GetResult();
    }

    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        await CheckAndUpdateAsync();

        if (_isUpdateDeclined)
        {
            return;
        }

        Services.GetRequiredService<AgreementDialog>().Show();
    }

    private static async Task StartAsync(string[] args)
    {
        using var host = CreateHostBuilder(args).Build();
        await host.StartAsync();

        var app = new App();
        app.InitializeComponent();
        app.MainWindow = host.Services.GetRequiredService<MainWindow>();
        app.MainWindow.Visibility = Visibility.Hidden;
        Services = host.Services;

        app.Run();
        await host.StopAsync();
    }

    private static IHostBuilder CreateHostBuilder(string[] args) =>
        Host.CreateDefaultBuilder(args)
            .UseCopyTraderLogging()
            .ConfigureAppConfiguration(
                (hostBuilderContext, configurationBuilder) =>
                {
                    configurationBuilder.AddUserSecrets<App>();
                }
            )
            .ConfigureServices(
                (hostContext, services) =>
                {
                    services.AddIdentity();
                    services.AddSinoPacBrokerage();
                    services.AddResources();
                    services.AddUserSettingsStorage();
                    services.AddInstrumentDataStorage();
                    services.AddStrategyFileStorage();
                    services.AddNotifications();
                    services.AddUpdates();
                    services.AddViews();
                    services.AddViewModels();
                    services.AddScoped<IWindowService, WindowService>();
                    services.AddScoped<IDialogService, DialogService>();
                    services.AddScoped<IMessageBoxService, MessageBoxService>();
                    services.AddSingleton<WeakReferenceMessenger>();
                    services.AddSingleton<IMessenger>(provider =>
                        provider.GetRequiredService<WeakReferenceMessenger>()
                    );
                    services.AddSingleton(_ => Current.Dispatcher);
                }
            );

    private static async Task<bool> IsInternetAvailableAsync()
    {
        try
        {
            using var httpClient = new HttpClient();
            using var response = await httpClient.GetAsync("https://ftp.updates.example");
            response.EnsureSuccessStatusCode();

            return true;
        }
        catch
        {
            return false;
        }
    }

    private void Application_DispatcherUnhandledException(
        object sender,
        DispatcherUnhandledExceptionEventArgs e
    )
    {
        using var scope = Services.CreateScope();
        var logger = scope.ServiceProvider.GetRequiredService<ILogger<App>>();
        var messageBox = scope.ServiceProvider.GetRequiredService<IMessageBoxService>();

        logger.LogError(e.Exception, "An unhandled exception occurred.");

        var error = Error.Unexpected("預期外的錯誤, 詳細訊息請查看Log檔案. " + e.Exception.Message);
        messageBox.ShowFailureResult(Result.Failure(error));
    }

    private async Task CheckAndUpdateAsync()
    {
        using var scope = Services.CreateScope();
        var provider = scope.ServiceProvider;
        var logger = provider.GetRequiredService<ILogger<App>>();

        if (!await IsInternetAvailableAsync())
        {
            logger.LogInformation("No internet connection. Skipping update check.");

            return;
        }

        var updateService = provider.GetRequiredService<IUpdateService>();
        var windowService = provider.GetRequiredService<IWindowService>();

        var result = await updateService.CheckNewReleaseAsync();
        if (result.IsFailure)
        {
            logger.LogError(result.Error.Message);

            MessageBox.Show(result.Error.Message);

            return;
        }

        var release = result.Value;

        if (!release.HasNewVersion)
        {
            logger.LogInformation("No new version available.");

            MessageBox.Show($"目前已是最新版本 {release.UpdateInfo}, 請點擊\"確定\"繼續使用.");

            return;
        }

        if (
            !RequestConfirm(
                "有新版本可用: "
                    + $"'{release.UpdateInfo.TargetFullRelease.Version}'\n"
                    + "點擊\"確定\"開始更新 或 \"取消\" 退出系統."
            )
        )
        {
            logger.LogInformation("User cancelled update.");

            _isUpdateDeclined = true;
            Shutdown();

            return;
        }

        var downloadResult = await updateService.DownloadReleaseAsync();
        if (downloadResult.IsFailure)
        {
            logger.LogError(downloadResult.Error.Message);

            MessageBox.Show(downloadResult.Error.Message);

            return;
        }

        logger.LogInformation("Update completed successfully.");

        MessageBox.Show(
            $"新版本 {release.UpdateInfo.TargetFullRelease.Version} 已安裝完成!\n" + "請點擊\"確定\"重新啟動系統."
        );

        var applyResult = updateService.ApplyRelease(downloadResult.Value);
        if (applyResult.IsFailure)
        {
            logger.LogError(applyResult.Error.Message);

            MessageBox.Show(applyResult.Error.Message);
        }
    }

    internal static bool RequestConfirm(string message) =>
        MessageBox.Show(message, "操作確認", MessageBoxButton.YesNo, MessageBoxImage.Question)
        == MessageBoxResult.Yes;
}
