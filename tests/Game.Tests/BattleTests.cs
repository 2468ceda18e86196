using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

public class BattleTests
{
    static List<object> L(params object[] items) { return new List<object>(items); }

    static Dictionary<string, object> Table(string keys, params List<object>[] rows)
    {
        return new Dictionary<string, object>
        {
            { MasterTable.KEY_NAME, L(keys.Split(',')) },
            { MasterTable.VALUE_NAME, new List<object>(rows) },
        };
    }

    static readonly List<string> Logs = new List<string>();

    static void Setup(float limitTime)
    {
        PlayerLoop.Initialize(AppContext.BaseDirectory, Path.Combine(Path.GetTempPath(), "battle-tests"));
        PlayerLoop.Paced = false;
        Logs.Clear();
        Application.RegisterLogCallback((c, s, t) => { if (t == LogType.Exception || t == LogType.Error) Logs.Add(c + "\n" + s); });

        // The game's systems, as the scene "Main" holds them.
        var gameSystem = Object.Instantiate(Resources.Load<GameSystem>("Prefabs/System/GameSystem"));
        Object.Instantiate(Resources.Load<AudioManager>("Prefabs/System/AudioManager")).transform.SetParent(gameSystem.transform);
        foreach (Type type in new[] { typeof(ResourceLoader), typeof(AtlasManager), typeof(FadeManager), typeof(BackplateManager), typeof(CameraManager), typeof(ScreenShakeManager), typeof(UnitParametersManager), typeof(BattleStageInfoManager), typeof(SystemUICanvasManager) })
        {
            Object.Instantiate(Resources.Load("Prefabs/System/" + type.Name, type));
        }
        PlayerLoop.RunFrame();

        var mst = new Dictionary<string, object>();
        mst["UnitMaster"] = Table("unit_master_id,name,text_id,unit_type,weapon_type,defense_type,race_type,attack_span_wait_type",
            L(1L, "Hero", 0L, 1L, 1L, 0L, 0L, 1L),
            L(2L, "Vehicle", 0L, 2L, 1L, 0L, 0L, 1L),
            L(3L, "Beast", 0L, 5L, 1L, 0L, 0L, 1L),
            L(4L, "Rock", 0L, 4L, 1L, 0L, 0L, 1L),
            L(5L, "Enemy", 0L, 5L, 1L, 0L, 0L, 1L));
        mst["UnitRarityMaster"] = Table("unit_rarity_id,unit_master_id,rarity,max_hp,attack,defense,summon_cost,recovery,critical,move_speed,summon_interval",
            L(1L, 1L, 1L, 100L, 10L, 0L, 0L, 1L, 0.0, 1.0, 1.0),
            L(2L, 2L, 1L, 100L, 10L, 0L, 0L, 0L, 0.0, 1.0, 1.0),
            L(3L, 3L, 1L, 50L, 30L, 0L, 3L, 0L, 0.0, 60.0, 1.0),
            L(4L, 4L, 1L, 100L, 0L, 0L, 0L, 0L, 0.0, 0.0, 1.0),
            L(5L, 5L, 1L, 20L, 5L, 0L, 10L, 0L, 0.0, 60.0, 1.0));
        mst["HeroLevelMagnificationMaster"] = Table("unit_master_id,level,cost,max_hp_mag,attack_mag,recover_mag",
            L(1L, 1L, 0L, 1.0, 1.0, 1.0), L(4L, 1L, 0L, 1.0, 1.0, 1.0));
        mst["VehicleLevelMagnificationMaster"] = Table("unit_master_id,level,cost,max_hp_mag,attack_mag,move_speed_mag",
            L(2L, 1L, 0L, 1.0, 1.0, 1.0));
        mst["BeastLevelMaxHPMagnificationMaster"] = Table("level,r1,r2,r3,r4,r5,r6", L(1L, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0));
        mst["BeastLevelAttackMagnificationMaster"] = Table("level,r1,r2,r3,r4,r5,r6", L(1L, 1.0, 1.0, 1.0, 1.0, 1.0, 1.0));
        mst["QuestMapMaster"] = Table("map_id,text_id,name", L(1L, 0L, "Map1"));
        mst["QuestStageMaster"] = Table("stage_id,name,bg_prefab_name,limit_time,quest_type,map_type,map_internal_id,mission_type",
            L(1L, "Stage1", "Stage1", (double)limitTime, 1L, 1L, 0L, (long)BattleStageSceneMissionType.MissionDefeatEnemies));
        mst["QuestStageInfoMaster"] = Table("stage_info_id,stage_id,spawn_no,level,rarity,unit_prefab_name,spawn_interval,spawn_x,spawn_y,is_boss",
            L(1L, 1L, 0L, 1L, 1L, "Rock", 0.0, 0.0, 0.0, false),
            L(2L, 1L, 1L, 1L, 1L, "Enemy", 1.0, 0.0, 0.0, false));
        IEnumerator_Run(PlayerData.Instance.GetMasterDataManager().MasterDataLoad(mst));

        PlayerData.Instance.GetUserUnitManager().Update(new Dictionary<string, object>
        {
            { "teddy", new Dictionary<string, object> { { "master_id", 1L }, { "hpLevel", 1L }, { "attackLevel", 1L }, { "defenseLevel", 1L }, { "criticalLevel", 1L }, { "hpRecoveryLevel", 1L } } },
            { "vehicle", L(new Dictionary<string, object> { { "master_id", 2L }, { "hpLevel", 1L }, { "attackLevel", 1L }, { "moveSpeedLevel", 1L } }) },
            { "summon", L(new Dictionary<string, object> { { "master_id", 3L }, { "serial_id", 11L }, { "rarity", 1L }, { "level", 1L }, { "limitbreak_count", 0L } }) },
            { "platoon", L(new Dictionary<string, object> { { "questType", 1L }, { "vehicleMasterID", 2L }, { "summonSerialID", L(11L) } }) },
        });
        PlayerData.Instance.UpdatePlayer(new Dictionary<string, object>
        {
            { "stage_info", new Dictionary<string, object> { { "quest", new Dictionary<string, object> { { "n", L(1L) }, { "s", L() } } } } },
        });
        PlayerData.Instance.GetTemporaryVariables().SetSelectedQuestType(QuestType.NormalQuest);
        PlayerData.Instance.GetTemporaryVariables().SetSelectedStageID(1);
        PlayerData.Instance.GetTemporaryVariables().SetQuestStartResult(new NetworkHelper.QuestStart.Result());

        // What art would give: unit prefabs and the stage background.
        UnitPrefab("Vehicle", UnitType.SummonerUnit);
        UnitPrefab("Rock", UnitType.SummonerUnit);
        UnitPrefab("Beast", UnitType.BattleUnit);
        UnitPrefab("Enemy", UnitType.BattleUnit);
        var background = Resources.Load<BattleStageBackground>("Prefabs/Background/Stage1").transform;
        background.Find("m_PlayerSummonerStartTransform").localPosition = new Vector3(-400f, 0f, 0f);
        background.Find("m_EnemySummonerStartTransform").localPosition = new Vector3(400f, 0f, 0f);
        background.Find("m_UnitLeftMoveLimit").localPosition = new Vector3(-500f, 0f, 0f);
        background.Find("m_UnitRightMoveLimit").localPosition = new Vector3(500f, 0f, 0f);
        foreach (string effect in new[] { "Effect_mission_defeat_enemies", "Effect_win_stage_clear", "Effect_gameover", "Effect_time_up", "Effect_damage" })
            Resources.Load<EffectBehaviour>("Prefabs/Effects/" + effect);
        Resources.Load<SpriteNumberControl>("Prefabs/Effects/Effect_damage");
        Resources.Load<BattleStageTimeLeftBehaivour>("Prefabs/UI/TopUI_Set_1");
        Resources.Load<BattleStageCoinBehaivour>("Prefabs/UI/TopUI_Set_1");
        Resources.Load<BattleStageSceneTreasureChestBehaivour>("Prefabs/UI/TopUI_Set_1");
        Resources.Load<UnitFactoryController>("Prefabs/UI/BottomUIPlayerControllers");
        Resources.Load<PlayerSkillController>("Prefabs/UI/BottomUIPlayerControllers");
        Resources.Load<PlayerAutoContorlUI>("Prefabs/UI/BottomUIPlayerControllers");
        Resources.Load<PlayerContorlUI>("Prefabs/UI/BottomUIPlayerControllers");
        Resources.Load<BattleStagePauseBehaivour>("Prefabs/UI/PauseUI");
        Slots(Resources.Load<UnitFactoryController>("Prefabs/UI/BottomUIPlayerControllers"), 5);

        PlayerLoop.RunFrame();
        // The saved scene holds no boss unit: that field is set when the boss spawns.
        var scenePrefab = Resources.Load<GameObject>("Prefabs/Scenes/BattleStageScene");
        var scene = scenePrefab.GetComponent<BattleStageScene>();
        NoUnits(scenePrefab);
        NoUnits(Resources.Load<GameObject>("Prefabs/UI/BottomUIPlayerControllers"));
        foreach (string canvas in new[] { "m_UnitCanvas", "m_BackgroundCanvas", "m_ScreenEffectCanvas", "m_HP_GaugeCanvas", "m_NumberEffectCanvas", "m_UI_Canvas", "m_FrontUI_Canvas", "m_NotImageEffectCanvas" })
        {
            var go = new GameObject(canvas);
            go.transform.SetParent(scenePrefab.transform);
            go.AddComponent<UnityEngine.UI.CanvasScaler>();
            Set(scene, "m_CanvasControlData." + canvas, go.AddComponent<Canvas>());
        }
        // The result screen is saved hidden; the judgement shows it.
        scenePrefab.GetComponentInChildren<BattleStageResultBehaviour>().gameObject.SetActive(false);
        UnityEngine.Object.Instantiate(scenePrefab);
    }

