using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start: SceneManager's first scene, the game's singletons, and the account its server keeps.</summary>
    public class StartTests
    {
        /// <summary>
        /// Looks only at direct children of the manager; null while the scene is not made yet.
        /// </summary>
        static GameObject SceneUnder(SceneManager manager, string name)
        {
            foreach (Transform child in manager.transform)
            {
                if (child.name == name)
                {
                    return child.gameObject;
                }
            }
            return null;
        }

        [Fact]
        public void SceneManagerKeepsTheStartSceneInactiveUntilItsPreloadEnds()
        {
            TheStart.Boot();
            // MenuScene preloads assets through the ApiConnector's queue before it may run.
            SceneManager.Instance.StartScenePath = "MenuScene";

            // The scene object exists under the manager before its preload has ended.
            Assert.True(TheStart.RunUntil(() => SceneUnder(SceneManager.Instance, "MenuScene") != null));
            GameObject scene = SceneUnder(SceneManager.Instance, "MenuScene");
            // Inactive while it preloads, so none of its own code runs yet.
            Assert.False(scene.activeSelf);

            // Activates on its own once the preload ends, with no further input.
            Assert.True(TheStart.RunUntil(() => scene.activeSelf));
            // Once active, it is the scene the game reports as current.
            Assert.Same(scene.GetComponent<MenuScene>(), SceneBase.GetNowScene());
        }

        [Fact]
        public void ASecondSingletonDestroysItselfAndTheFirstStays()
        {
            TheStart.Boot();
            // One frame lets the first FadeManager set itself as the instance.
            PlayerLoop.RunFrame();
            FadeManager first = FadeManager.Instance;
            Assert.NotNull(first);

            FadeManager second = new GameObject("FadeManager2").AddComponent<FadeManager>();
            // The second one destroys itself on the frame it starts.
            PlayerLoop.RunFrame();

            // Unity's == reports a destroyed object as null; Assert.Null would still see the
            // reference.
            Assert.True(second == null);
            Assert.Same(first, FadeManager.Instance);
        }

        /// <summary>The phone started as stubs/Player starts it (its own in-process server) to the menu's news.</summary>
        static MenuScene BootToMenu(string phone, GameServer.Server server)
        {
            TheStart.Boot(phone);
            // The phone is pointed at this server's address after boot.
            PlayerHost.ServerSettings.PointAt(server.BaseUrl);
            // The title shows its button only once it may go to the menu.
            Assert.True(TheStart.RunUntil(() => TheStart.Scene is TitleScene && TheStart.Scene.transform.Find("m_GoToMenuButton").gameObject.activeSelf));
            ((TitleScene)TheStart.Scene).GoToMenu();
            Assert.True(TheStart.RunUntil(() => TheStart.Scene is MenuScene && DialogBase.GetInstance<NewsDialog>() != null
                && DialogBase.GetInstance<NewsDialog>().GetComponentsInChildren<NewsNode>().Length > 0));
            return (MenuScene)TheStart.Scene;
        }

        [Fact]
        public void APhonesSecondStartOnANewInProcessServerFindsItsAccount()
        {
            // A fresh folder per run, so the first start finds no account from an earlier run.
            string phone = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));
            uint id;
            int gold;
            using (GameServer.Server server = PlayerHost.Program.StartServerStandIn(phone, true))
            {
                // The news, the day's login bonus, then the presents: the gold of the bonus lands.
                MenuScene menu = BootToMenu(phone, server);
                DialogBase.GetInstance<NewsDialog>().OnClickBack();
                Assert.True(TheStart.RunUntil(() => DialogBase.GetInstance<LoginBonusDialog>() != null && DialogBase.GetInstance<WarningDialog>() != null));
                DialogBase.GetInstance<WarningDialog>().OnClickOk();
                DialogBase.GetInstance<LoginBonusDialog>().OnClickClose();
                Assert.True(TheStart.RunUntil(() => DialogBase.DialogStack.Count == 0));
                menu.OnMailClick();
                ReceiveBoxDialog box = null;
                Assert.True(TheStart.RunUntil(() => (box = DialogBase.GetInstance<ReceiveBoxDialog>()) != null
                    && box.GetComponentsInChildren<PresentNode>().Any(n => !n.IsEmpty())));
                gold = PlayerData.Instance.GetPlayer().GetHaveGold();
                box.OnClickAllReceive();
                // Waits until the queue is empty, so the receive is answered before this server is
                // disposed.
                Assert.True(TheStart.RunUntil(() => PlayerData.Instance.GetPlayer().GetHaveGold() > gold && ApiConnector.Instance.GetRequestCount() == 0));
                id = PlayerData.Instance.GetPlayer().GetUserId();
                // Read again after the receive, so the second start must show the raised gold.
                gold = PlayerData.Instance.GetPlayer().GetHaveGold();
            }

            // The next start on the phone: a new server, which reads the account from the phone's folder.
            using (GameServer.Server server = PlayerHost.Program.StartServerStandIn(phone, true))
            {
                // The same phone folder with a new server: only what the folder keeps can bring
                // the account back.
                BootToMenu(phone, server);
                // The same user id shows the account was read, not made anew.
                Assert.Equal(id, PlayerData.Instance.GetPlayer().GetUserId());
                Assert.Equal(gold, PlayerData.Instance.GetPlayer().GetHaveGold());
            }
        }
    }
}
