using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The jobs from the start: the title, the menu's login bonus, news and settings, and the menu header, each
    /// driven through the game's scenes and dialogs with the in-process server stand-in.
    /// </summary>
    [Collection("PlayerLoop")]
    public class MenuJobsTests
    {
        /// <summary>
        /// The t_state of a player past every step of TutorialEventMaster (its last is 90000), so the tutorial has
        /// nothing left to replay and send while the unpaced test frames already run the title.
        /// </summary>
        const int TutorialDone = 100000;

        static SceneBase Scene { get { return TheStart.Scene; } }

        /// <summary>
        /// The program's start on the phone whose storage is the folder given, up to the title's buttons; a new
        /// account there is one past the tutorial (the server is first asked in the frames after Boot).
        /// </summary>
        static TitleScene BootToTitle(string persistent)
        {
            return TheStart.BootToTitle(persistent);
        }

        /// <summary>A new phone from the start to the menu, whose news dialog opens first and is listed.</summary>
        static MenuScene BootToMenu(string persistent = null)
        {
            BootToTitle(persistent ?? NewPhone()).GoToMenu();
            Assert.True(TheStart.RunUntil(() => Scene is MenuScene && Scene.gameObject.activeInHierarchy
                && Dialog<NewsDialog>() != null && Dialog<NewsDialog>().GetComponentsInChildren<NewsNode>().Length > 0));
            return (MenuScene)Scene;
        }

        static string NewPhone()
        {
            return Path.Combine(Path.GetTempPath(), "menujobs-tests-" + Guid.NewGuid().ToString("N"));
        }

        static T Dialog<T>() where T : DialogBase
        {
            return DialogBase.GetInstance<T>();
        }

        static string TextOf(Component root, string path)
        {
            return root.transform.Find(path).GetComponent<Text>().text;
        }

        static GameServer.PlayerState ServerPlayer()
        {
            return TheStart.Server.Game.Player(PlayerData.Instance.GetUserAccount().GetUUID());
        }

        /// <summary>Closes the news the menu opens from the title; the login bonus of the day follows.</summary>
        static LoginBonusDialog CloseNewsToLoginBonus()
        {
            Dialog<NewsDialog>().OnClickBack();
            Assert.True(TheStart.RunUntil(() => Dialog<LoginBonusDialog>() != null && Dialog<WarningDialog>() != null));
            return Dialog<LoginBonusDialog>();
        }

        [Fact]
        public void TheTitleInitsTheGameDownloadsTheBundlesWithItsProgressAndGoesToTheMenuAfterARefusedFacebookLogin()
        {
            // A server whose storage offers two bundles this phone has not cached.
            string storage = Directory.CreateDirectory(NewPhone() + "-bundles").FullName;
            File.WriteAllText(Path.Combine(storage, "title_a"), "assets/resources/prefabs/ui/newsbanner.prefab\n");
            File.WriteAllText(Path.Combine(storage, "title_b"), "assets/resources/prefabs/ui/newsbanneropen.prefab\n");
            using (GameServer.Server server = GameServer.Server.Start(0, null, storage))
            {
                // A player past the tutorial, whose title asks gameInit itself.
                server.Game.NewPlayerTutorialState = TutorialDone;
                PlayerData.Destroy();
                TheStart.Boot(NewPhone());
                PlayerHost.ServerSettings.PointAt(server.BaseUrl);

                Assert.True(TheStart.RunUntil(() => Scene is TitleScene && Scene.transform.Find("m_LoadProgressBar").gameObject.activeSelf));
                TitleScene title = (TitleScene)Scene;
                Slider bar = title.transform.Find("m_LoadProgressBar").GetComponent<Slider>();
                float shown = 0f;
                bool captioned = false;
                Assert.True(TheStart.RunUntil(() =>
                {
                    shown = Math.Max(shown, bar.value);
                    captioned |= title.transform.Find("m_LoadABText0").gameObject.activeSelf;
                    return title.transform.Find("m_GoToMenuButton").gameObject.activeSelf;
                }));

                // gameInit's rv was saved; the bar ran full and the download caption showed.
                Assert.Contains("\"resourceVersion\":" + server.Game.ResourceVersion, PlayerPrefs.GetString(PlayerData.USERVERSIONDATA_KEY));
                Assert.Equal(1f, shown);
                Assert.Equal("(100.00%)", TextOf(title, "m_LoadProgressRateText"));
                Assert.True(captioned);
                Assert.Equal(PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_DOWNLOADGAMEDATA1"), TextOf(title, "m_LoadABText0"));
                Assert.False(bar.gameObject.activeSelf);

                // Tapped twice; the sign-in stand-in refuses both and the title stays as it was.
                title.OnFacebookLogin();
                title.OnFacebookLogin();
                Assert.True(TheStart.RunUntil(() => FacebookManager.Instance.IsEnd
                    && !ConnectionEffectManager.Instance.transform.Find("Effect_loading").gameObject.activeSelf));
                Assert.False(FacebookManager.Instance.IsLogined);
                Assert.True(title.transform.Find("m_FBLoginButton").gameObject.activeSelf);

                title.GoToMenu();
                Assert.True(TheStart.RunUntil(() => Scene is MenuScene && Scene.gameObject.activeInHierarchy));
            }
        }

        [Fact]
        public void TheLoginBonusShowsTheDayFromMenuEnterAndTheNextDayShowsTheNextOne()
        {
            MenuScene menu = BootToMenu();
            MasterDataManager master = PlayerData.Instance.GetMasterDataManager();

            LoginBonusDialog bonus = CloseNewsToLoginBonus();
            Assert.Equal(1, bonus.Today);
            MasterLoginBonusRecord day1 = master.GetMasterLoginBonusTable().Find(1);
            Assert.Equal(day1.amount.ToString(), TextOf(bonus, "Bonus0/Quantity/Text"));
            Assert.NotNull(bonus.Bonus[0].transform.Find("Effect_login_get"));
            string item = master.GetMasterTextTable().GetText(master.GetMasterItemTable().Find(day1.item_id).text_id);
            Assert.StartsWith(item + " x " + day1.amount, TextOf(Dialog<WarningDialog>(), "message"));

            // OK on the notice closes both; a second tap on the bonus's close finds it already hiding.
            Dialog<WarningDialog>().OnClickOk();
            bonus.OnClickClose();
            Assert.True(TheStart.RunUntil(() => bonus == null));
            Assert.True(TheStart.RunUntil(() => menu.transform.Find("mailPresentBox").gameObject.activeSelf));

            // The server's day moves on: the news' reply brings the new date, and closing it asks menuEnter again.
            Func<DateTime> clock = TheStart.Server.Game.Clock;
            TheStart.Server.Game.Clock = () => clock().AddDays(1);
            try
            {
                menu.OnEventClick();
                Assert.True(TheStart.RunUntil(() => Dialog<NewsDialog>() != null && Dialog<NewsDialog>().GetComponentsInChildren<NewsNode>().Length > 0));
                LoginBonusDialog next = CloseNewsToLoginBonus();
                Assert.Equal(2, next.Today);
                Assert.Equal(2, PlayerData.Instance.GetPlayer().GetLoginBonusDay());
                Assert.Equal(master.GetMasterLoginBonusTable().Find(2).amount.ToString(), TextOf(next, "Bonus1/Quantity/Text"));
                Assert.True(next.Bonus[0].transform.Find("Check").gameObject.activeSelf);
            }
            finally
            {
                TheStart.Server.Game.Clock = clock;
            }
        }

        [Fact]
        public void TheNewsListsWhatTheServerHoldsAndOpensOneWithItsText()
        {
            BootToMenu();
            NewsDialog news = Dialog<NewsDialog>();
            NewsNode[] nodes = news.GetComponentsInChildren<NewsNode>();
            api_json.news_data[] held = nodes.Select(n => ((NewsNodeData)n.Data).Data.Data).ToArray();
            MasterTextTable text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable();
            var onServer = (List<object>)TheStart.Server.Game.Call("newsInfoGet", PlayerData.Instance.GetUserAccount().GetUUID(),
                new Dictionary<string, object>(), new Dictionary<string, object>(), TheStart.Server.Game.Now())["news"];
            Assert.Equal(onServer.Select(n => Convert.ToInt32(((Dictionary<string, object>)n)["master_id"])), held.Select(n => n.master_id));
            Assert.Equal(held.Select(n => text.GetText(n.title_text)), nodes.Select(n => TextOf(n, "title")));

            nodes[1].transform.Find("tabButton").GetComponent<Button>().onClick.Invoke();
            NewsOpenBanner open = news.GetComponentInChildren<NewsOpenBanner>();
            Assert.NotNull(open);
            Assert.Equal(text.GetText(held[1].descript_text), TextOf(open, "eventDetailtext"));
            open.OnClickClose();
            Assert.False(open.gameObject.activeSelf);

            // Back tapped twice: the dialog goes once and the login bonus follows as usual.
            news.OnClickBack();
            news.OnClickBack();
            Assert.True(TheStart.RunUntil(() => news == null && Dialog<LoginBonusDialog>() != null));
            Assert.Single(DialogBase.DialogStack.OfType<LoginBonusDialog>());
        }

        [Fact]
        public void SettingsSaveTheVolumesForTheNextStartAndARebootBootsAgain()
        {
            string phone = NewPhone();
            MenuScene menu = BootToMenu(phone);
            CloseNewsToLoginBonus();
            Dialog<WarningDialog>().OnClickOk();
            Assert.True(TheStart.RunUntil(() => Dialog<LoginBonusDialog>() == null));

            menu.OnSettingClick();
            SettingDialog settings = SettingDialog.GetInstance();
            Assert.True(TheStart.RunUntil(() => settings.IsReady()));
            Slider bgm = settings.transform.Find("m_BGMSliderObject").GetComponent<Slider>();
            Slider se = settings.transform.Find("m_SeSliderObject").GetComponent<Slider>();
            bgm.value = 7f;           // beyond the slider's end: it stops at full volume
            settings.OnBGMVolumeSetting();
            Assert.Equal(1f, AudioManager.Instance.BGM_Volume);
            bgm.value = 0.25f;
            settings.OnBGMVolumeSetting();
            se.value = 0.5f;
            settings.OnSeVolumeSetting();

            // The Facebook login is refused: the button keeps its label and no reboot notice comes.
            settings.OnFacebookLoginClick();
            Assert.True(TheStart.RunUntil(() => FacebookManager.Instance.IsEnd));
            Assert.Equal(PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_FBLOGIN"), TextOf(settings, "m_FBLoginText"));
            Assert.Null(Dialog<WarningDialog>());

            settings.OnHideClick();
            settings.OnHideClick();
            Assert.True(TheStart.RunUntil(() => settings == null));
            Assert.Contains("\"bgmVolume\":0.25", PlayerPrefs.GetString(PlayerData.USERCONFIGDATA_KEY));

            // The next start on this phone reads the volumes back.
            BootToMenu(phone);
            Assert.Equal(0.25f, AudioManager.Instance.BGM_Volume);
            Assert.Equal(0.5f, AudioManager.Instance.SeVolume);

            // What the settings' logout ends in: Main is rebuilt and boots to the title again.
            Boot first = Boot.Instance;
            Boot.Reboot();
            Assert.True(TheStart.RunUntil(() => Scene is TitleScene && Boot.Instance != null && Boot.Instance != first));
            Assert.Equal(0.25f, AudioManager.Instance.BGM_Volume);
        }

        [Fact]
        public void TheMenuHeaderShowsTheReplyAndStaminaRecoversWithTime()
        {
            MenuScene menu = BootToMenu();
            Player player = PlayerData.Instance.GetPlayer();
            GameServer.PlayerState state = ServerPlayer();
            Assert.Equal(state.Money["gold"].ToString(), menu.m_HaveCoinText.text);
            Assert.Equal(state.Money["gem"].ToString(), menu.m_HaveGemText.text);
            Assert.Equal(state.Stamina + "/" + state.StaminaMax, menu.m_StaminaText.text);
            Assert.Equal("", menu.m_StaminaTimeText.text);

            // Stamina spent on the server: the next reply (the login bonus' menuEnter) brings it.
            state.Stamina = 2;
            state.StaminaTime = TheStart.Server.Game.Now();
            CloseNewsToLoginBonus();
            Assert.True(TheStart.RunUntil(() => menu.m_StaminaText.text == "2/" + player.GetMaxStamina()));

            // 65 minutes later on the phone: two points back and 25 minutes to the next.
            TimeKeeper.GetInstance().Reset(player.GetStaminaTime().AddMinutes(65));
            PlayerLoop.RunFrame();
            Assert.Equal("4/" + player.GetMaxStamina(), menu.m_StaminaText.text);
            Assert.Contains(menu.m_StaminaTimeText.text, new[] { "25:00", "24:59" });

            // Ten hours away: the recovery stops at the maximum and the countdown goes.
            TimeKeeper.GetInstance().Reset(player.GetStaminaTime().AddHours(10));
            PlayerLoop.RunFrame();
            Assert.Equal(player.GetMaxStamina() + "/" + player.GetMaxStamina(), menu.m_StaminaText.text);
            Assert.Equal("", menu.m_StaminaTimeText.text);
        }
    }
}