    /// <summary>A unit prefab holds UnitInformation, whose saved status type picks the unit's control script.</summary>
    static void UnitPrefab(string name, UnitType type)
    {
        Set(Resources.Load<UnitInformation>("Prefabs/Unit/" + name), "m_UnitStatus.m_UnitType", type);
    }

    /// <summary>Units are spawned at run time: a saved scene or UI prefab holds no unit and no reference to one.</summary>
    static void NoUnits(GameObject prefab)
    {
        foreach (var unit in prefab.GetComponentsInChildren<UnitBase>(true)) unit.transform.SetParent(null);
        foreach (var c in prefab.GetComponentsInChildren<MonoBehaviour>(true))
            for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if (typeof(UnitBase).IsAssignableFrom(f.FieldType)) f.SetValue(c, null);
    }

    /// <summary>The saved UI's per-slot lists (buttons, gauges, icons): n child objects each.</summary>
    static void Slots(MonoBehaviour c, int n)
    {
        foreach (var f in c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
        {
            var list = f.GetValue(c) as System.Collections.IList;
            if (list == null || !f.FieldType.IsGenericType) continue;
            Type item = f.FieldType.GetGenericArguments()[0];
            if (item != typeof(GameObject) && !typeof(Component).IsAssignableFrom(item)) continue;
            for (int i = 0; i < n; i++)
            {
                var slot = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/" + item.Name));
                slot.transform.SetParent(c.transform);
                list.Add(item == typeof(GameObject) ? (object)slot : slot.GetComponent(item) ?? slot.transform);
            }
        }
    }

    /// <summary>Sets a serialized field by path ("a.b"), as the saved prefab holds it.</summary>
    static void Set(object target, string path, object value)
    {
        const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
        string[] names = path.Split('.');
        for (int i = 0; i < names.Length - 1; i++) target = Field(target.GetType(), names[i]).GetValue(target);
        Field(target.GetType(), names[names.Length - 1]).SetValue(target, value);
    }

    static System.Reflection.FieldInfo Field(Type type, string name)
    {
        const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
        for (; type != null; type = type.BaseType)
        {
            var f = type.GetField(name, flags);
            if (f != null) return f;
        }
        throw new MissingFieldException(name);
    }

    static void IEnumerator_Run(System.Collections.IEnumerator e) { while (e.MoveNext()) { } }

    static BattleStageScene Scene { get { return BattleStageScene.BattleStageSceneInstance; } }

    static BattleStageJudgmentBehaviour Judgment { get { return BattleStageJudgmentBehaviour.Instance; } }

    /// <summary>Runs frames until the condition holds (at most a minute of game time).</summary>
    static void RunUntil(Func<bool> condition)
    {
        for (int i = 0; i < 3600 && !condition(); i++) PlayerLoop.RunFrame();
        var s = Scene;
        string line = s.BattleStageSceneStatus + " t=" + s.TimeLeft + " " + Judgment.JudgmentType + "/" + Judgment.ResultState + " enemies=" + BattleUnit.EnemyBattleUnitList.Count + " players=" + BattleUnit.PlayerBattleUnitList.Count;
        foreach (var u in Object.FindObjectsOfType<UnitBase>()) line += " | " + u.name + " " + u.transform.localPosition.x + " hp=" + (u.UnitStatus != null ? u.UnitStatus.HP : -1) + " " + (u is BattleUnit ? ((BattleUnit)u).UnitActionType.ToString() : "") + " " + u.AnimationName;
        File.AppendAllText("/tmp/battle/run.log", line + "\n" + string.Join("\n", Logs) + "\n");
        Assert.True(condition());
    }

    /// <summary>The unit the stage's summoner spawned.</summary>
    static BattleUnit EnemyUnit
    {
        get { var summoner = Scene.EnemySummonerUnit; return summoner != null && summoner.SummonedBattleUnitList.Count > 0 ? summoner.SummonedBattleUnitList[0] : null; }
    }

    /// <summary>A hit as an attack effect deals it, enough to fell the target.</summary>
    static void LethalHit(BattleUnit attacker, BattleUnit target)
    {
        var r = attacker.Impact(target, ImpactType.Sword, AbnormalStateType.None, CalculationType.FixingDamage, 100000, 1f, 0f, 0f, 0f, CalculationType.None, 0f);
        File.AppendAllText("/tmp/battle/hit.log", r + " " + target.name + " hp=" + target.UnitStatus.HP + " " + target.UnitActionType + " enemies=" + BattleUnit.EnemyBattleUnitList.Count + "\n");
    }

    [Fact]
    public void ClearWhenTheStagesEnemiesAreGone()
    {
        Setup(60f);
        RunUntil(() => Scene.IsSelectStatus(BattleStageSceneStatus.Play));
        UnitFactoryController.Instance.SummonsButton(0);
        BattleUnit beast = UnitFactoryController.Instance.UnitInfoList[0].SummonedUnit;
        Assert.NotNull(beast);
        // The summoned unit and the stage's unit walk to each other and fight.
        RunUntil(() => EnemyUnit != null && EnemyUnit.UnitActionType == UnitActionType.Attack && beast.UnitActionType == UnitActionType.Attack);
        Assert.True(beast.transform.localPosition.x > -400f);
        LethalHit(beast, EnemyUnit);
        RunUntil(() => Judgment.ResultState != BattleStageResultState.None);
        Assert.Equal(BattleStageResultState.Clear, Judgment.ResultState);
        Assert.Equal(JudgmentType.Clear, Judgment.JudgmentType);
        Assert.Empty(Logs);
    }

    [Fact]
    public void SummonerHpEmptyWhenTheSummonerFalls()
    {
        Setup(60f);
        RunUntil(() => EnemyUnit != null && EnemyUnit.UnitActionType == UnitActionType.Attack);
        LethalHit(EnemyUnit, Scene.PlayerSummonerUnit);
        RunUntil(() => Judgment.ResultState != BattleStageResultState.None);
        Assert.Equal(BattleStageResultState.SummonerHpEmpty, Judgment.ResultState);
        Assert.Equal(UnitActionType.Die, Scene.PlayerSummonerUnit.UnitActionType);
        Assert.Empty(Logs);
    }

    [Fact]
    public void TimeupWhenTheLimitTimeRunsOut()
    {
        Setup(3f);
        RunUntil(() => Judgment.ResultState != BattleStageResultState.None);
        Assert.Equal(BattleStageResultState.Timeup, Judgment.ResultState);
        Assert.Equal(0f, Scene.TimeLeft);
        Assert.Empty(Logs);
    }
}
