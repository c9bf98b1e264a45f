/*
 * Drives the sign-in window. It enables sign-in once all four text fields are non-blank. Signing
 * in hands the chosen signal origin to the main view model, saves the entered values to user
 * settings, calls the brokerage service and swaps the sign-in window for the main window.
 * InitializeAsync fills the origin choices, subscribes to the brokerage connect and disconnect
 * messages that drive IsConnected, and loads saved settings over the defaults.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Data;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

using CopyTrader.Desktop.Services;
using CopyTrader.Desktop.Views;
using CopyTrader.Desktop.Views.Identity;
using CopyTrader.Domain;
using CopyTrader.Domain.Abstractions.Storage.Settings;
using CopyTrader.Domain.Events.Brokerages;
using CopyTrader.Infrastructure.Brokerages;
using CopyTrader.Infrastructure.Identity;
using CopyTrader.Infrastructure.Resources;
using CopyTrader.Modules;

namespace CopyTrader.Desktop.ViewModels.Identity;

public sealed partial class SignInViewModel : ViewModel
{
    private readonly IMessenger _messenger;
    private readonly IBrokerageService _brokerageService;
    private readonly IResourceService _resourceService;
    private readonly IUserSettingsStorageManager _userSettingsStorage;
    /// <summary>
    /// SignInAsync sets this view model's SignalOrigin before it signs in to the brokerage.
    /// </summary>
    private readonly MainViewModel _mainViewModel;

    public SignInViewModel(
        ICurrentUser currentUser,
        IMessenger messenger,
        IBrokerageService brokerageService,
        IResourceService resourceService,
        IUserSettingsStorageManager userSettingsStorage,
        IWindowService windowService,
        IDialogService dialogService,
        IMessageBoxService messageBoxService,
        MainViewModel mainViewModel)
        : base(
            windowService,
            dialogService,
            messageBoxService)
    {
        _messenger = messenger;
        _brokerageService = brokerageService;
        _resourceService = resourceService;
        _userSettingsStorage = userSettingsStorage;
        _mainViewModel = mainViewModel;
    }

    public ObservableCollection<SignalOriginTypes> SignalOriginOptions { get; }
        = [];

    [ObservableProperty]
    private string _windowTitle = string.Empty;

    /// <summary>
    /// Starts null, which CanSignIn treats like blank. Each change re-evaluates SignInCommand.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SignInCommand))]
    private string _userId;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SignInCommand))]
    private string _password;

    /// <summary>
    /// Not part of the saved settings, so InitializeAsync resets it to Server on every start.
    /// </summary>
    [ObservableProperty]
    private SignalOriginTypes _signalOriginType
        = SignalOriginTypes.Server;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SignInCommand))]
    private string _apiHost =
        "203.0.113.10:6003";

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SignInCommand))]
    private string _signalServerBaseAddress
        = string.Empty;

    /// <summary>
    /// Changed by the brokerage connect and disconnect messages registered in InitializeAsync, not
    /// by SignInAsync.
    /// </summary>
    [ObservableProperty]
    private bool _isConnected = false;

    [RelayCommand(CanExecute = nameof(CanSignIn))]
    private async Task SignInAsync()
    {
        // The settings and the signal origin are in place before the brokerage sign-in: its
        // connected event has the main view model sign in to the signal server, which reads both.
        _mainViewModel.SignalOrigin = SignalOriginType;

        var storedSettings = _userSettingsStorage.Read();

        // With stored settings, the with expression copies the stored record and overwrites these
        // three fields, so its other fields survive. The password is not among the saved fields.
        var currentSettings = storedSettings.IsNull
            ? new UserSettings
            {
                UserId = UserId,
                ApiHost = ApiHost,
                SignalServerBaseAddress = SignalServerBaseAddress
            }
            : storedSettings.Value with
            {
                UserId = UserId,
                ApiHost = ApiHost,
                SignalServerBaseAddress = SignalServerBaseAddress
            };

        _userSettingsStorage.Write(currentSettings);

        // SignalServerBaseAddress is not sent here; the signal server sign-in reads it from the
        // saved settings.
        var result = await _brokerageService.SignInAsync(
            UserId,
            Password,
            ApiHost);

        if (result.IsFailure)
        {
            _messageBoxService
                .ShowFailureResult(result);

            return;
        }

        // The sign-in window is hidden, not closed.
        _windowService.ShowWindow<MainWindow>();
        _windowService.HideWindow<SignInDialog>();
    }

    [RelayCommand]
    public async Task SignOutAsync()
    {
        var result = await _brokerageService.SignOutAsync();

        if (result.IsFailure)
        {
            _messenger.SendError(result.Error.Message);
        }
    }

    protected override Task InitializeAsync()
    {
        // Registers a lock object so WPF bindings can handle collection changes raised off the UI
        // thread.
        BindingOperations.EnableCollectionSynchronization(
            SignalOriginOptions,
            new object()
        );

        _messenger.Register<BrokerageConnectedDomainEvent>(
            this,
            (_, _) => IsConnected = true);

        _messenger.Register<BrokerageDisconnectedDomainEvent>(
            this,
            (_, _) => IsConnected = false);

        foreach (var option in SignalOriginTypes.Members)
        {
            SignalOriginOptions.Add(option);
        }

        SignalOriginType = SignalOriginTypes.Server;

        var userSettings = _userSettingsStorage.Read();

        // With no saved settings, ApiHost keeps its field default and the signal address gets a
        // fallback. Otherwise all three saved values replace the defaults.
        if (userSettings.IsNull)
        {
            SignalServerBaseAddress = "https://signal-server.example/dispatcher";
        }
        else
        {
            var settings = userSettings.Value;

            UserId = settings.UserId;
            ApiHost = settings.ApiHost;
            SignalServerBaseAddress = settings.SignalServerBaseAddress;
        }

        WindowTitle = new StringBuilder()
            .Append("使用者登入\t")
            .Append($"版本資訊 [{Assembly.GetExecutingAssembly().GetName().Version}]")
            .ToString();

        return Task.CompletedTask;
    }

    /// <summary>
    /// For example, a Password of only spaces keeps the command disabled.
    /// </summary>
    private bool CanSignIn() =>
        !string.IsNullOrWhiteSpace(UserId)
        && !string.IsNullOrWhiteSpace(Password)
        && !string.IsNullOrWhiteSpace(ApiHost)
        && !string.IsNullOrWhiteSpace(SignalServerBaseAddress);

    [RelayCommand]
    private void Close()
    {
        _windowService.CloseWindow<SignInDialog>();
    }
}
