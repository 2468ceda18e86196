using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    /// <summary>
    /// PvP from the start: the quest menu opens PvPScene, pvpEnter fills the league lists, the
    /// prepare dialog starts the match with pvpStart, the battle runs in PvP mode against the
    /// opponent's party, and pvpResult moves the score. The server stand-in's PvP rules (league
    /// token cost, the season's end moving the league) are met through the same screens.
    /// </summary>
    [Collection("PlayerLoop")]
    public class PvPJobsTests
    {
        readonly ITestOutputHelper output;
        readonly List<string> errors = new List<string>();
        public PvPJobsTests(ITestOutputHelper output) { this.output = output; }

        const int TutorialDone = 100000;

        static GameServer.Game Server { get { return TheStart.Server.Game; } }

        static T Active<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
        }

        static string TextOf(Component root, string name)
        {
            return root.GetComponentsInChildren<Text>(true).First(t => t.name == name).text;
        }

        static void Frames(int n) { TheStart.Frames(n); }

        /// <summary>The server's state of the player on this phone.</summary>
        static GameServer.PlayerState Me
        {
            get { return Server.Player(PlayerData.Instance.GetUserAccount().GetUUID()); }
        }

        /// <summary>One call as another phone (or this one) makes it, straight to the server.</summary>
        static Dictionary<string, object> Call(string api, string uuid, Dictionary<string, object> body = null)
        {
            return Server.Call(api, uuid, new Dictionary<string, object>(), body ?? new Dictionary<string, object>(), Server.Now());
        }

        /// <summary>Title, menu, the quest menu's PvP button: PvPScene with its lists built.</summary>
        PvPScene BootToPvP(Action beforeEnter = null)
        {
            TheStart.Boot();
            Application.RegisterLogCallback((message, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(message + "\n" + (string.IsNullOrEmpty(stack) ? Environment.StackTrace : stack)); });
            // A new phone whose player is past the tutorial (a t_state above its last step).
            int tutorialState = Server.NewPlayerTutorialState;
            Server.NewPlayerTutorialState = TutorialDone;
            try
            {
                Assert.True(TheStart.RunUntil(() => TheStart.Scene is TitleScene && TheStart.Scene.gameObject.activeInHierarchy));
                Frames(300);
            }
            finally
            {
                Server.NewPlayerTutorialState = tutorialState;
            }
            ((TitleScene)TheStart.Scene).GoToMenu();
            Assert.True(TheStart.RunUntil(() => TheStart.Scene is MenuScene && TheStart.Scene.gameObject.activeInHierarchy));
            Frames(100);
            if (beforeEnter != null) beforeEnter();
            ((MenuScene)TheStart.Scene).OnQuestClick();
            Assert.True(TheStart.RunUntil(() => Active<QuestTopDialog>() != null));
            Frames(30);
            Active<QuestTopDialog>().OnPvPClick();
            Assert.True(TheStart.RunUntil(() => Active<PvPScene>() != null && Active<PvPUserNode>() != null));
            errors.RemoveAll(e => e.Contains("ListViewSystem.get_IntervalX")); // the menu's news list, not PvP
            Frames(5);
            return Active<PvPScene>();
        }

        /// <summary>
        /// Errors and exceptions logged, less one that is the game's as written: a list node
        /// (PvPUserNode, NewsNode) parents its own object to itself, which the engine refuses.
        /// </summary>
        List<string> Errors()
        {
            return errors.Where(e => !(e.StartsWith("SetParent: a transform cannot become a child of itself") && e.Contains("Node.Initialize("))).ToList();
        }

        void Report()
        {
            foreach (var e in Errors().Select(e => string.Join("\n", e.Split('\n').Take(14))).Distinct()) output.WriteLine(e);
        }

        /// <summary>Another phone's player, made by its first call.</summary>
        static GameServer.PlayerState NewOpponent()
        {
            string uuid = "opponent-" + Guid.NewGuid().ToString("N");
            Call("gameInit", uuid);
            return Server.Player(uuid);
        }

        [Fact]
        public void AMatchFromTheQuestMenuIsWonAndTheServerMovesTheScore()
        {
            GameServer.PlayerState opponent = null;
            PvPScene scene = BootToPvP(() =>
            {
                // The opponent (nearest in score) sends one summon into PvP against the player's three.
                opponent = NewOpponent();
                Call("unitOrganize", opponent.Uuid, new Dictionary<string, object> { { "questType", (long)QuestType.PvP }, { "unitType", (long)UnitType.BattleUnit }, { "i", new List<object> { (long)opponent.Summons[0].Serial } } });
                Me.PvpScore = opponent.PvpScore = 60;
                // Someone in the Champions league, listed under its tab.
                GameServer.PlayerState champion = NewOpponent();
                champion.PvpLeague = (int)LeagueType.Champions;
                champion.PvpScore = 777;
            });
            Assert.StartsWith("Score: 60pt", TextOf(scene, "NowScoreText"));
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<PvPUserNode>(), n => TextOf(n, "PointText") == "60");

            // The tabs: the champions' list, no friends (not logged in to Facebook), the league again.
            scene.OnClickChampions();
            Frames(2);
            Assert.Equal(new[] { "777" }, UnityEngine.Object.FindObjectsOfType<PvPUserNode>().Where(n => n.gameObject.activeInHierarchy).Select(n => TextOf(n, "PointText")).ToArray());
            scene.OnClickFriends();
            Frames(2);
            Assert.Null(Active<PvPUserNode>());
            scene.OnClickNowLeague();
            Frames(2);
            Assert.NotNull(Active<PvPUserNode>());

            scene.OnClickPvPInfo();
            Frames(60);
            Active<PvPInformationDialog>().OnHideClick();
            Frames(60);
            scene.OnClickAdmission();
            Assert.True(TheStart.RunUntil(() => Active<PvPPrepareDialog>() != null));
            Frames(5);
            PvPPrepareDialog prepare = Active<PvPPrepareDialog>();
            Assert.Equal("Bronze League", TextOf(prepare, "LeagueName"));
            Assert.Equal("+30pt", TextOf(prepare, "WinPt"));
            Assert.Equal("-10pt", TextOf(prepare, "LosePt"));
            prepare.OnStartBattleStageClick("BattleStageScene");

            // The battle in PvP mode: both summoners are magic circles and summon by themselves;
            // the opponent's side is what pvpStart sent.
            Assert.True(TheStart.RunUntil(() => TheStart.Scene is BattleStageScene && ((BattleStageScene)TheStart.Scene).BattleStageSceneStatus != BattleStageSceneStatus.None));
            BattleStageScene battle = (BattleStageScene)TheStart.Scene;
            Assert.True(battle.IsPvPMode);
            Assert.Equal(BattleStageSceneMissionType.MissionReadyBattle, battle.BattleStageSceneMissionType);
            Assert.Equal(new[] { opponent.Summons[0].MasterId }, battle.EnemySpawnUnitContainerArray.Select(u => u.ID).ToArray());
            Assert.Equal(3, battle.PlayerSpawnUnitContainerArray.Length);
            Assert.Equal(4, Me.PvpStamina);
            Assert.Equal(opponent.Uuid, Me.Battle.OpponentUuid);
            Assert.True(TheStart.RunUntil(() => BattleUnit.EnemyBattleUnitList.Any(u => u.UnitStatus.UnitClassType == UnitClassType.SummonBeast)));
            // The top UI's gauges show both summoners' HP.
            BattleStagePvP_TopUI top = SingletonMonoBehaviour<BattleStagePvP_TopUI>.Instance;
            Assert.Equal(battle.EnemySummonerUnit.UnitStatus.MaxHP, top.EnemyHP_Gauge.maxValue);
            Assert.Equal(battle.PlayerSummonerUnit.UnitStatus.MaxHP, top.PlayerHP_Gauge.maxValue);

            Assert.True(TheStart.RunUntil(() => Active<PvP_ResultUI>() != null));
            Assert.Equal(BattleStageResultState.Clear, BattleStageJudgmentBehaviour.Instance.ResultState);
            Frames(1);
            PvP_ResultUI result = Active<PvP_ResultUI>();
            Assert.Equal("You Win", TextOf(result, "m_ResultText"));
            Assert.Equal("30pt", TextOf(result, "m_LeaguePointText"));
            Assert.Equal("10 Champion points", TextOf(result, "m_GetChampionPointText"));

            // pvpResult goes once the result UI has gone; then the way back to PvPScene.
            Assert.True(TheStart.RunUntil(() => Me.Battle == null));
            Assert.Equal(90, Me.PvpScore);
            Assert.Equal(10, Me.Money["champion_point"]);
            // The result screen offers the way back to the map, which for PvP is PvPScene.
            Assert.True(TheStart.RunUntil(() => Active<BattleStageResultBehaviour>() != null && Active<BattleStageResultBehaviour>().transform.Find("m_BackMapButton").gameObject.activeSelf));
            battle.GoToMap();
            Assert.True(TheStart.RunUntil(() => Active<PvPScene>() != null && Active<PvPUserNode>() != null));
            Frames(5);
            scene = Active<PvPScene>();
            Assert.Equal("4/5", TextOf(scene, "Stamina"));
            Assert.StartsWith("Score: 90pt", TextOf(scene, "NowScoreText"));
            Report();
            Assert.Empty(Errors());
        }

        [Fact]
        public void ASeasonsEndMovesTheLeagueAndPvPSceneShowsTheChange()
        {
            Func<DateTime> clock = Server.Clock;
            DateTime later = clock().AddDays(7);
            try
            {
                PvPScene scene = BootToPvP(() =>
                {
                    // Three wins this season: the Bronze league's promotion score (90).
                    string me = PlayerData.Instance.GetUserAccount().GetUUID();
                    for (int i = 0; i < 3; i++)
                    {
                        Call("pvpStart", me);
                        Call("pvpResult", me, new Dictionary<string, object> { { "is_win", 1L } });
                    }
                    Assert.Equal(90, Me.PvpScore);
                    Server.Clock = () => later;
                });

                PvPClassChangeDialog dialog = Active<PvPClassChangeDialog>();
                Assert.NotNull(dialog);
                Assert.Equal("Promoted to Silver League!", TextOf(dialog, "ChangeText"));
                Assert.Equal("Silver League", TextOf(scene, "LeagueTitleText"));
                Assert.Equal("Promotion at 105pt", TextOf(scene, "PromotionScoreText"));
                Assert.StartsWith("Score: 0pt", TextOf(scene, "NowScoreText"));
                Assert.Equal((int)LeagueType.Silver, Me.PvpLeague);

                // Shown once: the next entry reports no change.
                Assert.Equal(0L, Convert.ToInt64(Call("pvpEnter", PlayerData.Instance.GetUserAccount().GetUUID())["l_change_state"]));
                Report();
                Assert.Empty(Errors());
            }
            finally
            {
                Server.Clock = clock;
            }
        }

        [Fact]
        public void WithoutLeagueTokensThePrepareDialogRefusesTheStart()
        {
            PvPScene scene = BootToPvP(() => Me.PvpStamina = 0);
            Assert.Equal("0/5", TextOf(scene, "Stamina"));

            scene.OnClickAdmission();
            Assert.True(TheStart.RunUntil(() => Active<PvPPrepareDialog>() != null));
            Frames(10);
            Active<PvPPrepareDialog>().OnStartBattleStageClick("BattleStageScene");
            Frames(100);

            // The client's own check: the not-enough dialog, no pvpStart, no scene change.
            Assert.Equal("Not enough League tokens.", TextOf(Active<WarningDialog>(), "message"));
            Assert.Same(scene, TheStart.Scene);
            Assert.Null(Me.Battle);
            Assert.Equal(0, Me.PvpStamina);
            // The server refuses the same start on its own.
            var refused = Assert.Throws<GameServer.ApiError>(() => Call("pvpStart", PlayerData.Instance.GetUserAccount().GetUUID()));
            Assert.Equal(500, refused.Status);
            Report();
            Assert.Empty(Errors());
        }
    }
}
