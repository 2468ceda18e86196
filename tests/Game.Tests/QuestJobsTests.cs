using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The quest jobs from the start: the quest menu over MenuScene opens the normal and advent maps,
    /// the challenger tower and the defensive battle; a stage's prepare dialog sends questStart with
    /// the party the setting dialogs saved (unitOrganize); BattleStageScene plays the stage from the
    /// master data, a lost battle offers ContinueDialog (questContinue); the result screen sends
    /// questResult and leads back to where the quest was chosen.
    /// </summary>
    [Collection("PlayerLoop")]
    public class QuestJobsTests
    {
        /// <summary>A t_state past every step of TutorialEventMaster: the tutorial is over.</summary>
        const int TutorialDone = 100000;

        readonly List<string> errors = new List<string>();

        static GameServer.Game Server { get { return TheStart.Server.Game; } }

        static SceneBase Scene { get { return TheStart.Scene; } }

        /// <summary>The server's state of the player on this phone.</summary>
        static GameServer.PlayerState Me { get { return Server.Player(PlayerData.Instance.GetUserAccount().GetUUID()); } }

        static T Active<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
        }

        static void Frames(int n) { TheStart.Frames(n); }

        static string TextOf(Component root, string path)
        {
            return root.transform.Find(path).GetComponent<Text>().text;
        }

        /// <summary>A tap on the button at path below root.</summary>
        static void Press(Component root, string path)
        {
            root.transform.Find(path).GetComponent<Button>().onClick.Invoke();
            Frames(2);
        }

        static string StageName(QuestType questType, int stageId)
        {
            int textId = BattleStageInfoManager.Instance.GetMasterQuestStageRecord(questType, stageId).text_id;
            return PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(textId);
        }

        /// <summary>A new phone past the tutorial, from the start to the menu; setup runs before the menu asks the server.</summary>
        MenuScene BootToMenu(Action<GameServer.PlayerState> setup = null)
        {
            PlayerData.Destroy();
            TheStart.Boot();
            Application.RegisterLogCallback((message, stack, type) => { if (type == LogType.Exception) errors.Add(message + "\n" + stack); });
            int tutorialState = Server.NewPlayerTutorialState;
            Server.NewPlayerTutorialState = TutorialDone;
            try
            {
                Assert.True(TheStart.RunUntil(() => Scene is TitleScene && Scene.transform.Find("m_GoToMenuButton").gameObject.activeSelf));
            }
            finally
            {
                Server.NewPlayerTutorialState = tutorialState;
            }
            if (setup != null) setup(Me);
            ((TitleScene)Scene).GoToMenu();
            Assert.True(TheStart.RunUntil(() => Scene is MenuScene && Scene.gameObject.activeInHierarchy));
            Frames(30);
            // The menu's own request (menuEnter) brings the player block that setup changed.
            Assert.True(TheStart.RunUntil(() => ApiConnector.Instance.GetRequestCount() == 0));
            return (MenuScene)Scene;
        }

        /// <summary>The quest menu's button for a quest type, as the menu's Quest button opens it.</summary>
        internal static void OpenQuest(MenuScene menu, Action<QuestTopDialog> click)
        {
            menu.OnQuestClick();
            Assert.True(TheStart.RunUntil(() => Active<QuestTopDialog>() != null));
            Frames(20);
            click(Active<QuestTopDialog>());
        }

        /// <summary>A map of the map dialog, then a stage of its list: the stage's prepare dialog.</summary>
        internal static QuestPrepareDialog PrepareStage(int mapId, int stageId)
        {
            Assert.True(TheStart.RunUntil(() => Active<SelectMapDialog>() != null && Active<SelectMapDialog>().transform.Find("m_MapSelectButtonManager/Map_" + mapId) != null));
            Press(Active<SelectMapDialog>(), "m_MapSelectButtonManager/Map_" + mapId + "/Button");
            Assert.True(TheStart.RunUntil(() => Active<StageListDialog>() != null));
            Press(Active<StageListDialog>(), "m_StageSelectButtonManager/Quest_" + stageId + "/Button");
            Assert.True(TheStart.RunUntil(() => Active<QuestPrepareDialog>() != null));
            Frames(20);
            return Active<QuestPrepareDialog>();
        }

        /// <summary>Start on the prepare dialog: questStart, then the battle, sped up as the player can (x4).</summary>
        internal static BattleStageScene StartBattle(QuestPrepareDialog prepare)
        {
            prepare.OnStartBattleStageClick("BattleStageScene");
            Assert.True(TheStart.RunUntil(() => Scene is BattleStageScene && Scene.gameObject.activeInHierarchy
                && ((BattleStageScene)Scene).IsSelectStatus(BattleStageSceneStatus.Play)));
            TimeScaleControlUI.Instance.SetBattleStageTimeScaleChange();
            TimeScaleControlUI.Instance.SetBattleStageTimeScaleChange();
            // The battle's rolls (criticals, the enemies' choices) the same each run, as the battle runs in game time.
            UnityEngine.Random.seed = 1;
            return (BattleStageScene)Scene;
        }

        /// <summary>The player summons the party's first unit and lets the auto control play on.</summary>
        static void SummonAndAuto()
        {
            UnitFactoryController.Instance.SummonsButton(0);
            if (!PlayerAutoContorlUI.Instance.IsAutoContorl()) PlayerAutoContorlUI.Instance.SwitchContorl();
        }

        /// <summary>The result screen, skipped through as a player taps it, until its way-back buttons show.</summary>
        static BattleStageResultBehaviour FinishResult(string button)
        {
            Assert.True(TheStart.RunUntil(() => Active<BattleStageResultBehaviour>() != null));
            BattleStageResultBehaviour result = Active<BattleStageResultBehaviour>();
            int frame = 0;
            Assert.True(TheStart.RunUntil(() =>
            {
                if (++frame % 20 == 0) result.ResultSkip();
                return result.transform.Find(button).gameObject.activeSelf;
            }));
            return result;
        }

        [Fact]
        public void ANormalQuestWithAChangedPartyClearsItsStageGrantsTheDropsAndGoesOnToTheNextStage()
        {
            MenuScene menu = BootToMenu();
            OpenQuest(menu, top => top.OnNormalQuestClick());
            QuestPrepareDialog prepare = PrepareStage(1, 1);
            Assert.Equal(StageName(QuestType.NormalQuest, 1), TextOf(prepare, "m_StageNameText"));
            Assert.Equal("5/5", TextOf(prepare, "m_StaminaText"));
            // The party shown is the server's platoon: three summons.
            ulong[] party = Me.PlatoonSummons[0].ToArray();
            Assert.Equal(3, party.Length);
            Assert.Equal(3, prepare.transform.Find("m_PlatoonView").GetComponentsInChildren<UnitIcon>().Count(i => !i.IsEmpty()));

            // The first summon leaves the party, and the second vehicle is chosen; unitOrganize saves both.
            prepare.OnSummonSettingClick();
            Assert.True(TheStart.RunUntil(() => Active<SummonSettingDialog>() != null && Active<SummonSettingDialog>().IsReady()));
            Press(Active<SummonSettingDialog>(), "m_PlatoonListView/PlatoonUnitPos0/UnitIcon/LevelUpMixIcon/Button");
            Active<SummonSettingDialog>().OnCompletionClick();
            // The player waits out the loading effect: the reply's platoons land before the vehicle dialog opens.
            Assert.True(TheStart.RunUntil(() => Me.PlatoonSummons[0].Count == 2 && ApiConnector.Instance.GetRequestCount() == 0));
            Assert.Equal(party.Skip(1), Me.PlatoonSummons[0]);
            prepare.OnVehicleSettingClick();
            Assert.True(TheStart.RunUntil(() => Active<VehicleSettingDialog>() != null && Active<VehicleSettingDialog>().IsReady()));
            Press(Active<VehicleSettingDialog>().GetComponentsInChildren<HeroUnitIcon>()[1], "VehiclePanel(Clone)/Button");
            Active<VehicleSettingDialog>().OnCompletionClick();
            Assert.True(TheStart.RunUntil(() => Me.PlatoonVehicle[0] == 1102));

            int gold = Me.Money["gold"];
            BattleStageScene battle = StartBattle(prepare);
            Assert.Equal(4, Me.Stamina);
            Assert.Equal("Vehicle01", battle.PlayerSummonerUnit.GetComponent<UnitInformation>().UnitName);
            Assert.Equal("MagicCircle00(Clone)", battle.EnemySummonerUnit.name);
            SummonAndAuto();
            Assert.True(TheStart.RunUntil(() => BattleStageJudgmentBehaviour.Instance.ResultState != BattleStageResultState.None));
            Assert.Equal(BattleStageResultState.Clear, BattleStageJudgmentBehaviour.Instance.ResultState);

            FinishResult("m_NextStageButton");
            // questResult granted what the battle picked up: the coins as gold, the chests' units or items.
            Assert.Null(Me.Battle);
            Assert.Contains(1, Me.Stage((int)QuestType.NormalQuest)[2]);
            Assert.Contains(2, Me.Stage((int)QuestType.NormalQuest)[0]);
            Assert.Equal(gold + BattleStageCoinBehaivour.Instance.GetCoinCount, Me.Money["gold"]);
            Assert.True(BattleStageCoinBehaivour.Instance.GetCoinCount > 0);

            // Next stage: the map, its stage list and the next stage's prepare dialog open again.
            battle.NextStageScene();
            Assert.True(TheStart.RunUntil(() => Active<QuestPrepareDialog>() != null && Scene is MenuScene));
            Frames(20);
            Assert.Equal(2, PlayerData.Instance.GetTemporaryVariables().GetSelectedStageID());
            Assert.Equal(StageName(QuestType.NormalQuest, 2), TextOf(Active<QuestPrepareDialog>(), "m_StageNameText"));
            Assert.Equal("4/5", ((MenuScene)Scene).m_StaminaText.text);
            Assert.Equal(QuestTopDialog.TransitionType.None, QuestTopDialog.transitionType);
            Assert.Empty(errors);
        }

        /// <summary>Stage 5 (map 2) opened by the server's progress; its beasts bring down a vehicle that summons nothing.</summary>
        BattleStageScene LoseStageFive()
        {
            MenuScene menu = BootToMenu(p =>
            {
                for (int stage = 1; stage <= 4; stage++) p.MoveStage((int)QuestType.NormalQuest, stage, 2);
                p.MoveStage((int)QuestType.NormalQuest, 5, 0);
            });
            OpenQuest(menu, top => top.OnNormalQuestClick());
            BattleStageScene battle = StartBattle(PrepareStage(2, 5));
            Assert.True(TheStart.RunUntil(() => Active<ContinueDialog>() != null));
            Assert.Equal(BattleStageResultState.SummonerHpEmpty, BattleStageJudgmentBehaviour.Instance.ResultState);
            Frames(20);
            return battle;
        }

        [Fact]
        public void ALostBattleOffersAContinueThatSendsQuestContinueAndTheBattleGoesOn()
        {
            BattleStageScene battle = LoseStageFive();
            int gem = Me.Money["gem"];
            Active<ContinueDialog>().Continue();
            Assert.True(TheStart.RunUntil(() => Active<ContinueDialog>() == null && battle.IsSelectStatus(BattleStageSceneStatus.Play)));
            // The server took the continue's gem; the battle (still open) goes on with a new summoner at full HP.
            Assert.Equal(gem - 1, Me.Money["gem"]);
            Assert.NotNull(Me.Battle);
            Assert.NotEqual(UnitActionType.Die, battle.PlayerSummonerUnit.UnitActionType);
            Assert.Equal(battle.PlayerSummonerUnit.UnitStatus.MaxHP, battle.PlayerSummonerUnit.UnitStatus.HP);
            Frames(60);
            Assert.True(battle.IsSelectStatus(BattleStageSceneStatus.Play));
            Assert.Empty(errors);
        }

        [Fact]
        public void DecliningTheContinueEndsTheBattleAndItsResultClearsNothing()
        {
            BattleStageScene battle = LoseStageFive();
            int gem = Me.Money["gem"];
            Active<ContinueDialog>().Giveup();
            Assert.True(TheStart.RunUntil(() => battle.IsSelectStatus(BattleStageSceneStatus.GameOver)));
            FinishResult("m_BackMapButton");
            Assert.True(TheStart.RunUntil(() => Me.Battle == null));
            Assert.Equal(gem, Me.Money["gem"]);
            Assert.DoesNotContain(5, Me.Stage((int)QuestType.NormalQuest)[2]);
            Assert.Contains(5, Me.Stage((int)QuestType.NormalQuest)[1]);
            Assert.Empty(errors);
        }

        [Fact]
        public void ABattleWhoseTimeRunsOutShowsTheTimeUpOffersAContinueAndTheContinueGivesTimeBack()
        {
            MenuScene menu = BootToMenu();
            // Stage 1's limit, as the client read it, cut to 12 s: the time runs out with the boss alive and no summons.
            MasterQuestStageRecord stage = BattleStageInfoManager.Instance.GetMasterQuestStageRecord(QuestType.NormalQuest, 1);
            float limit = stage.limit_time;
            stage.limit_time = 12;
            try
            {
                OpenQuest(menu, top => top.OnNormalQuestClick());
                BattleStageScene battle = StartBattle(PrepareStage(1, 1));
                bool timeUp = false;
                Assert.True(TheStart.RunUntil(() =>
                {
                    timeUp |= UnityEngine.Object.FindObjectsOfType<EffectBehaviour>().Any(e => e.name.StartsWith("Effect_time_up") && e.gameObject.activeInHierarchy);
                    return Active<ContinueDialog>() != null;
                }));
                Assert.True(timeUp);
                Assert.Equal(BattleStageResultState.Timeup, BattleStageJudgmentBehaviour.Instance.ResultState);
                Frames(20);
                Active<ContinueDialog>().Continue();
                Assert.True(TheStart.RunUntil(() => Active<ContinueDialog>() == null && battle.IsSelectStatus(BattleStageSceneStatus.Play)));
                Assert.True(battle.TimeLeft > 0);
                Frames(60);
                Assert.True(battle.IsSelectStatus(BattleStageSceneStatus.Play));
            }
            finally
            {
                stage.limit_time = limit;
            }
            Assert.Empty(errors);
        }

        [Fact]
        public void WithoutStaminaQuestStartIsRefusedTheDialogShowsAndNoBattleStarts()
        {
            MenuScene menu = BootToMenu(p => p.Stamina = 0);
            OpenQuest(menu, top => top.OnNormalQuestClick());
            QuestPrepareDialog prepare = PrepareStage(1, 1);
            Assert.Equal("0/5", TextOf(prepare, "m_StaminaText"));
            prepare.OnStartBattleStageClick("BattleStageScene");
            Assert.True(TheStart.RunUntil(() => Active<WarningDialog>() != null));
            Assert.Contains("stamina", TextOf(Active<WarningDialog>(), "message"));
            Frames(200);
            Assert.Same(menu, Scene);
            Assert.Null(Active<BattleStageScene>());
            Assert.Null(Me.Battle);
            Assert.Equal(0, Me.Stamina);
            Assert.Empty(errors);
        }

        [Fact]
        public void TheTowersFloorIsFoughtFromItsSceneAndTheBattleReturnsThereWithTheNextFloorOpen()
        {
            MenuScene menu = BootToMenu(p => p.Unlock["challenge"] = 1);
            OpenQuest(menu, top => top.OnChallengerOfTowerClick());
            Assert.True(TheStart.RunUntil(() => Scene is ChallengerOfTowerScene && Scene.gameObject.activeInHierarchy));
            Frames(20);
            Press(Scene, "m_StageSelectButtonManager/Quest_1/Button");
            Assert.True(TheStart.RunUntil(() => Active<QuestPrepareDialog>() != null));
            Frames(20);
            Assert.Equal(StageName(QuestType.ChallengerOfTower, 1), TextOf(Active<QuestPrepareDialog>(), "m_StageNameText"));
            BattleStageScene battle = StartBattle(Active<QuestPrepareDialog>());
            Assert.Equal(BattleStageSceneMissionType.MissionSurviveTime, battle.BattleStageSceneMissionType);
            SummonAndAuto();
            FinishResult("m_BackBossButton");
            Assert.Contains(1, Me.Stage((int)QuestType.ChallengerOfTower)[2]);
            battle.GoToMap();
            Assert.True(TheStart.RunUntil(() => Scene is ChallengerOfTowerScene && Scene.gameObject.activeInHierarchy));
            Frames(20);
            Assert.NotNull(Scene.transform.Find("m_StageSelectButtonManager/Quest_2/Button"));
            Assert.Empty(errors);
        }

        [Fact]
        public void AdventMapsListOnlyRunningEventsAndAnAdventBattleReturnsToItsMap()
        {
            MenuScene menu = BootToMenu();
            Func<DateTime> clock = Server.Clock;
            // Past every event's close date, the advent map list is empty.
            Server.Clock = () => new DateTime(2100, 1, 1, 12, 0, 0);
            try
            {
                OpenQuest(menu, top => top.OnAdventClick());
                Assert.True(TheStart.RunUntil(() => Active<SelectMapDialog>() != null));
                Frames(20);
                Assert.Empty(Active<SelectMapDialog>().GetComponentsInChildren<Button>());
                Active<SelectMapDialog>().OnHideClick();
                Frames(30);
            }
            finally
            {
                Server.Clock = clock;
            }
            Active<QuestTopDialog>().OnAdventClick();
            QuestPrepareDialog prepare = PrepareStage(2, 3);
            Assert.Equal(StageName(QuestType.Advent, 3), TextOf(prepare, "m_StageNameText"));
            BattleStageScene battle = StartBattle(prepare);
            SummonAndAuto();
            FinishResult("m_BackMapButton");
            Assert.Contains(3, Me.Stage((int)QuestType.Advent)[2]);
            battle.GoToMap();
            // Back on the menu's quest dialog, the advent maps open again with the event cleared.
            Assert.True(TheStart.RunUntil(() => Scene is MenuScene && Active<SelectMapDialog>() != null
                && Active<SelectMapDialog>().transform.Find("m_MapSelectButtonManager/Map_2") != null));
            Frames(20);
            Assert.True(Active<SelectMapDialog>().transform.Find("m_MapSelectButtonManager/Map_2/Button/ClearImage").gameObject.activeSelf);
            Assert.Equal(QuestType.Advent, PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType());
            Assert.Empty(errors);
        }

        /// <summary>The quest menu's defensive battle: the day's event, and the prepare dialog of its open stage.</summary>
        static int PrepareDefense(MenuScene menu)
        {
            OpenQuest(menu, top => top.OnDefensiveBattleClick());
            Assert.True(TheStart.RunUntil(() => Scene is DefensiveBattleScene && Scene.gameObject.activeInHierarchy));
            Frames(20);
            MasterDataManager master = PlayerData.Instance.GetMasterDataManager();
            MasterDefensiveBattleRecord record = master.GetMasterDefensiveBattleTable().Find(TimeKeeper.GetInstance().GetGameWeek());
            Assert.Equal(master.GetMasterTextTable().GetText(record.text_id), TextOf(Scene, "m_TitleText"));
            // The event's open stage (each event opens its first for a new player).
            int stage = Me.Stage((int)QuestType.DefensiveBattle)[0].First(id => ((MasterDefensiveBattleStageRecord)BattleStageInfoManager.Instance.GetMasterQuestStageRecord(QuestType.DefensiveBattle, id)).defensive_id == record.defensive_id);
            Press(Scene, "m_StageSelectButtonManager/Quest_" + stage + "/Button");
            Assert.True(TheStart.RunUntil(() => Active<DefensePrepareDialog>() != null));
            Frames(20);
            return stage;
        }

        [Fact]
        public void TheWeeksDefensiveBattleShowsItsRewardsIsFoughtAndReturnsToItsScene()
        {
            int stage = PrepareDefense(BootToMenu());
            MasterDataManager master = PlayerData.Instance.GetMasterDataManager();
            int week = TimeKeeper.GetInstance().GetGameWeek();

            // The reward table lists the week's rewards by score.
            Active<DefensePrepareDialog>().OnRewardCheckButtonClick();
            Assert.True(TheStart.RunUntil(() => Active<DefensiveInformationDialog>() != null));
            Frames(20);
            List<MasterDefensiveBattleRewardRecord> rewards = master.GetMasterDefensiveBattleRewardTable().FindAllbyWeekday(week).OrderBy(r => r.score).ToList();
            Component rows = Active<DefensiveInformationDialog>().transform.Find("m_rewardListManager");
            Assert.Equal(rewards.Count, rows.transform.childCount);
            Assert.Equal(rewards[0].score.ToString(), TextOf(rows, "Reward0/Text"));
            Assert.Equal(rewards[0].defense_point.ToString(), TextOf(rows, "Reward0/DefensePoint/DefensePointText"));
            Active<DefensiveInformationDialog>().OnHideClick();
            Frames(30);

            BattleStageScene battle = StartBattle(Active<DefensePrepareDialog>());
            Assert.Equal(BattleStageSceneMissionType.MissionDefendCastle, battle.BattleStageSceneMissionType);
            SummonAndAuto();
            FinishResult("m_BackCastleButton");
            Assert.Contains(stage, Me.Stage((int)QuestType.DefensiveBattle)[2]);
            battle.GoToMap();
            Assert.True(TheStart.RunUntil(() => Scene is DefensiveBattleScene && Scene.gameObject.activeInHierarchy));
            Frames(20);
            Assert.NotNull(Scene.transform.Find("m_StageSelectButtonManager/Quest_" + (stage + 1) + "/Button"));
            Assert.Empty(errors);
        }

        [Fact]
        public void ADefensiveClearKeepsItsScoreForTheDayAndTheWeekAndPaysTheDefensePointsOfTheThresholdsPassed()
        {
            int stage = PrepareDefense(BootToMenu());
            Assert.Equal("0", TextOf(Active<DefensePrepareDialog>(), "m_DefensiveBestScoreText"));
            Assert.Equal("-1", TextOf(Active<DefensePrepareDialog>(), "m_DefensiveRemainingChallengeText"));
            int points = PlayerData.Instance.GetPlayer().GetDefensePoint();
            BattleStageScene battle = StartBattle(Active<DefensePrepareDialog>());
            SummonAndAuto();
            FinishResult("m_BackCastleButton");
            Assert.Equal(BattleStageResultState.Clear, BattleStageJudgmentBehaviour.Instance.ResultState);
            // The damage total that questResult sent (the result screen adds up the units' damage).
            int damage = battle.RefResultData.m_AttackDamageList.Sum();
            var rewards = PlayerData.Instance.GetMasterDataManager().GetMasterDefensiveBattleRewardTable().FindAllbyWeekday(TimeKeeper.GetInstance().GetGameWeek());
            Assert.Equal(points + rewards.Where(r => r.score <= damage).Sum(r => r.defense_point), PlayerData.Instance.GetPlayer().GetDefensePoint());

            // Back at the castle, the stage's prepare dialog shows the battle's score as today's best and this weekday's.
            battle.GoToMap();
            Assert.True(TheStart.RunUntil(() => Scene is DefensiveBattleScene && Scene.gameObject.activeInHierarchy));
            Frames(20);
            Press(Scene, "m_StageSelectButtonManager/Quest_" + stage + "/Button");
            Assert.True(TheStart.RunUntil(() => Active<DefensePrepareDialog>() != null));
            Frames(20);
            Assert.Equal(damage.ToString(), TextOf(Active<DefensePrepareDialog>(), "m_DefensiveBestScoreText"));
            Assert.Equal(damage.ToString(), TextOf(Active<DefensePrepareDialog>(), "m_DefensiveRemainingChallengeText"));
            Assert.Empty(errors);
        }
    }
}
