// The game server stand-in: `dotnet run --project stubs/GameServer [--Setting value ...]` starts it
// standalone until Ctrl+C or the end of standard input's "quit".
using System;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Standalone start: settings from the command line and GAMESERVER_* variables.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            ServerSettings settings = ServerSettings.FromArgs(args);
            ServerHandle server = Server.Start(settings);
            Console.WriteLine("game server stand-in on https://game-api.example:" + settings.ApiPort + "/ and https://cdn.example:" + settings.CdnPort + "/ (" + settings.Address + ")");
            ManualResetEventSlim stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.Wait();
            server.Stop();
        }
    }
}
