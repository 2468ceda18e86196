using System;
using System.IO;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The program's start as stubs/Player does it: the engine loop, the in-process server stand-in, the
    /// client pointed at it, and the scene "Main".
    /// </summary>
    public static class TheStart
    {
        public static GameServer.Server Server;

        /// <summary>A fresh start with a new persistent data folder (a new phone) or the given one.</summary>
        public static string Boot(string persistentDataPath = null)
        {
            persistentDataPath = persistentDataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            PlayerLoop.Initialize(AppContext.BaseDirectory, persistentDataPath);
            // A new process: the game's plain singleton goes as Boot.Reboot lets it go.
            PlayerData.Destroy();
            PlayerLoop.Paced = false;
            if (Server == null)
            {
                Server = GameServer.Server.Start();
            }
            PlayerHost.ServerSettings.PointAt(Server.BaseUrl);
            PlayerLoop.RegisterScene("Main", PlayerHost.MainScene.Build);
            PlayerHost.MainScene.Build();
            return persistentDataPath;
        }

        /// <summary>Runs frames until the condition holds; false when it does not within the limit.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                PlayerLoop.RunFrame();
                // Replies arrive on the network's threads; give them a moment.
                if (i % 10 == 9)
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
            return condition();
        }
    }
}
