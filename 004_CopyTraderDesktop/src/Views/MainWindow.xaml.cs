/*
 * Sizes the main window to 80% of the primary screen and runs its view model's initialization. It
 * also locks the account selector while any strategy is active and scrolls the log to its newest
 * entry when asked.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CopyTrader.Desktop.ViewModels;

namespace CopyTrader.Desktop.Views;

public sealed partial class MainWindow : Window
{
    public MainWindow(MainViewModel viewModel)
    {
        DataContext = viewModel;
        InitializeComponent();
    }

    protected override async void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        // At a 1920x1080 screen this gives 1536x864.
        Height = SystemParameters.PrimaryScreenHeight * 0.8;
        Width = SystemParameters.PrimaryScreenWidth * 0.8;

        if (DataContext is not MainViewModel viewModel)
            return;

        // Subscribed before initialization, so a change raised while initializing still updates
        // the account selector.
        viewModel.StrategyIsActiveChanged += ViewModel_StrategyIsActiveChanged;

        await viewModel.InitializeAsyncCommand.ExecuteAsync(null);
    }

    private void ViewModel_StrategyIsActiveChanged()
    {
        if (DataContext is not MainViewModel viewModel)
            return;

        AccountCombo.IsEnabled = !viewModel.Strategies.Any(strategy => strategy.Config.IsActive);
    }

    protected override void OnClosed(EventArgs e) => Application.Current.Shutdown();

    private void LogConsole_LayoutUpdated(object sender, EventArgs e)
    {
        if (DataContext is not MainViewModel viewModel)
            return;

        var logs = viewModel.Logs;

        if (!viewModel.ShouldAutoScroll || !logs.Any())
            return;

        // Scrolls once per request: clearing the flag stops later layout passes from pulling the
        // view back to the bottom.
        LogConsole.ScrollIntoView(logs[logs.Count - 1]);
        viewModel.ShouldAutoScroll = false;
    }
}
