// Stand-in for the game's server, which these machines lack. It answers only what the SDK
// reaches and keeps its users and tokens in memory:
// - POST /login: tokens for a user's username and password, a new access token for a refresh
//   token that it issued (the refresh token's earlier access token stops working), else 401;
// - any other resource: 200 for a current access token in the Authorization header, else 401;
// - the websocket /connectivity/ws: STOMP, where a SEND to /app/echo is answered with an
//   EchoResponse and a SEND to any other destination with a 404 ExceptionResponse.
// Usage: TalverixServer URL [USERNAME:PASSWORD ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using TalverixAndroidFake;

namespace TalverixServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start(args[0], args.Skip(1)).WaitForShutdown();
        }

        /// <summary>
        /// Starts on the URL (port 0 takes a free port: the app's Urls tell which), with users given
        /// as "username:password".
        /// </summary>
        public static WebApplication Start(string url, IEnumerable<string> usernamesAndPasswords)
        {
            var users = usernamesAndPasswords.Select(user => user.Split(':')).ToDictionary(user => user[0], user => user[1]);
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            var app = builder.Build();
            app.Urls.Add(url);
            // Each refresh token issued, with its current access token.
            var tokens = new Dictionary<string, string>();

            app.UseWebSockets();
            app.Map("/connectivity/ws", Connectivity);
            app.MapPost("/login", context => Login(context, users, tokens));
            app.MapFallback(context => Resource(context, tokens));
            app.Start();
            Console.WriteLine("Talverix server stand-in listening on " + string.Join(", ", app.Urls));
            return app;
        }

        private static async Task Login(HttpContext context, IDictionary<string, string> users, IDictionary<string, string> tokens)
        {
            var form = await context.Request.ReadFormAsync();
            string username = form["username"], password, refreshToken = form["refreshToken"], accessToken = null;
            lock (tokens)
            {
                if (username != null && users.TryGetValue(username, out password) && password == form["password"])
                    refreshToken = Guid.NewGuid().ToString();
                else if (refreshToken == null || !tokens.ContainsKey(refreshToken))
                    refreshToken = null;
                if (refreshToken != null)
                    tokens[refreshToken] = accessToken = Guid.NewGuid().ToString();
            }

            if (accessToken == null)
                await Reply(context, 401, new { error = "invalid_grant", error_description = "Unknown user, password or refresh token." });
            else
                await Reply(context, 200, new { accessToken, refreshToken });
        }

        private static Task Resource(HttpContext context, IDictionary<string, string> tokens)
        {
            string authorization = context.Request.Headers.Authorization;
            bool current;
            lock (tokens)
                current = authorization != null && authorization.StartsWith("Bearer ") && tokens.Values.Contains(authorization.Substring(7));

            if (!current)
                return Reply(context, 401, new { error = "invalid_token", error_description = "The access token is not current." });
            return Reply(context, 200, new { resource = context.Request.Path.Value });
        }

        private static Task Reply(HttpContext context, int status, object body)
        {
            context.Response.StatusCode = status;
            return context.Response.WriteAsJsonAsync(body);
        }

        private static async Task Connectivity(HttpContext context)
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                return;
            }

            foreach (var header in context.Request.Headers.Where(h => h.Key.StartsWith("X-Talverix-", StringComparison.OrdinalIgnoreCase)))
                Console.WriteLine("handshake " + header.Key + ": " + header.Value);

            var socket = await context.WebSockets.AcceptWebSocketAsync();
            var buffer = new byte[4096];
            var frame = new MemoryStream();
            while (socket.State == WebSocketState.Open)
            {
                var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                    break;
                frame.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage)
                    continue;

                var message = StompMessage.Parse(Encoding.UTF8.GetString(frame.ToArray()));
                frame.SetLength(0);
                if (message.Command == "CONNECT")
                    await Send(socket, new StompMessage("CONNECTED", new Dictionary<string, string> { { "version", "1.2" } }, ""));
                else if (message.Command == "SEND")
                    await Send(socket, Answer(message));
                else if (message.Command == "DISCONNECT")
                    break;
            }

            if (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseReceived)
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
        }

        private static StompMessage Answer(StompMessage send)
        {
            var destination = send.Headers["destination"];
            Console.WriteLine("SEND to " + destination);
            var reply = new Dictionary<string, object> { { "clientRequestId", (string)JsonNode.Parse(send.Body)["clientRequestId"] } };
            if (destination == "/app/echo")
            {
                reply["_type"] = ".EchoResponse";
            }
            else
            {
                reply["_type"] = ".ExceptionResponse";
                reply["exception"] = new { code = 404, message = "No destination " + destination };
            }

            var headers = new Dictionary<string, string> { { "destination", destination }, { "message-id", Guid.NewGuid().ToString() } };
            return new StompMessage("MESSAGE", headers, JsonSerializer.Serialize(reply));
        }

        private static Task Send(WebSocket socket, StompMessage message)
        {
            var bytes = Encoding.UTF8.GetBytes(message.ToString());
            return socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
        }
    }
}
