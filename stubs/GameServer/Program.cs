// Stand-in for the game's server (not the game's code): runs the server on its own, e.g.
// `dotnet run --project stubs/GameServer -- --port 8080`, prints its base URL and serves until killed.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            if (args.Length == 2 && args[0] == "--port" && int.TryParse(args[1], out port) && port >= 0 && port < 65536) { }
            else if (args.Length != 0) { Console.Error.WriteLine("usage: GameServer [--port N]"); return 2; }
            Server server = Server.Start(port);
            Console.WriteLine(server.BaseUrl);
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
