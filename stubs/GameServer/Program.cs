// Stand-in for the game's server (the game API, the store API and the status file), which is not part of this tree:
// a plain program on 127.0.0.1 that answers the calls the client code makes, from players, games and orders kept in memory.
// Start: dotnet run --project stubs/GameServer -- --port 5080 [--maintenance "text"]; the game reaches it through GAME_SERVER.
using System;
using System.Globalization;
using System.Threading;

namespace GameServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            string maintenance = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                    port = int.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--maintenance" && i + 1 < args.Length)
                    maintenance = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: GameServer [--port N] [--maintenance \"text\"]");
                    return 2;
                }
            }
            GameServer server = new GameServer { Maintenance = maintenance };
            server.Start(port);
            Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port + "/ (Ctrl+C stops it)");
            ManualResetEventSlim stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
