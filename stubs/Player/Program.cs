// Host part of the program (stubs/Player), a stand-in for the Unity player, not the game's code: it starts
// the engine stand-in, points the client at a game server, loads the scene "Main" (MainScene.cs) and runs
// frames, driven by commands (Commands.cs) instead of a phone's screen.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace PlayerHost
{
    public static class Program
    {
        const string Usage = "usage: Player [--server URL] [--data DIR] [--debug] [--tutorial-done] [SCRIPT]";

        public static int Main(string[] args)
        {
            string server = null, data = null, script = null;
            bool tutorialDone = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--debug") MainScene.DevelopmentBuild = true;
                else if (args[i] == "--tutorial-done") tutorialDone = true;
                else if (!args[i].StartsWith("-") && script == null) script = args[i];
                else { Console.Error.WriteLine(Usage); return 2; }
            }
            if (script != null && !File.Exists(script)) { Console.Error.WriteLine("no such script: " + script); return 2; }
            data = Path.GetFullPath(data ?? "PersistentData");
            Directory.CreateDirectory(data);

            ConsoleLog.Install();

            // Application.dataPath is the output folder, where Game's Resources/ and StreamingAssets/ are copied.
            PlayerLoop.Initialize(AppContext.BaseDirectory, data);

            if (server == null) server = StartServerStandIn(data, tutorialDone).BaseUrl;
            if (server != null) ServerSettings.PointAt(server);

            // Boot.Reboot's Application.LoadLevel("Main") builds the scene again through this registration.
            PlayerLoop.RegisterScene("Main", MainScene.Build);
            MainScene.Build();

            using (TextReader input = script != null ? new StreamReader(script) : Console.In)
                Commands.Run(input);
            Console.Out.Flush();
            return 0;
        }

        /// <summary>
        /// The in-process game-server stand-in (stubs/GameServer) on a free loopback port, keeping its players in
        /// the phone's data folder (GameServer.json), so the phone's next start finds its account. With
        /// --tutorial-done its new players are past the tutorial's last step: a t_state in the ten-thousands after
        /// TutorialEventMaster's highest (TutorialManager finds a step by the ten-thousands of t_state).
        /// </summary>
        public static GameServer.Server StartServerStandIn(string data, bool tutorialDone)
        {
            GameServer.Server started = GameServer.Server.Start(statePath: Path.Combine(data, "GameServer.json"));
            if (tutorialDone)
                started.Game.NewPlayerTutorialState = GameServer.MasterData.Load(Path.Combine(AppContext.BaseDirectory, "MasterData.json"))
                    .Rows("TutorialEventMaster").Max(r => GameServer.MasterData.I(r, "t_state")) / 10000 * 10000 + 10000;
            return started;
        }
    }
}
