// The game server stand-in: Kestrel on loopback serving the HTTP API, the CDN files and the
// WebSocket /endpoint, with a small public API for tests that start it in-process.
using System;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    /// <summary>
    /// Starts the stand-in: `Server.Start(settings)` returns a handle with the state (for a test's
    /// arrange step, under `lock (handle.State)`) and `Stop()`.
    /// </summary>
    public static class Server
    {
        public static ServerHandle Start(ServerSettings settings)
        {
            ServerState state = new ServerState(settings);
            X509Certificate2 cert = LoadCertificate(settings);
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(2));
            builder.WebHost.ConfigureKestrel(k =>
            {
                IPAddress address = IPAddress.Parse(settings.Address);
                k.Listen(address, settings.ApiPort, o => o.UseHttps(cert));
                k.Listen(address, settings.CdnPort, o => o.UseHttps(cert));
            });
            WebApplication app = builder.Build();
            app.UseWebSockets();
            app.Map("/endpoint", async (HttpContext ctx) =>
            {
                if (!ctx.WebSockets.IsWebSocketRequest)
                {
                    ctx.Response.StatusCode = 400;
                    return;
                }
                WebSocket ws = await ctx.WebSockets.AcceptWebSocketAsync();
                await new Session(ws, state).Run();
            });
            Http.Map(app, state);
            app.StartAsync().GetAwaiter().GetResult();
            return new ServerHandle(app, state);
        }

        static X509Certificate2 LoadCertificate(ServerSettings settings)
        {
            using (X509Certificate2 pem = X509Certificate2.CreateFromPemFile(settings.CertFile, settings.KeyFile))
            {
                return X509CertificateLoader.LoadPkcs12(pem.Export(X509ContentType.Pkcs12), null);
            }
        }
    }

    /// <summary>
    /// A running stand-in.
    /// </summary>
    public class ServerHandle : IDisposable
    {
        readonly WebApplication app;

        public ServerHandle(WebApplication app, ServerState state)
        {
            this.app = app;
            State = state;
        }

        public ServerState State { get; }
        public ServerSettings Settings { get { return State.Settings; } }

        /// <summary>
        /// Runs an arrange or assert step under the state's lock (e.g. push a friend request).
        /// </summary>
        public void Do(Action<ServerState> step)
        {
            lock (State)
            {
                step(State);
            }
        }

        /// <summary>
        /// Blocks until the process is told to stop (Ctrl+C or SIGTERM), then stops.
        /// </summary>
        public void WaitForShutdown()
        {
            app.WaitForShutdownAsync().GetAwaiter().GetResult();
            Stop();
        }

        public void Stop()
        {
            lock (State)
            {
                if (State.Stopped)
                {
                    return;
                }
                State.Stopped = true;
                foreach (Session session in State.Sessions)
                {
                    session.Close();
                }
            }
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            Stop();
        }
    }

    /// <summary>
    /// One WebSocket connection: a read loop that hands each command to the state under its lock,
    /// and a write loop that sends what the state queued.
    /// </summary>
    public class Session
    {
        readonly WebSocket socket;
        readonly ServerState state;
        readonly Channel<string> outbox = Channel.CreateUnbounded<string>();

        public Session(WebSocket socket, ServerState state)
        {
            this.socket = socket;
            this.state = state;
        }

        public User User;

        public void Send(string text)
        {
            outbox.Writer.TryWrite(text);
        }

        /// <summary>
        /// Sends what is queued, then closes the connection.
        /// </summary>
        public void Close()
        {
            outbox.Writer.TryComplete();
        }

        public async Task Run()
        {
            lock (state)
            {
                state.Sessions.Add(this);
            }
            Task writer = WriteLoop();
            byte[] buffer = new byte[16384];
            StringBuilder text = new StringBuilder();
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }
                    text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
                    if (!r.EndOfMessage)
                    {
                        continue;
                    }
                    string message = text.ToString();
                    text.Clear();
                    JsonNode cmd;
                    try
                    {
                        cmd = JsonNode.Parse(message);
                    }
                    catch (System.Text.Json.JsonException)
                    {
                        Console.Error.WriteLine("gameserver: not JSON: " + message);
                        continue;
                    }
                    lock (state)
                    {
                        state.Handle(this, (string)cmd?["name"], cmd?["data"] as JsonObject ?? new JsonObject());
                    }
                }
            }
            catch (Exception e) when (e is WebSocketException || e is OperationCanceledException)
            {
            }
            finally
            {
                lock (state)
                {
                    state.Sessions.Remove(this);
                    state.Disconnected(this);
                }
                outbox.Writer.TryComplete();
            }
            await writer;
        }

        async Task WriteLoop()
        {
            try
            {
                await foreach (string text in outbox.Reader.ReadAllAsync())
                {
                    await socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
                }
                if (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseReceived)
                {
                    await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None);
                }
            }
            catch (Exception e) when (e is WebSocketException || e is OperationCanceledException || e is ObjectDisposedException)
            {
            }
        }
    }
}
