// Stand-in for the game's server (not the game's code): runs the server on its own, e.g.
// `dotnet run --project stubs/GameServer -- --port 8080 [--tutorial-done] [--state FILE]`, prints its base URL and
// serves until killed; with --state its players and sessions outlive it in FILE.
using System;
using System.Linq;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            bool tutorialDone = false;
            string state = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[++i], out port) && port >= 0 && port < 65536) { }
                else if (args[i] == "--tutorial-done") tutorialDone = true;
                else if (args[i] == "--state" && i + 1 < args.Length) state = args[++i];
                else { Console.Error.WriteLine("usage: GameServer [--port N] [--tutorial-done] [--state FILE]"); return 2; }
            }
            Server server = Server.Start(port, statePath: state);
            // As the start's --tutorial-done: new players are past TutorialEventMaster's last step.
            if (tutorialDone)
                server.Game.NewPlayerTutorialState = MasterData.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "MasterData.json"))
                    .Rows("TutorialEventMaster").Max(r => MasterData.I(r, "t_state")) / 10000 * 10000 + 10000;
            Console.WriteLine(server.BaseUrl);
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
