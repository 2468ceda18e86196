using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The system jobs from the start: a request where nothing answers (ApiConnection's retries, WarningDialog,
    /// Boot.Reboot), the local notifications NotificationObserver keeps over a pause, the sounds AudioManager and
    /// AudioPlayer play, and the debug tools a development build opens (stubs/Player --debug).
    /// </summary>
    [Collection("PlayerLoop")]
    public class SystemJobsTests
    {
        static SceneBase Scene { get { return TheStart.Scene; } }

        static T Active<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
        }

        static void Frames(int n) { TheStart.Frames(n); }

        static string NewPhone()
        {
            return Path.Combine(Path.GetTempPath(), "systemjobs-tests-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>The start on a new phone (or the one given), up to the title's buttons.</summary>
        static TitleScene BootToTitle(string phone = null)
        {
            TheStart.Boot(phone ?? NewPhone());
            Assert.True(TheStart.RunUntil(() => Scene is TitleScene && Scene.transform.Find("m_GoToMenuButton").gameObject.activeSelf));
            return (TitleScene)Scene;
        }

        static MenuScene BootToMenu(string phone = null)
        {
            BootToTitle(phone).GoToMenu();
            Assert.True(TheStart.RunUntil(() => Scene is MenuScene && Scene.gameObject.activeInHierarchy));
            return (MenuScene)Scene;
        }

        /// <summary>
        /// A loopback port where no game server answers: it takes each connection and closes it unanswered,
        /// counting them, until a game server is started on the same port.
        /// </summary>
        sealed class SilentPort : IDisposable
        {
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            int attempts;

            public SilentPort()
            {
                listener.Start();
                Port = ((IPEndPoint)listener.LocalEndpoint).Port;
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            using (TcpClient client = listener.AcceptTcpClient())
                            {
                                Interlocked.Increment(ref attempts);
                            }
                        }
                    }
                    catch (Exception) { } // stopped
                }) { IsBackground = true }.Start();
            }

            public readonly int Port;
            public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }
            public int Attempts { get { return Volatile.Read(ref attempts); } }
            public void Dispose() { listener.Stop(); }
        }

        /// <summary>Console lines written while the action runs (the engine stand-in's, e.g. each sound played).</summary>
        static List<string> ConsoleLines(Action action)
        {
            TextWriter before = Console.Out;
            var written = new StringWriter();
            Console.SetOut(written);
            try { action(); }
            finally { Console.SetOut(before); }
            return written.ToString().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
        }

        // ---- network errors ----

        [Fact]
        public void TheLoadingEffectAskedForAgainWithinItsShortestShowingStaysUpUntilTheNewRequestEnds()
        {
            BootToTitle();
            GameObject loading = ConnectionEffectManager.Instance.transform.Find("Effect_loading").gameObject;
            ApiConnector.Instance.LoadingShow(true, ConnectionEffectType.Effect_loading);
            Frames(2);
            ApiConnector.Instance.LoadingShow(false, ConnectionEffectType.Effect_loading);
            Frames(2);
            ApiConnector.Instance.LoadingShow(true, ConnectionEffectType.Effect_loading);
            Frames(20);
            Assert.True(loading.activeSelf);
            ApiConnector.Instance.LoadingShow(false, ConnectionEffectType.Effect_loading);
            Assert.True(TheStart.RunUntil(() => !loading.activeSelf));
        }

        [Fact]
        public void WhereNothingAnswersARequestIsTriedThreeTimesThenGivingUpReboots()
        {
            using (var silent = new SilentPort())
            {
                TheStart.Boot(NewPhone());
                PlayerHost.ServerSettings.PointAt(silent.Url);
                try
                {
                    // BootScene's gameInit: tried, and tried again twice after 10 s each, before the dialog.
                    Assert.True(TheStart.RunUntil(() => Active<WarningDialog>() != null));
                    Assert.Equal(3, silent.Attempts);
                    Assert.True(Scene is BootScene);
                    WarningDialog dialog = Active<WarningDialog>();
                    Assert.True(dialog.transform.Find("cancelButton").gameObject.activeSelf); // retry or give up

                    SceneManager before = SceneManager.Instance;
                    dialog.OnClickCancel();
                    Assert.True(TheStart.RunUntil(() => SceneManager.Instance != null && SceneManager.Instance != before && Scene is BootScene));
                    Assert.Null(Active<WarningDialog>());
                    // The rebuilt start asks again.
                    Assert.True(TheStart.RunUntil(() => silent.Attempts == 4));
                }
                finally
                {
                    PlayerHost.ServerSettings.PointAt(TheStart.Server.BaseUrl);
                }
            }
        }

        [Fact]
        public void RetryWhileNothingAnswersAsksAgainAndRetryOnceTheServerAnswersGoesOnToTheTitle()
        {
            var silent = new SilentPort();
            GameServer.Server server = null;
            TheStart.Boot(NewPhone());
            PlayerHost.ServerSettings.PointAt(silent.Url);
            try
            {
                Assert.True(TheStart.RunUntil(() => Active<WarningDialog>() != null));
                // A harmless mistake: Retry while the server is still down goes through the three tries again.
                Active<WarningDialog>().OnClickOk();
                Assert.True(TheStart.RunUntil(() => Active<WarningDialog>() == null));
                Assert.True(TheStart.RunUntil(() => Active<WarningDialog>() != null));
                Assert.Equal(6, silent.Attempts);

                // The server answers again at the same address; Retry sends gameInit once more and the boot goes on.
                silent.Dispose();
                server = GameServer.Server.Start(silent.Port);
                Active<WarningDialog>().OnClickOk();
                Assert.True(TheStart.RunUntil(() => Scene is TitleScene));
                Assert.True(PlayerData.Instance.GetMasterDataManager().IsLoaded);
                Assert.NotNull(server.Game.Player(PlayerData.Instance.GetUserAccount().GetUUID()));
            }
            finally
            {
                silent.Dispose();
                if (server != null) server.Dispose();
                PlayerHost.ServerSettings.PointAt(TheStart.Server.BaseUrl);
            }
        }

        // ---- notifications ----

        static string ScheduledIds()
        {
            return PlayerPrefs.GetString("notification_json", "");
        }

        [Fact]
        public void GoingToTheBackgroundSchedulesTheStaminaNotificationsAndComingBackOrTheNextStartClearsThem()
        {
            string phone = NewPhone();
            BootToMenu(phone);
            // A harmless mistake: coming back without having left cancels nothing and keeps nothing.
            PlayerLoop.SendApplicationPause(false);
            Assert.Equal("", ScheduledIds());

            // Stamina and league stamina below the code's 10: one notification each, kept as the utility keeps them.
            Assert.True(PlayerData.Instance.GetPlayer().GetStamina() < 10 && PlayerData.Instance.GetPlayer().GetPvpStamina() < 10);
            PlayerLoop.SendApplicationPause(true);
            Assert.Equal("{\"intentIdList\":[1,2]}", ScheduledIds());
            PlayerLoop.SendApplicationPause(false);
            Assert.Equal("", ScheduledIds());

            // Left in the background and ended there: the next start on this phone cancels what was kept.
            PlayerLoop.SendApplicationPause(true);
            Assert.Equal("{\"intentIdList\":[1,2]}", ScheduledIds());
            TheStart.Boot(phone);
            Frames(2);
            Assert.Equal("", ScheduledIds());
        }

        // ---- audio ----

        [Fact]
        public void EachSceneHasItsMusicAndButtonsTheirSoundsAtTheSettingsVolumes()
        {
            string phone = NewPhone();
            TheStart.Boot(phone);
            PlayerPrefs.SetString(PlayerData.USERCONFIGDATA_KEY, "{\"isAuto\":false,\"timeScale\":1.0,\"bgmVolume\":0.25,\"seVolume\":0.5,\"voiceVolume\":1.0}");
            Assert.True(TheStart.RunUntil(() => Scene is TitleScene && Scene.gameObject.activeInHierarchy));
            AudioSource bgm = AudioManager.Instance.transform.Find("BGM").GetComponent<AudioSource>();
            Assert.True(TheStart.RunUntil(() => bgm.isPlaying));
            Assert.Equal("BGM_main", bgm.clip.name);
            Assert.True(bgm.loop);
            Assert.Equal(0.25f, bgm.volume);

            // The menu asks for the same music: it goes on rather than starting again.
            List<string> played = ConsoleLines(() =>
            {
                ((TitleScene)Scene).GoToMenu();
                Assert.True(TheStart.RunUntil(() => Scene is MenuScene && Scene.gameObject.activeInHierarchy));
            });
            Assert.DoesNotContain(played, l => l.StartsWith("AudioSource BGM:"));
            // Stopped, the same music asked for again plays again.
            AudioPlayer.StopBGM();
            Assert.False(bgm.isPlaying);
            AudioPlayer.PlayBGM("BGM_main");
            Assert.True(TheStart.RunUntil(() => bgm.isPlaying));

            // A button's sound at the SE volume; pressed twice in one frame (a harmless mistake) it sounds once.
            ((MenuScene)Scene).OnSettingClick();
            SettingDialog settings = SettingDialog.GetInstance();
            Assert.True(TheStart.RunUntil(() => settings.IsReady()));
            played = ConsoleLines(() =>
            {
                settings.OnSeVolumeClick();
                settings.OnSeVolumeClick();
                Frames(1);
                settings.OnSeVolumeClick();
            });
            Assert.Equal(2, played.Count(l => l == "AudioSource Se2D: plays SFX_button_push at volume 0.5"));

            // Moving the BGM slider changes what the music source plays at, at once.
            settings.transform.Find("m_BGMSliderObject").GetComponent<Slider>().value = 0.75f;
            settings.OnBGMVolumeSetting();
            Assert.Equal(0.75f, bgm.volume);
        }

        // ---- debug tools ----

        /// <summary>
        /// A development build's start, from a working folder laid out as the editor's project (Assets/Resources is
        /// the game's Resources), which the prefab viewer lists.
        /// </summary>
        static void BootDevelopmentBuild(Action run)
        {
            string project = Path.Combine(Path.GetTempPath(), "systemjobs-project-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(project, "Assets"));
            Directory.CreateSymbolicLink(Path.Combine(project, "Assets", "Resources"), Path.Combine(AppContext.BaseDirectory, "Resources"));
            string workingFolder = Environment.CurrentDirectory;
            PlayerHost.MainScene.DevelopmentBuild = true;
            try
            {
                Environment.CurrentDirectory = project;
                // The game's log subscription as its start made it (another test may have put its own callback in).
                Application.RegisterLogCallback((Application.LogCallback)Delegate.CreateDelegate(typeof(Application.LogCallback),
                    typeof(LogCallbackRegister).GetMethod("HandleLog", BindingFlags.Static | BindingFlags.NonPublic)));
                run();
            }
            finally
            {
                PlayerHost.MainScene.DevelopmentBuild = false;
                Environment.CurrentDirectory = workingFolder;
            }
        }

        static void Click(float x, float y, int button = 0)
        {
            Input.FeedMouse(button, true, false, new Vector3(x, y, 0f));
            PlayerLoop.RunFrame();
            Input.FeedMouse(button, false, true, new Vector3(x, y, 0f));
            PlayerLoop.RunFrame();
            Input.FeedMouse(-1, false, false, Vector3.zero);
        }

        static DebugCreateButton MenuButton(string prefab)
        {
            return UnityEngine.Object.FindObjectsOfType<DebugCreateButton>().First(b => b.gameObject.activeInHierarchy && b.PrefabName == prefab);
        }

        [Fact]
        public void ADevelopmentBuildOpensTheDebugOverlayWhoseMenuOpensEachDebugPanel()
        {
            BootDevelopmentBuild(() =>
            {
                BootToTitle();
                DebugSystem debug = DebugSystem.Instance;
                Assert.NotNull(debug);
                Assert.False(debug.m_IsShowDebugMenu);
                // The readout counts frames over real time (half a second at least).
                System.Threading.Thread.Sleep(600);
                Assert.True(TheStart.RunUntil(() => debug.transform.Find("m_FPS_Text").GetComponent<Text>().text.StartsWith("FPS : ")));

                // The log console (middle click) shows what the recorder kept, newest first.
                Click(500, 300, 2);
                Text console = debug.transform.Find("m_DebugLogConsole/textField").GetComponent<Text>();
                Assert.True(console.gameObject.activeInHierarchy);
                Assert.Contains("AudioSource BGM: plays BGM_main", console.text);
                Click(500, 300, 2);
                Assert.False(console.gameObject.activeInHierarchy);

                debug.Menu();
                Assert.True(debug.m_IsShowDebugMenu);

                // The battle panel outside a battle: its buttons check for a battle and do nothing (a harmless mistake).
                MenuButton("BattleStageDebugUI").CreateDebugFrontPrefab();
                BattleStageDebugUI battle = Active<BattleStageDebugUI>();
                battle.StageClear();
                battle.SummonAllDie();
                battle.DamageLogUI_ToggleSwitch();
                Frames(1);
                Assert.NotNull(BattleStageDebugDamageLogUI.Instance);
                Assert.Same(debug.transform.Find("m_BackDebugObjectsTransform"), BattleStageDebugDamageLogUI.Instance.transform.parent);
                battle.DamageLogUI_ToggleSwitch();
                Frames(1);
                Assert.True(BattleStageDebugDamageLogUI.Instance == null);
                battle.CloseAll();
                Frames(1);
                Assert.True(battle == null);
                Assert.False(debug.m_IsShowDebugMenu);

                // The prefab viewer lists the editor's Spine units; Next shows the next one; having no animation to offer, its combo box is hidden.
                debug.Menu();
                MenuButton("PVMain").CreateDebugFrontPrefab();
                Frames(2);
                PVMain viewer = Active<PVMain>();
                int units = Directory.GetFiles("Assets/Resources/Prefabs/Spine/Unit", "*.prefab").Length;
                Assert.Equal("1/" + units + " ", viewer.TargetPageLabel.text);
                viewer.NextButton.onClick.Invoke();
                Frames(1);
                Assert.Equal("2/" + units + " ", viewer.TargetPageLabel.text);
                Transform shown = viewer.PrefabRoot.transform.GetChild(0);
                Assert.Equal(Path.GetFileNameWithoutExtension(viewer.TargetInformationLabel.text) + "(Clone)", shown.name);
                Assert.NotNull(shown.GetComponent<SkeletonAnimation>());
                Assert.False(viewer.TargetComboBox.gameObject.activeSelf);

                // The effect editor makes its sample unit; a skill slot the unit does not have is not played.
                MenuButton("BattleEffectEditor").CreateDebugFrontPrefab();
                Frames(2);
                BattleEffectEditor editor = BattleEffectEditor.BattleEffectEditorInstance;
                Assert.NotNull(editor.GeneratedUnit);
                Assert.Same(editor.ParentCanvas.transform, editor.GeneratedUnit.transform.parent);
                editor.StartEffect(5);
                editor.StartEffect(1);
                Frames(1);
                Assert.Single(editor.ParentCanvas.transform.Cast<Transform>());

                // Outside a battle the screen shake moves the editor's canvases.
                Assert.True(ScreenShakeManager.Instance.RequestShake(ScreenShakeDirectionType.Horizontal, ScreenShakeStrengthType.Large, 1f));
                Assert.True(TheStart.RunUntil(() => editor.ParentCanvas.transform.localPosition.x != 0f));
            });
        }

        [Fact]
        public void TheEffectEditorPlaysItsEffectAssetAndItsSampleUnitsSkillOnTheUnitEachForItsPlayTime()
        {
            BootDevelopmentBuild(() =>
            {
                BootToTitle();
                DebugSystem.Instance.Menu();
                MenuButton("BattleEffectEditor").CreateDebugFrontPrefab();
                Frames(2);
                BattleEffectEditor editor = BattleEffectEditor.BattleEffectEditorInstance;
                Transform canvas = editor.ParentCanvas.transform;
                // The sample unit's skill is a record of the master data.
                Assert.Equal("Effect_skill_11", editor.GeneratedUnit.GetComponent<UnitBase>().GetActiveSkill(0).resource_key);

                // Each plays once the unit's skill animation (a second) completes, for its 0.3 s, then ends.
                foreach (Action play in new Action[] { editor.StartEffect, () => editor.StartEffect(0) })
                {
                    play();
                    Frames(70);
                    Assert.NotNull(canvas.GetComponentInChildren<EffectBehaviour>());
                    Frames(30);
                    Assert.Null(canvas.GetComponentInChildren<EffectBehaviour>());
                }
            });
        }

        [Fact]
        public void TheOperatorsPanelOpensAfterFiveTapsTopRightThenFiveBottomRight()
        {
            BootDevelopmentBuild(() =>
            {
                BootToTitle();
                DevelopmentInfo info = DevelopmentInfo.Instance;
                GameObject panel = info.transform.Find("parentObject").gameObject;
                Assert.False(panel.activeSelf);

                // A tap outside the bottom-right corner in the second series drops the series (a harmless mistake).
                Click(100, 100);
                for (int i = 0; i < 5; i++) Click(1100, 620);
                Click(1100, 400);
                for (int i = 0; i < 5; i++) Click(1100, 20);
                Assert.False(panel.activeSelf);

                for (int i = 0; i < 5; i++) Click(1100, 620);
                for (int i = 0; i < 5; i++) Click(1100, 20);
                Assert.True(panel.activeSelf);
                string values = panel.transform.Find("valueText").GetComponent<Text>().text;
                Assert.Contains(" : " + PlayerData.Instance.GetPlayer().GetUserId() + "\n", values);
                Assert.Contains(" : " + TheStart.Server.BaseUrl + "\n", values);
                Assert.Contains(" : " + File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "InsideVersion")) + "\n", values);
            });
        }
    }
}
