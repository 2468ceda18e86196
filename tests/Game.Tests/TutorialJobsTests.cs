using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The tutorial from the start: TutorialManager walks the MasterTutorialEvent rows (the title's greeting,
    /// PrologueScene, TutorialLoadScene, the tutorial battle, the menu's highlights) as the player touches the
    /// texts and does what each asks, and saves its t_state with the tutorial API; the mix dialogs open
    /// TutorialMixDialog the first time, which saves its flag the same way.
    /// </summary>
    [Collection("PlayerLoop")]
    public class TutorialJobsTests
    {
        static T Active<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
        }

        static string Text(string key)
        {
            return PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(key);
        }

        static GameServer.PlayerState ServerPlayer()
        {
            return TheStart.Server.Game.Player(PlayerData.Instance.GetUserAccount().GetUUID());
        }

        /// <summary>The tutorial's text once it is fully shown, else null.</summary>
        static string Message()
        {
            TutorialUI ui = Active<TutorialUI>();
            Transform text = ui == null ? null : ui.transform.Find("messageBoxRoot/messageText");
            return text != null && text.gameObject.activeInHierarchy && ui.IsAllDisplayed ? text.GetComponent<Text>().text : null;
        }

        /// <summary>Runs until the tutorial shows the text of key, then touches it away.</summary>
        static void Read(string key)
        {
            Assert.True(TheStart.RunUntil(() => Message() == Text(key)), "the tutorial does not show " + key + " (" + Message() + ")");
            Active<TutorialUI>().TouchScreen();
            Assert.True(TheStart.RunUntil(() => Message() != Text(key)));
        }

        /// <summary>Starts the phone (a new one when null) with new players starting at tutorialState.</summary>
        static string Boot(string phone, int tutorialState)
        {
            phone = TheStart.Boot(phone);
            int before = TheStart.Server.Game.NewPlayerTutorialState;
            TheStart.Server.Game.NewPlayerTutorialState = tutorialState;
            try
            {
                Assert.True(TheStart.RunUntil(() => Active<TitleScene>() != null));
            }
            finally
            {
                TheStart.Server.Game.NewPlayerTutorialState = before;
            }
            return phone;
        }

        [Fact]
        public void ANewAccountPlaysTheTutorialToTheMenuResumingAtItsSavedStepAndAFinishedOneSkipsIt()
        {
            // A new phone: the title greets the new player; the touch leads to the prologue and back to the title.
            string phone = Boot(null, 0);
            Read("TUTORIAL_WELCOME");
            Assert.True(TheStart.RunUntil(() => Active<PrologueScene>() != null
                && Active<PrologueScene>().transform.Find("prologueText").GetComponent<Text>().text == Text("DESCRIPTION_TUTORIAL15")));
            Assert.True(TheStart.RunUntil(() => Message() == Text("DESCRIPTION_TUTORIAL01")));
            Assert.Equal(10000, ServerPlayer().TState);

            // The second start resumes at the saved step: the title's call to battle, without the prologue.
            Boot(phone, 0);
            bool prologue = false;
            Read("DESCRIPTION_TUTORIAL01");
            Assert.True(TheStart.RunUntil(() => (prologue |= Active<PrologueScene>() != null) || Active<TutorialLoadScene>() != null));
            Assert.False(prologue);
            Assert.True(TheStart.RunUntil(() => Message() == Text("DESCRIPTION_TUTORIAL02")));
            BattleStageScene battle = BattleStageScene.BattleStageSceneInstance;
            Assert.True(battle.IsTutorialMode);

            // A summon while the text asks for a touch is refused: the battle stands paused.
            UnitFactoryController summons = Active<UnitFactoryController>();
            summons.SummonsButton(0);
            TheStart.Frames(30);
            Assert.Empty(battle.PlayerSummonerUnit.SummonedBattleUnitList);
            Assert.Equal(Text("DESCRIPTION_TUTORIAL02"), Message());
            Read("DESCRIPTION_TUTORIAL02");

            // Asked to summon, the player calls beasts until the enemy's boss falls.
            Assert.True(TheStart.RunUntil(() => Message() == Text("DESCRIPTION_TUTORIAL03")));
            summons.SummonsButton(0);
            // The party is MasterTutorialPlatoon's: hero, vehicle, then the summons.
            MasterDataManager master = PlayerData.Instance.GetMasterDataManager();
            Assert.Equal(master.GetMasterUnitTable().Find(master.GetMasterTutorialPlatoonTable().list[2].unit_master_id).name,
                battle.PlayerSummonerUnit.SummonedBattleUnitList.Single().name);
            Assert.True(TheStart.RunUntil(() => Message() == Text("DESCRIPTION_TUTORIAL04")));
            int frame = 0;
            Assert.True(TheStart.RunUntil(() =>
            {
                if (frame++ % 60 == 0) for (int i = 0; i < 3; i++) summons.SummonsButton(i);
                return battle.IsSelectStatus(BattleStageSceneStatus.Clear);
            }));
            Read("DESCRIPTION_TUTORIAL05");

            // The menu: the quest button is highlighted over the black screen, then the quest dialog's buttons.
            Assert.True(TheStart.RunUntil(() => Active<MenuScene>() != null));
            MenuScene menu = Active<MenuScene>();
            Read("DESCRIPTION_TUTORIAL06");
            Assert.True(TheStart.RunUntil(() => Message() == Text("DESCRIPTION_TUTORIAL07")));
            Assert.Equal(20000, ServerPlayer().TState);
            Assert.NotNull(menu.transform.Find("m_BlackScreen/questObj"));
            Assert.True(menu.BlackScreen.gameObject.activeSelf);
            menu.OnQuestClick();
            Assert.True(TheStart.RunUntil(() => Message() == Text("DESCRIPTION_TUTORIAL08")));
            QuestTopDialog quest = Active<QuestTopDialog>();
            Assert.NotNull(quest.transform.Find("m_BlackScreen/m_ButtonRoot"));
            Assert.False(menu.BlackScreen.gameObject.activeSelf);
            Read("DESCRIPTION_TUTORIAL08");
            Assert.True(TheStart.RunUntil(() => !TutorialManager.IsPlayingTutorial));
            Assert.NotNull(quest.transform.Find("m_ButtonRoot"));
            Assert.Equal(90000, ServerPlayer().TState);

            // A finished tutorial is skipped: the title waits for its start button and the menu shows the news.
            Boot(phone, 0);
            Assert.True(TheStart.RunUntil(() => Active<TitleScene>().transform.Find("m_GoToMenuButton").gameObject.activeSelf));
            Assert.False(TutorialManager.IsPlayingTutorial);
            Assert.Null(Message());
            Active<TitleScene>().GoToMenu();
            Assert.True(TheStart.RunUntil(() => Active<NewsDialog>() != null));
            Assert.Equal(90000, ServerPlayer().TState);
        }

        [Fact]
        public void TheFirstLevelUpMixShowsItsExplanationOnceAndSavesItsFlag()
        {
            Boot(null, 90000);
            lock (TheStart.Server.Game)
            {
                ServerPlayer().Unlock["levelupfusion"] = 1;
            }
            Assert.True(TheStart.RunUntil(() => Active<TitleScene>().transform.Find("m_GoToMenuButton").gameObject.activeSelf));
            Active<TitleScene>().GoToMenu();
            Assert.True(TheStart.RunUntil(() => Active<MenuScene>() != null && Active<NewsDialog>() != null));
            Active<MenuScene>().OnUnitClick();
            Assert.True(TheStart.RunUntil(() => Active<UnitTopDialog>() != null && Active<UnitTopDialog>().IsReady()));
            UnitTopDialog top = Active<UnitTopDialog>();

            top.OnLevelupClick();
            Assert.True(TheStart.RunUntil(() => Active<TutorialMixDialog>() != null && Active<TutorialMixDialog>().IsReady()));
            Assert.Same(Active<TutorialMixDialog>(), DialogBase.GetTopDialog());
            Active<TutorialMixDialog>().OnClickBack();
            Assert.True(TheStart.RunUntil(() => Active<TutorialMixDialog>() == null));
            Assert.Equal((long)TutorialFlagValue.ON, ServerPlayer().Flags["SummonLevelUp"]);
            Assert.Equal((long)TutorialFlagValue.OFF, ServerPlayer().Flags["SummonRankUp"]);
            Assert.Equal((int)TutorialFlagValue.ON, PlayerData.Instance.GetTutorialFlag(TutorialFlagKey.SummonLevelUp));

            // Once seen, the level-up mix opens without it.
            Active<LevelUpMixDialog>().OnHideClick();
            Assert.True(TheStart.RunUntil(() => Active<LevelUpMixDialog>() == null));
            top.OnLevelupClick();
            Assert.True(TheStart.RunUntil(() => Active<LevelUpMixDialog>() != null && Active<LevelUpMixDialog>().IsReady()));
            TheStart.Frames(30);
            Assert.Null(Active<TutorialMixDialog>());
        }
    }
}
