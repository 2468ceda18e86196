using System;
using System.IO;
using UnityEngine;
using Xunit;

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

        /// <summary>
        /// The game's current scene; null while none is alive (a scene left from an earlier start compares equal
        /// to null, as a destroyed object does in Unity).
        /// </summary>
        public static SceneBase Scene
        {
            get
            {
                SceneBase scene = SceneBase.GetNowScene();
                return scene != null ? scene : null;
            }
        }

        /// <summary>
        /// A new phone (or the one given) from the start to the title's buttons; a new account there is one the
        /// server makes past every tutorial step, so the tutorial has nothing to replay.
        /// </summary>
        public static TitleScene BootToTitle(string persistentDataPath = null)
        {
            Boot(persistentDataPath);
            int tutorialState = Server.Game.NewPlayerTutorialState;
            Server.Game.NewPlayerTutorialState = 100000;
            try
            {
                Assert.True(RunUntil(() => Scene is TitleScene && Scene.transform.Find("m_GoToMenuButton").gameObject.activeSelf));
            }
            finally
            {
                Server.Game.NewPlayerTutorialState = tutorialState;
            }
            return (TitleScene)Scene;
        }

        /// <summary>How long a wait for a reply, a download or a scene may take, in real time.</summary>
        public static readonly TimeSpan WaitLimit = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Runs frames until the condition holds; false when it does not within WaitLimit of real time (the
        /// replies and downloads arrive on the network's threads in real time, however fast the frames run).
        /// </summary>
        public static bool RunUntil(Func<bool> condition)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; clock.Elapsed < WaitLimit; i++)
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

        /// <summary>Runs the given number of frames (game time: 60 a second).</summary>
        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                PlayerLoop.RunFrame();
            }
        }
    }
}
