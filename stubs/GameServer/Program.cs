// The game server stand-in: `dotnet run --project stubs/GameServer [--Setting value ...]` starts it
// standalone until Ctrl+C or SIGTERM.
using System;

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
            server.WaitForShutdown();
        }
    }
}
