using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The battle as BattleStageScene builds it from the master data, the player's party and the
    /// selected stage: the summoners and the units they summon walk to each other and fight, and
    /// BattleStageJudgmentBehaviour ends the battle. The tests give what the art would give (the
    /// scene, UI, unit and effect prefabs); a hit is dealt through BattleUnit.Impact, as an attack
    /// effect deals it.
    /// </summary>
    [Collection("PlayerLoop")]
    public class BattleTests
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        readonly List<string> errors = new List<string>();

        static List<object> Row(params object[] values) { return new List<object>(values); }

        /// <summary>A master table as gameInit's "mst" carries it.</summary>
        static Dictionary<string, object> Table(string keys, params List<object>[] rows)
        {
            return new Dictionary<string, object> { { MasterTable.KEY_NAME, Row(keys.Split(',')) }, { MasterTable.VALUE_NAME, new List<object>(rows) } };
        }

        static Dictionary<string, object> Json(params object[] pairs)
        {
            var dic = new Dictionary<string, object>();
            for (int i = 0; i < pairs.Length; i += 2) dic[(string)pairs[i]] = pairs[i + 1];
            return dic;
        }

        /// <summary>
        /// Stage 1 of the normal quest (defeat the enemies, limitTime seconds): the player rides
        /// "Vehicle" with one "Beast" in the party; the stage's "Rock" summons one "Enemy".
        /// </summary>
        void StartBattle(float limitTime)
        {
            PlayerLoop.Initialize(AppContext.BaseDirectory, Path.Combine(Path.GetTempPath(), "battle-tests-" + Guid.NewGuid().ToString("N")));
            PlayerLoop.Paced = false;
            PlayerData.Destroy();
            Application.RegisterLogCallback((message, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(message + "\n" + stack); });

            // The game's systems, as the scene "Main" holds them.
            var gameSystem = Object.Instantiate(Resources.Load<GameSystem>("Prefabs/System/GameSystem"));
            Object.Instantiate(Resources.Load<AudioManager>("Prefabs/System/AudioManager")).transform.SetParent(gameSystem.transform);
            foreach (Type type in new[] { typeof(ResourceLoader), typeof(AtlasManager), typeof(FadeManager), typeof(BackplateManager), typeof(CameraManager), typeof(ScreenShakeManager), typeof(UnitParametersManager), typeof(BattleStageInfoManager) })
            {
                Object.Instantiate(Resources.Load("Prefabs/System/" + type.Name, type));
            }
            PlayerLoop.RunFrame();

            var mst = new Dictionary<string, object>();
            mst["UnitMaster"] = Table("unit_master_id,name,unit_type,weapon_type,attack_span_wait_type",
                Row(1L, "Hero", (long)UnitClassType.Hero, 1L, 1L), Row(2L, "Vehicle", (long)UnitClassType.Vehicle, 1L, 1L),
                Row(3L, "Beast", (long)UnitClassType.SummonBeast, 1L, 1L), Row(4L, "Rock", (long)UnitClassType.SummonRock, 1L, 1L),
                Row(5L, "Enemy", (long)UnitClassType.SummonBeast, 1L, 1L));
            mst["UnitRarityMaster"] = Table("unit_rarity_id,unit_master_id,rarity,max_hp,attack,summon_cost,move_speed,summon_interval",
                Row(1L, 1L, 1L, 100L, 10L, 0L, 1.0, 1.0), Row(2L, 2L, 1L, 100L, 10L, 0L, 1.0, 1.0), Row(3L, 3L, 1L, 50L, 30L, 3L, 60.0, 1.0),
                Row(4L, 4L, 1L, 100L, 0L, 0L, 0.0, 1.0), Row(5L, 5L, 1L, 20L, 5L, 3L, 60.0, 1.0));
            mst["HeroLevelMagnificationMaster"] = Table("unit_master_id,level,max_hp_mag,attack_mag,recover_mag", Row(1L, 1L, 1.0, 1.0, 1.0), Row(4L, 1L, 1.0, 1.0, 1.0));
            mst["VehicleLevelMagnificationMaster"] = Table("unit_master_id,level,max_hp_mag,attack_mag,move_speed_mag", Row(2L, 1L, 1.0, 1.0, 1.0));
            mst["BeastLevelMaxHPMagnificationMaster"] = Table("level,r1", Row(1L, 1.0));
            mst["BeastLevelAttackMagnificationMaster"] = Table("level,r1", Row(1L, 1.0));
            mst["QuestMapMaster"] = Table("map_id,name", Row(1L, "Map1"));
            mst["QuestStageMaster"] = Table("stage_id,name,bg_prefab_name,limit_time,quest_type,map_type,mission_type",
                Row(1L, "Stage1", "Stage1", (double)limitTime, (long)QuestType.NormalQuest, 1L, (long)BattleStageSceneMissionType.MissionDefeatEnemies));
            mst["QuestStageInfoMaster"] = Table("stage_info_id,stage_id,spawn_no,level,rarity,unit_prefab_name,spawn_interval",
                Row(1L, 1L, 0L, 1L, 1L, "Rock", 0.0), Row(2L, 1L, 1L, 1L, 1L, "Enemy", 1.0));
            for (var load = PlayerData.Instance.GetMasterDataManager().MasterDataLoad(mst); load.MoveNext();) { }

            // The player block of the server's reply, then the choice made before the battle.
            PlayerData.Instance.UpdatePlayer(Json(
                "stage_info", Json("quest", Json("n", Row(1L), "s", Row())),
                "teddy", Json("master_id", 1L, "hpLevel", 1L, "attackLevel", 1L, "defenseLevel", 1L, "criticalLevel", 1L, "hpRecoveryLevel", 1L),
                "vehicle", Row(Json("master_id", 2L, "hpLevel", 1L, "attackLevel", 1L, "moveSpeedLevel", 1L)),
                "summon", Row(Json("master_id", 3L, "serial_id", 11L, "rarity", 1L, "level", 1L)),
                "platoon", Row(Json("questType", (long)QuestType.NormalQuest, "vehicleMasterID", 2L, "summonSerialID", Row(11L)))));
            PlayerData.Instance.GetTemporaryVariables().SetSelectedQuestType(QuestType.NormalQuest);
            PlayerData.Instance.GetTemporaryVariables().SetSelectedStageID(1);
            PlayerData.Instance.GetTemporaryVariables().SetQuestStartResult(new NetworkHelper.QuestStart.Result());

            // What the art gives: units, the stage background, the battle UI and effects.
            UnitPrefab("Vehicle", UnitType.SummonerUnit);
            UnitPrefab("Rock", UnitType.SummonerUnit);
            UnitPrefab("Beast", UnitType.BattleUnit);
            UnitPrefab("Enemy", UnitType.BattleUnit);
            Transform background = Resources.Load<BattleStageBackground>("Prefabs/Background/Stage1").transform;
            background.Find("m_PlayerSummonerStartTransform").localPosition = new Vector3(-400f, 0f, 0f);
            background.Find("m_EnemySummonerStartTransform").localPosition = new Vector3(400f, 0f, 0f);
            Resources.Load<BattleStageTimeLeftBehaivour>("Prefabs/UI/TopUI_Set_1");
            Resources.Load<BattleStageCoinBehaivour>("Prefabs/UI/TopUI_Set_1");
            Resources.Load<BattleStageSceneTreasureChestBehaivour>("Prefabs/UI/TopUI_Set_1");
            Slots(Resources.Load<UnitFactoryController>("Prefabs/UI/BottomUIPlayerControllers"), 5);
            Resources.Load<PlayerSkillController>("Prefabs/UI/BottomUIPlayerControllers");
            Resources.Load<PlayerAutoContorlUI>("Prefabs/UI/BottomUIPlayerControllers");
            Resources.Load<PlayerContorlUI>("Prefabs/UI/BottomUIPlayerControllers");
            NoUnits(Resources.Load<GameObject>("Prefabs/UI/BottomUIPlayerControllers"));
            Resources.Load<BattleStagePauseBehaivour>("Prefabs/UI/PauseUI");
            foreach (string effect in new[] { "Effect_mission_defeat_enemies", "Effect_win_stage_clear", "Effect_gameover", "Effect_time_up", "Effect_damage" })
            {
                Resources.Load<EffectBehaviour>("Prefabs/Effects/" + effect);
            }
            Resources.Load<SpriteNumberControl>("Prefabs/Effects/Effect_damage");

            // The scene prefab as saved: its canvases, no units, the result screen hidden.
            GameObject scenePrefab = Resources.Load<GameObject>("Prefabs/Scenes/BattleStageScene");
            NoUnits(scenePrefab);
            foreach (string canvas in new[] { "m_UnitCanvas", "m_BackgroundCanvas", "m_ScreenEffectCanvas", "m_HP_GaugeCanvas", "m_NumberEffectCanvas", "m_UI_Canvas", "m_FrontUI_Canvas", "m_NotImageEffectCanvas" })
            {
                var go = new GameObject(canvas);
                go.transform.SetParent(scenePrefab.transform);
                go.AddComponent<UnityEngine.UI.CanvasScaler>();
                Set(scenePrefab.GetComponent<BattleStageScene>(), "m_CanvasControlData." + canvas, go.AddComponent<Canvas>());
            }
            scenePrefab.GetComponentsInChildren<BattleStageResultBehaviour>(true)[0].gameObject.SetActive(false);
            Object.Instantiate(scenePrefab);
        }

        /// <summary>A unit prefab holds UnitInformation; its saved status type picks the unit's control script.</summary>
        static void UnitPrefab(string name, UnitType type)
        {
            Set(Resources.Load<UnitInformation>("Prefabs/Unit/" + name), "m_UnitStatus.m_UnitType", type);
        }

        /// <summary>Units are spawned at run time: a saved scene or UI prefab holds no unit and no reference to one.</summary>
        static void NoUnits(GameObject prefab)
        {
            foreach (UnitBase unit in prefab.GetComponentsInChildren<UnitBase>(true)) unit.transform.SetParent(null);
            foreach (MonoBehaviour c in prefab.GetComponentsInChildren<MonoBehaviour>(true))
                for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Fields))
                        if (typeof(UnitBase).IsAssignableFrom(f.FieldType)) f.SetValue(c, null);
        }

        /// <summary>The saved UI's per-slot lists (buttons, gauges, icons): n objects each.</summary>
        static void Slots(MonoBehaviour c, int n)
        {
            foreach (FieldInfo f in c.GetType().GetFields(Fields))
            {
                var list = f.GetValue(c) as System.Collections.IList;
                if (list == null || !f.FieldType.IsGenericType) continue;
                Type item = f.FieldType.GetGenericArguments()[0];
                if (item != typeof(GameObject) && !typeof(Component).IsAssignableFrom(item)) continue;
                for (int i = 0; i < n; i++)
                {
                    var slot = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/" + item.Name));
                    slot.transform.SetParent(c.transform);
                    list.Add(item == typeof(GameObject) ? (object)slot : slot.GetComponent(item));
                }
            }
        }

        /// <summary>Sets a saved field by path ("a.b").</summary>
        static void Set(object target, string path, object value)
        {
            string[] names = path.Split('.');
            for (int i = 0; i < names.Length; i++)
            {
                FieldInfo field = null;
                for (Type t = target.GetType(); field == null; t = t.BaseType) field = t.GetField(names[i], Fields);
                if (i == names.Length - 1) field.SetValue(target, value);
                else target = field.GetValue(target);
            }
        }

        static BattleStageScene Scene { get { return BattleStageScene.BattleStageSceneInstance; } }

        static BattleStageJudgmentBehaviour Judgment { get { return BattleStageJudgmentBehaviour.Instance; } }

        /// <summary>The unit the stage's summoner has summoned.</summary>
        static BattleUnit EnemyUnit
        {
            get
            {
                SummonerUnit summoner = Scene.EnemySummonerUnit;
                return summoner != null && summoner.SummonedBattleUnitList.Count > 0 ? summoner.SummonedBattleUnitList[0] : null;
            }
        }

        /// <summary>Runs frames until the condition holds, for at most a minute of game time.</summary>
        static void RunUntil(Func<bool> condition)
        {
            for (int i = 0; i < 3600 && !condition(); i++) PlayerLoop.RunFrame();
            Assert.True(condition());
        }

        /// <summary>A hit as an attack effect deals it, more than the target can take.</summary>
        static void LethalHit(BattleUnit attacker, BattleUnit target)
        {
            Assert.Equal(HitJudgmentType.Damage, attacker.Impact(target, ImpactType.Sword, AbnormalStateType.None, CalculationType.FixingDamage, 100000, 1f, 0f, 0f, 0f, CalculationType.None, 0f));
        }

        /// <summary>A normal attack's hit, with the same rolls (critical or not) each time: the HP it takes.</summary>
        static int NormalHit(BattleUnit attacker, BattleUnit target)
        {
            UnityEngine.Random.seed = 1;
            int hp = target.UnitStatus.HP;
            Assert.Equal(HitJudgmentType.Damage, attacker.Impact(target, ImpactType.Sword, AbnormalStateType.None, CalculationType.NormalDamage, 0, 1f, 0f, 0f, 0f, CalculationType.None, 0f));
            return hp - target.UnitStatus.HP;
        }

        [Fact]
        public void AnAttackBoostRaisesItsSidesHitsAndACriticalHealingHealsTheAttackerByTheSceneMainsValues()
        {
            // Advent "Roost Summit" from the start: its Beast003 (rarity 3) brings AttackBoostLv1 to the enemies' side.
            TheStart.BootToTitle().GoToMenu();
            Application.RegisterLogCallback((message, stack, type) => { if (type == LogType.Exception) errors.Add(message + "\n" + stack); });
            Assert.True(TheStart.RunUntil(() => TheStart.Scene is MenuScene && TheStart.Scene.gameObject.activeInHierarchy));
            QuestJobsTests.OpenQuest((MenuScene)TheStart.Scene, top => top.OnAdventClick());
            BattleStageScene battle = QuestJobsTests.StartBattle(QuestJobsTests.PrepareStage(2, 3));
            Func<BattleUnit> boosted = () => battle.EnemySummonerUnit.SummonedBattleUnitList.Find(u => u.UnitStatus.PassiveSkillType == PassiveSkillType.AttackBoostLv1);
            Assert.True(TheStart.RunUntil(() => boosted() != null));

            // Its hit on the player's summoner, then the same hit with no boost on its side.
            int withBoost = NormalHit(boosted(), battle.PlayerSummonerUnit);
            battle.GetPassiveSkillTeamOrganizedData().GetSelectPassiveSkillTypeTeamList(Friend_or_Foe.Enemy).Remove(PassiveSkillType.AttackBoostLv1);
            int without = NormalHit(boosted(), battle.PlayerSummonerUnit);
            Assert.True(without > 1);
            Assert.True(withBoost > without, withBoost + " with the boost, " + without + " without");

            // A critical-healing passive: a critical normal hit heals the attacker by the scene Main's share (0.1) of it.
            BattleUnit attacker = boosted();
            attacker.UnitStatus.PassiveSkillType = PassiveSkillType.CriticalHealingLv1;
            Set(attacker.UnitStatus, "m_CP", 100f); // every roll is a critical
            attacker.UnitStatus.HP = 1;
            int damage = NormalHit(attacker, battle.PlayerSummonerUnit);
            Assert.Equal(1 + (int)(damage * 0.1f), attacker.UnitStatus.HP);
            Assert.Empty(errors);
        }

        [Fact]
        public void ClearWhenTheStagesEnemiesAreGone()
        {
            StartBattle(60f);
            RunUntil(() => Scene.IsSelectStatus(BattleStageSceneStatus.Play));
            UnitFactoryController.Instance.SummonsButton(0);
            BattleUnit beast = UnitFactoryController.Instance.UnitInfoList[0].SummonedUnit;
            Assert.Equal(Friend_or_Foe.Player, beast.Friend_or_Foe);

            // The summoned unit and the stage's unit walk to each other until they fight.
            RunUntil(() => EnemyUnit != null && EnemyUnit.UnitActionType == UnitActionType.Attack && beast.UnitActionType == UnitActionType.Attack);
            Assert.InRange(beast.transform.localPosition.x, -300f, 300f);
            LethalHit(beast, EnemyUnit);

            RunUntil(() => Judgment.ResultState != BattleStageResultState.None);
            Assert.Equal(BattleStageResultState.Clear, Judgment.ResultState);
            Assert.Equal(JudgmentType.Clear, Judgment.JudgmentType);
            Assert.Empty(errors);
        }

        [Fact]
        public void SummonerHpEmptyWhenTheSummonerFalls()
        {
            StartBattle(60f);
            // Nothing stops the stage's unit on its way to the player's summoner.
            RunUntil(() => EnemyUnit != null && EnemyUnit.UnitActionType == UnitActionType.Attack);
            LethalHit(EnemyUnit, Scene.PlayerSummonerUnit);

            RunUntil(() => Judgment.ResultState != BattleStageResultState.None);
            Assert.Equal(BattleStageResultState.SummonerHpEmpty, Judgment.ResultState);
            Assert.Equal(UnitActionType.Die, Scene.PlayerSummonerUnit.UnitActionType);
            Assert.False(Scene.IsSelectStatus(BattleStageSceneStatus.Play));
            Assert.Empty(errors);
        }

        [Fact]
        public void TimeupWhenTheLimitTimeRunsOut()
        {
            StartBattle(3f);
            RunUntil(() => Judgment.ResultState != BattleStageResultState.None);
            Assert.Equal(BattleStageResultState.Timeup, Judgment.ResultState);
            Assert.Equal(0f, Scene.TimeLeft);
            Assert.NotEqual(UnitActionType.Die, Scene.PlayerSummonerUnit.UnitActionType);
            Assert.False(Scene.IsSelectStatus(BattleStageSceneStatus.Play));
            Assert.Empty(errors);
        }
    }
}
