/*
 * Stand-in for the CopyTrader signal server, which is not available here. A small ASP.NET Core
 * SignalR host on 127.0.0.1 that serves the hub at /ws (user id as base64url in the userId query)
 * from the data in signal-data.json, sends a heartbeat on a timer, and takes order signals,
 * transactions and abort reasons over HTTP to push them to a connected user:
 *   POST /users/{userId}/signals  body: an order signal ({ strategyId, symbol, qty, bs, price, datetime })
 *   POST /users/{userId}/transactions/{strategyId}  body: a list of transactions ([{ id, strategyId,
 *        internalOrderId, symbol, price, commission, tax, datetime, qty, bs, positionType }])
 *   POST /users/{userId}/abort    body: { "reason": "..." }
 */
using SignalServer;

var app = SignalServerHost.Build(args);
await app.RunAsync();
