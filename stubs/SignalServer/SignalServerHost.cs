/*
 * Part of the signal server stand-in: builds the host, its hub, heartbeat and push endpoints.
 */
using System.Buffers.Text;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

using Microsoft.AspNetCore.SignalR;

namespace SignalServer;

public static class SignalServerHost
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.WebHost.UseUrls($"http://127.0.0.1:{builder.Configuration["Port"] ?? "5080"}");
        builder.Services.AddSignalR();
        builder.Services.AddSingleton(_ => SignalData.Load(
            Path.Combine(AppContext.BaseDirectory, builder.Configuration["DataFile"] ?? "signal-data.json")));
        builder.Services.AddHostedService<HeartbeatService>();

        var app = builder.Build();
        app.MapHub<SignalHub>("/ws");
        app.MapPost("/users/{userId}/signals", async (string userId, JsonElement signal, IHubContext<SignalHub> hub) =>
        {
            await hub.Clients.Group(userId).SendAsync("OrderSignalReceived", signal);
            return Results.Accepted();
        });
        app.MapPost("/users/{userId}/transactions/{strategyId:int}", async (string userId, int strategyId, JsonArray transactions, IHubContext<SignalHub> hub) =>
        {
            await hub.Clients.Group(userId).SendAsync("TransactionsReceived", strategyId, transactions);
            return Results.Accepted();
        });
        app.MapPost("/users/{userId}/abort", async (string userId, AbortRequest request, IHubContext<SignalHub> hub) =>
        {
            await hub.Clients.Group(userId).SendAsync("AbortReasonReceived", request.Reason);
            return Results.Accepted();
        });

        return app;
    }
}

public sealed record AbortRequest(string Reason);

public sealed class SignalData(JsonObject root)
{
    public static SignalData Load(string path) => new(JsonNode.Parse(File.ReadAllText(path))!.AsObject());

    public JsonArray Strategies => root["strategies"]?.AsArray() ?? [];

    public JsonArray SubscriptionsOf(string userId) =>
        new([.. (root["subscriptions"]?.AsArray() ?? [])
            .Where(s => (string?)s?["userId"] == userId)
            .Select(s => s!.DeepClone())]);

    public JsonArray For(string section, int strategyId) =>
        root[section]?[strategyId.ToString()]?.DeepClone().AsArray() ?? [];
}

public sealed class SignalHub(SignalData data, IConfiguration configuration) : Hub
{
    private string UserId
    {
        get
        {
            var encoded = Context.GetHttpContext()?.Request.Query["userId"].ToString() ?? string.Empty;
            return Encoding.UTF8.GetString(Base64Url.DecodeFromChars(encoded));
        }
    }

    public override async Task OnConnectedAsync()
    {
        await Groups.AddToGroupAsync(Context.ConnectionId, UserId);
        await GetSubscriptions();
        await base.OnConnectedAsync();
    }

    public Task CheckVersion(string version)
    {
        var minimum = Version.Parse(configuration["MinimumVersion"] ?? "0.0.0");
        var isValid = Version.TryParse(version, out var current) && current >= minimum;
        var message = isValid ? $"版本 {version} 可使用" : $"版本 {version} 過舊, 最低版本 {minimum}";
        return Clients.Caller.SendAsync("CheckVersionReceived", isValid, message);
    }

    public Task GetSubscriptions() =>
        Clients.Caller.SendAsync("SubscriptionsReceived", data.SubscriptionsOf(UserId), data.Strategies);

    public Task GetPositionDetails(int strategyId) =>
        Clients.Caller.SendAsync("PositionDetailsReceived", strategyId, data.For("positionDetails", strategyId));

    public Task GetTransactions(int strategyId) =>
        Clients.Caller.SendAsync("TransactionsReceived", strategyId, data.For("transactions", strategyId));

    public Task GetPositionChangeLog(int strategyId) =>
        Clients.Caller.SendAsync("PositionChangeLogReceived", strategyId, data.For("positionChangeLogs", strategyId));
}

public sealed class HeartbeatService(IHubContext<SignalHub> hub, IConfiguration configuration) : BackgroundService
{
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var timer = new PeriodicTimer(TimeSpan.FromSeconds(configuration.GetValue("HeartbeatSeconds", 10.0)));
        var count = 0;
        try
        {
            while (await timer.WaitForNextTickAsync(stoppingToken))
            {
                await hub.Clients.All.SendAsync("Heartbeat", ++count, stoppingToken);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }
}
