/*
 * Holds one unit's identity and its computed battle parameters. Each CreateInstance overload turns
 * its source (server user data, a base record, a quest or tutorial spawn row, or another
 * container) into a master record plus a UnitBaseRecord. It then goes through Initialize to
 * InitializeEx, which looks up the parameter row for that rarity and level and builds a fresh
 * UnitStatus. Every overload except the copy overload returns null when that lookup fails.
 * GetPassiveSkill and GetActiveSkill later read the skill IDs stored in UnitStatus to fetch
 * localised names and descriptions from the master tables.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class UnitContainer
{
    // スペシャルサマナーID(問題ない生産分は0)
    private UInt64 m_SerialID = 0;
    // 限界突破回数
    private int m_LimitBreakCount = 0;

    // マスターテーブル
    private MasterUnitRecord m_MasterUnitRecord = null;
    // 基本テーブル
    private UnitBaseRecord m_UnitBaseRecord = null;
    // レベルによって変化するユニットパラメータテーブル
    private UnitStatus m_UnitStatus = null;

    // スポーン間隔時間
    private float m_SpawnInterval = 0.0f;
    // スポーン発生座標
    private Vector2 m_SpawnPosition = Vector2.zero;

    #region プロパティ

    // シリアルIDへのアクセス用プロパティ
    public UInt64 SerialID
    {
        get { return m_SerialID; }
    }

    // 限界突破回数へのアクセス用プロパティ
    public int LimitBreakCount{
        get{ return m_LimitBreakCount; }
    }

    // マスターレコードへのアクセス用プロパティ
    public MasterUnitRecord MasterUnitRecord{
        get{ return m_MasterUnitRecord; }
        set{ m_MasterUnitRecord = value; }
    }

    // 基本テーブルへのアクセス用プロパティ
    public UnitBaseRecord UnitBaseRecord{
        get{ return m_UnitBaseRecord; }
        set{ m_UnitBaseRecord = value; }
    }

    // ユニットステータスへのアクセス用プロパティ
    public UnitStatus UnitStatus{
        get{ return m_UnitStatus; }
    }

    // スポーン間隔時間取得へのアクセス用プロパティ
    public float SpawnInterval{
        get{ return m_SpawnInterval; }
    }

    // スポーン発生座標取得へのアクセス用プロパティ
    public Vector2 SpawnPosition{
        get{ return (m_SpawnPosition); }
    }

    // マスターID
    public int ID { 
        // Reads through m_MasterUnitRecord, which stays null until initialisation succeeds or the
        // setter is used.
        get { return m_MasterUnitRecord.unit_master_id; } 
    }

    // 有効なスペシャルサマナーIDが設定されているか
    public bool ValidSerial{
        // 0 is the default serial for every overload that does not receive one, so it reads as
        // having no serial.
        get{ return (0 != m_SerialID); }
    }

    /// <summary>
    /// Debug text listing the ID, the serial and the main status values; it reads through
    /// UnitStatus, so the container must be initialised.
    /// </summary>
    public string __dump__{
        get{
            StringBuilder build = new StringBuilder();
            build.AppendLine("UnitContainer::__dump__");
            build.AppendLine("---+ID:" + this.ID);
            build.AppendLine("---+SerialID:" + this.SerialID);

            build.AppendLine("---+UnitStatus");
            build.AppendLine("---+---+Level:" + this.UnitStatus.Level);
            build.AppendLine("---+---+AP:" + this.UnitStatus.AP);
            build.AppendLine("---+---+DP:" + this.UnitStatus.DP);
            build.AppendLine("---+---+HP:" + this.UnitStatus.HP);
            build.AppendLine("---+---+CP:" + this.UnitStatus.CP);

            return build.ToString();
        }
    }

    public UnitClassType UnitClassType{
        // Forwards the class type stored in UnitStatus, which InitializeEx copies from the master
        // record.
        get{ return UnitStatus.UnitClassType; }
    }

    #endregion // プロパティ

    #region インスタンス生成メソッド群

    /// <summary>
    /// マスター指定でのインスタンス生成メソッド
    /// </summary>
    static public UnitContainer CreateInstance(UInt64 serialId, int limitbreak_count, UnitType unit_type, MasterUnitRecord master, UnitBaseRecord unit){
        UnitContainer instance = new UnitContainer();
        // Initialize returns false when no parameters exist for the master or for the rarity and
        // level; the partly built instance is dropped and null is returned.
        if(false == instance.Initialize(serialId, limitbreak_count, unit_type, master, unit)){
            return null;
        }
        return instance;
    }

    /// <summary>
    /// ユニット基本テーブル指定でのインスタンス生成メソッド
    /// </summary>
    static public UnitContainer CreateInstance(UnitBaseRecord _record){
        UnitContainer instance = new UnitContainer();
        // Serial and limit break are 0 and the type is None, so InitializeEx picks the type from
        // the unit's class; the master record is found by the record's prefab name.
        if(false == instance.Initialize(0, 0, UnitType.None,
                                        PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable().FindByName(_record._UnitPrefabName),
                                        _record)){
            return null;
        }
        return instance;
    }

    /// <summary>
    /// クエストステージスポーン情報レコード指定でのインスタンス生成メソッド
    /// </summary>
    static public UnitContainer CreateInstance(MasterQuestStageInfoRecord masterQuestStageInfoRecord){
        Debug.Log("ステージスポーン情報 No." + masterQuestStageInfoRecord.spawn_no
                  + " Interval:" + masterQuestStageInfoRecord.spawn_interval
                  + " UnitName:" + masterQuestStageInfoRecord.unit_prefab_name
                  + " Level:"    + masterQuestStageInfoRecord.level
                  + " Rarity:"   + masterQuestStageInfoRecord.rarity + " を生成します...");

        // Builds a plain base record with no per-stat levels, so the stats come from the single
        // row for this level and rarity even if the class resolves to a summoner type.
        UnitBaseRecord record = new UnitBaseRecord(masterQuestStageInfoRecord.unit_prefab_name,
                                                   masterQuestStageInfoRecord.level,
                                                   masterQuestStageInfoRecord.rarity);

        UnitContainer instance = new UnitContainer();
        // Passes the spawn interval, the spawn position, the boss flag and the row's defense and
        // passive skill overrides; None in either override keeps the value from the parameter
        // table.
        if(false == instance.Initialize(0, 0, PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable().FindByName(record._UnitPrefabName),
                                        record, UnitType.None, 
                                        masterQuestStageInfoRecord.spawn_interval, 
                                        new Vector2(masterQuestStageInfoRecord.spawn_x, masterQuestStageInfoRecord.spawn_y),
                                        masterQuestStageInfoRecord.is_boss, 
                                        masterQuestStageInfoRecord.DefenseType,
                                        masterQuestStageInfoRecord.OverwritePassiveSkillType)){ 
            return null;
        }
        return instance;
    }

    /// <summary>
    /// チュートリアルステージスポーン情報レコード指定でのインスタンス生成メソッド
    /// </summary>
    static public UnitContainer CreateInstance(MasterTutorialPlatoonRecord masterTutorialPlatoonRecord){
        // Parameters are fetched here to get the unit name for the hero record, and a missing
        // entry returns null early; Initialize looks them up again through the master record.
        UnitParametersContainer unitParameters = UnitParametersManager.Instance.GetUnitParametersFromMasterID(masterTutorialPlatoonRecord.unit_master_id);
        if(null == unitParameters){
            Debug.LogWarning("-パラメータ取得に失敗");
            return null;
        }

        // The per-stat levels from the tutorial row let InitializeEx take each stat from its own
        // level row.
        UnitBaseRecord unitBase = new HeroUnitRecord(unitParameters.MasterUnitRecord.name,
                                                     masterTutorialPlatoonRecord.level, masterTutorialPlatoonRecord.rarity,
                                                     masterTutorialPlatoonRecord.hp_level, masterTutorialPlatoonRecord.attack_level,
                                                     masterTutorialPlatoonRecord.defense_level, masterTutorialPlatoonRecord.critical_level,
                                                     masterTutorialPlatoonRecord.move_speed_level, masterTutorialPlatoonRecord.recovery_level);

        UnitContainer instance = new UnitContainer();
        // The type is given as SummonerUnit, so InitializeEx uses the per-stat path and runs the
        // rarity check.
        if(false == instance.Initialize(0, 0, UnitType.SummonerUnit,
                                        PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable().FindByName(unitBase._UnitPrefabName),
                                        unitBase)){
            return null;
        }
        return instance;
    }

    static public UnitContainer CreateInstance(UnitContainer _instance)
    {
        if( _instance == null )
        {
            return null;
        }
        UnitContainer container = new UnitContainer();
        // Rebuilds through Initialize from the source's records and status values, so UnitStatus
        // is recomputed from the tables rather than shared with the source.
        container.Apply(_instance);
        return container;
    }

    #endregion // インスタンス生成メソッド群

    static public UnitContainer CreateInstance(user_json.summon summon)
    {
        UInt64 serialId = summon.serial_id;
        int lv = summon.level;
        int rarity = summon.rarity;
        int limitbreak_count = summon.limitbreak_count;

        // The server record supplies the master ID, level, rarity, serial and limit break count;
        // type None leaves the choice of type to the unit class.
        var master_unit = PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable().Find (summon.master_id);
        var base_unit = new UnitBaseRecord(master_unit.name, lv, rarity );
        return CreateInstance(serialId, limitbreak_count, UnitType.None, master_unit, base_unit);
    }

    static public UnitContainer CreateInstance(user_json.teddy teddy)
    {
        int hp_lv = teddy.hpLevel;
        int attack_lv = teddy.attackLevel;
        int deffence_lv = teddy.defenseLevel;
        int crit_lv = teddy.criticalLevel;
        int recover_lv = teddy.hpRecoveryLevel;

        var master_unit = PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable().Find (teddy.master_id);
        // Level, rarity and move-speed level are fixed at 1; HP, attack, defense, critical and
        // recovery come from the server levels.
        var hero_unit = new HeroUnitRecord(master_unit.name, 1, 1, hp_lv, attack_lv, deffence_lv,crit_lv,1,recover_lv);
        return CreateInstance(0 ,0, UnitType.SummonerUnit , master_unit, hero_unit);
    }

    static public UnitContainer CreateInstance(user_json.vehicle vehicle)
    {
        int hp_lv = vehicle.hpLevel;
        int attack_lv = vehicle.attackLevel;
        int movespeed_lv = vehicle.moveSpeedLevel;

        var master_unit = PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable().Find (vehicle.master_id);
        // Only HP, attack and move speed have server levels; defense, critical and recovery use
        // level 1, and level and rarity are also 1.
        var hero_unit = new HeroUnitRecord(master_unit.name, 1, 1, hp_lv, attack_lv, 1, 1, movespeed_lv, 1);

        return CreateInstance(0 ,0, UnitType.SummonerUnit , master_unit, hero_unit);
    }

    /// <summary>
    /// 自身へのインスタンスを元に更新
    /// </summary>
    /// <param name="src">コピー元インスタンスへの参照</param>
    public void Apply( UnitContainer src)
    {
        // Passes the source's resolved UnitType and its final defense and passive types, so the
        // recomputed copy keeps the same choices. It also keeps the same boss flag, spawn interval
        // and spawn position.
        Initialize(src.SerialID, src.LimitBreakCount, src.MasterUnitRecord, src.UnitBaseRecord,
                    src.UnitStatus.UnitType, src.SpawnInterval, src.SpawnPosition, src.UnitStatus.IsBoss, 
                   src.UnitStatus.DefenseType, src.UnitStatus.PassiveSkillType);
    }

    private bool InitializeEx(
                                UInt64         _serialId, 
                                int            _limitbreak_count,
                                UnitParametersContainer _paramContainer,
                                UnitBaseRecord _record, 
                                UnitType       _unitType,
                                float          spawnInterval,
                                Vector2        spawnPosition,
                                bool           isBoss,
                                DefenseType    overwriteDefenseType,
                                PassiveSkillType overwritePassiveSkillType)
    {
        // The type is resolved in a local copy, so the caller's _unitType is still available for
        // the rarity check below.
        UnitType unitType = _unitType;

        Debug.Log(
            string.Format(
                "<UnitContainerInitialize> " + 
                "serialid={0} " +
                "masterid={1} " +
                "name={2} " +
                "rarity={3} " +
                "level={4} " +
                "spawn_interval={5} " +
                "spawn_pos={6} " +
                "isboss={7} " +
                "ovrdeftype={8} " +
                "ovrpsvskill={9} ",
                _serialId, 
                _paramContainer.MasterUnitRecord.unit_master_id,
                _paramContainer.MasterUnitRecord.name,
                _record._Rarity,
                _record._Level,
                spawnInterval,
                spawnPosition.ToString(),
	            isBoss.ToString(),
                overwriteDefenseType.ToString(),
                overwritePassiveSkillType.ToString()
            )
        );

        // A None type is resolved from the class: hero, vehicle, magic circle and summon rock
        // become SummonerUnit, and every other class becomes BattleUnit. An explicit type is kept
        // as given.
        switch(unitType){
        case UnitType.None:
            switch(_paramContainer.MasterUnitRecord.UnitClassType){
            case UnitClassType.Hero:
            case UnitClassType.Vehicle:
            case UnitClassType.MagicCircle:
            case UnitClassType.SummonRock:
                unitType = UnitType.SummonerUnit;
                break;
            default:
                unitType = UnitType.BattleUnit;
                break;
            }
            break;
        default:
            break;
        }

        // Checks only an explicitly passed SummonerUnit, and only logs an error; initialisation
        // continues with the given rarity.
        if((_unitType == UnitType.SummonerUnit) && (1 < _record._Rarity)){
            Debug.LogError(string.Format("召喚士又は召喚獣ユニット[{0}]にレアリティ{1}が指定されました。",
                                         _paramContainer.MasterUnitRecord.name,
                                         _record._Rarity));
        }

        // The base row is chosen by rarity and level. For every unit it supplies the level, summon
        // cost and interval, skill IDs, skill intervals, and weapon, race and defense types; for
        // units without per-stat levels it also supplies all stats.
        UnitParametersRecord unitParamRecord = _paramContainer.getParametersRecord(_record._Rarity, _record._Level);
        if(null == unitParamRecord){
            Debug.LogWarning("Name:" + _record._UnitPrefabName + 
                             " Rarity:" + _record._Rarity +
                             " Level:" + _record._Level +
                             "のパラメータ取得に失敗");
            return false;
        };

        int           level         = unitParamRecord._Level;
        int           prm_rarity    = unitParamRecord._Rarity;
        float         moveSpeed     = unitParamRecord._MoveSpeed;
        int           HP            = unitParamRecord._MaxHP;
        int           attack        = unitParamRecord._Attack;
        int           defense       = unitParamRecord._Defense;
        float         critical      = unitParamRecord._Critical;
        int           recovery      = unitParamRecord._Recovery;
        int           summonCost    = unitParamRecord._SummonCost;
        float         summonInterval = unitParamRecord._SummonInterval;
        DefenseType   defenseType   = unitParamRecord._DefenseType;
        
        int           activeSkillID1 = unitParamRecord._ActiveSkillID1;
        int           activeSkillID2 = unitParamRecord._ActiveSkillID2;
        int           passiveSkillID = unitParamRecord._PassiveSkillID;

        PassiveSkillType passiveSkillType = unitParamRecord._PassiveSkillType;

        //-------------- 召喚士ユニットの場合は各項目のレベルに応じたパラメータを適用
        if(unitType == UnitType.SummonerUnit){
            // Only a HeroUnitRecord carries per-stat levels; a summoner built from a plain base
            // record keeps the stats from the base row.
            HeroUnitRecord unitRecord = _record as HeroUnitRecord;
            if(null != unitRecord){
                Debug.Log(
                    string.Format(
                        "[UnitContainer] <HeroUnit> " +
                        "hp_level={0} " +
                        "attack_level={1} " +
                        "deffence_level={2} " +
    
                        "critical_level={3} " +
                        "recovery_level={4} " +

                        "move_speed_level={5} ",

                        unitRecord._HpLevel,
    
                        unitRecord._AttackLevel,
                        unitRecord._DefenseLevel,

                        unitRecord._CriticalLevel,
                        unitRecord._HpRecoveryLevel,
    
                        unitRecord._MoveSpeedLevel
                    )
                );

                // Each stat comes from the row with the same rarity but that stat's own level. For
                // example, hp level 5 takes _MaxHP from the (rarity, 5) row, while attack level 2
                // takes _Attack from the (rarity, 2) row.
                HP          = _paramContainer.getParametersRecord(_record._Rarity, unitRecord._HpLevel)._MaxHP ;
                attack      = _paramContainer.getParametersRecord(_record._Rarity, unitRecord._AttackLevel)._Attack ;
                defense     = _paramContainer.getParametersRecord(_record._Rarity, unitRecord._DefenseLevel)._Defense ;
                critical    = _paramContainer.getParametersRecord(_record._Rarity, unitRecord._CriticalLevel)._Critical ;
                moveSpeed   = _paramContainer.getParametersRecord(_record._Rarity, unitRecord._MoveSpeedLevel)._MoveSpeed ;
                recovery    = _paramContainer.getParametersRecord(_record._Rarity, unitRecord._HpRecoveryLevel)._Recovery ;
            }
        }

        //-------------- プログラム仕様で、移動距離は毎秒単位だが、Updateの
        //               呼び出し頻度に依存するため、それ以降の処理とは毎フレーム
        //               単位にして取り扱う。
        moveSpeed /= Application.targetFrameRate;

        // 防御力タイプ上書き指定が有効である
        if(DefenseType.None != overwriteDefenseType){
            defenseType = overwriteDefenseType;
        }

        // Same rule for the passive skill type: None keeps the value from the table.
        if(PassiveSkillType.None != overwritePassiveSkillType){
            passiveSkillType = overwritePassiveSkillType;
        }

        // スポーン間隔時間設定
        m_SpawnInterval = spawnInterval;
        // スポーン座標設定
        m_SpawnPosition = spawnPosition;

        // Holds the two skill intervals from the base row in slot order.
        List<float> AttackSpanList = new List<float>();
        AttackSpanList.Add(unitParamRecord._SkillInterval0);
        AttackSpanList.Add(unitParamRecord._SkillInterval1);

        // The fields are written only after the parameter lookup has succeeded, so a failed call
        // leaves the container's previous state unchanged.
        m_SerialID = _serialId;
        m_LimitBreakCount = _limitbreak_count;
        m_MasterUnitRecord = _paramContainer.MasterUnitRecord;
        m_UnitBaseRecord   = _record;
        m_UnitStatus       = new UnitStatus();
        // Move speed arrives here already per frame: 3.0 per second at a target frame rate of 60
        // becomes 0.05.
        m_UnitStatus.SetUnitStatus(level, prm_rarity, HP, attack, defense, critical, moveSpeed, summonCost, summonInterval,
                                   AttackSpanList, unitParamRecord._AttackSpanWaitType, unitType, 
                                   _paramContainer.MasterUnitRecord.UnitClassType, unitParamRecord._WeaponType, defenseType, unitParamRecord._RaceType, isBoss, 100);
        // Recovery, the skill IDs and the passive type are set after SetUnitStatus, outside its
        // parameter list.
        m_UnitStatus.HPRecoveryPerSec = recovery;
        m_UnitStatus.ActiveSkillID1 = activeSkillID1;
        m_UnitStatus.ActiveSkillID2 = activeSkillID2;
        m_UnitStatus.PassiveSkillID = passiveSkillID;
        m_UnitStatus.PassiveSkillType = passiveSkillType;

        return true;
    }

    private bool Initialize(
                            UInt64           _serialId, 
                            int              _limitbreak_count,
                            UnitType         _unitType,
                            MasterUnitRecord _master, 
                            UnitBaseRecord   _record)
    {
        // Fetches the parameter container for the master record; without one the unit cannot be
        // built and false is returned.
        UnitParametersContainer unitParameters = UnitParametersManager.Instance.GetUnitParametersFromMasterUnitRecord(_master);
        if(null == unitParameters){
            Debug.LogWarning("Name:" + _record._UnitPrefabName + " のパラメータ取得に失敗");
            return false;
        }

        // Fills in defaults for everything a spawn row would supply: no spawn interval, the origin
        // as position, not a boss, and no overrides.
        return InitializeEx(_serialId, _limitbreak_count, unitParameters, _record, _unitType, 0, Vector2.zero, false, DefenseType.None, PassiveSkillType.None);
    }

    private bool Initialize(
                            UInt64           _serialId, 
                            int              _limitbreak_count,
                            MasterUnitRecord _master, 
                            UnitBaseRecord   _record,
                            UnitType         _unitType,
                            float            spawnInterval,
                            Vector2          spawnPosition,
                            bool             isBoss,
                            DefenseType      overwriteDefenseType,
                            PassiveSkillType overwritePassiveSkillType)
    {
        // Same lookup as the short overload; it then forwards the spawn and override values
        // unchanged.
        UnitParametersContainer unitParameters = UnitParametersManager.Instance.GetUnitParametersFromMasterUnitRecord(_master);
        if(null == unitParameters){
            Debug.LogWarning("Name:" + _record._UnitPrefabName + " のパラメータ取得に失敗");
            return false;
        }

        return InitializeEx(_serialId, _limitbreak_count, unitParameters, _record, _unitType, 
                            spawnInterval, spawnPosition, isBoss, overwriteDefenseType, overwritePassiveSkillType);
    }

    /// <summary> 
    /// このユニットのパッシブスキル情報を返す
    /// </summary>
    public static Dictionary<string, string> GetPassiveSkill(UnitContainer unit)
    {
        // Reads the ID through UnitStatus, so the unit must already be initialised.
        int passiveSkillID = unit.UnitStatus.PassiveSkillID;

        MasterDataManager masterData = PlayerData.Instance.GetMasterDataManager();
        MasterPassiveSkillTable masterTableSkill = masterData.GetMasterPassiveSkillTable();
        MasterTextTable masterTableText = masterData.GetMasterTextTable();

        // マスターからデータ読み込み
        MasterPassiveSkillRecord passiveSkill = masterTableSkill.Find(passiveSkillID);

        // 辞書から返す用意
        Dictionary<string, string> skillText = new Dictionary<string, string>();
        // Both keys are always present; each stays empty when the skill record or its text record
        // is not found.
        skillText.Add("name", "");
        skillText.Add("description", "");

        // スキルのマスターがあったら
        if (passiveSkill != null)
        {
            // 文字情報のマスターを参照して言語に応じた文章を
            // 一応データが壊れていてskillDescriptionがnullである可能性を考慮
            MasterTextRecord mText_nam = masterTableText.Find(passiveSkill.display_name);
            MasterTextRecord mText_des = masterTableText.Find(passiveSkill.description);

            if (mText_nam != null)
            {
                skillText["name"] = mText_nam.GetText();
            }

            if (mText_des != null)
            {
                skillText["description"] = mText_des.GetText();
            }
        }

        // 辞書返す
        return skillText;
    }

    /// <summary> 
    /// このユニットのアクティブスキル情報を返す
    /// </summary>
    public static Dictionary<string, string> GetActiveSkill(UnitContainer unit, int no)
    {

        int ActiveSkillID = 0;

        // Selects slot 0 or slot 1; any other number leaves the ID at 0, and that ID is looked up
        // as is.
        if (no == 0)
        {
            ActiveSkillID = unit.UnitStatus.ActiveSkillID1;
        }
        if (no == 1)
        {
            ActiveSkillID = unit.UnitStatus.ActiveSkillID2;
        }

        // 辞書
        Dictionary<string, string> skillText = new Dictionary<string, string>();
        skillText.Add("name", "");
        skillText.Add("description", "");

        // マスターのデータ
        MasterDataManager masterData = PlayerData.Instance.GetMasterDataManager();
        MasterActiveSkillTable masterTableSkill = masterData.GetMasterActiveSkillTable();
        MasterTextTable masterTableText = masterData.GetMasterTextTable();

        MasterActiveSkillRecord activeSkill = masterTableSkill.Find(ActiveSkillID);

        // テキスト抜く
        if (activeSkill != null)
        {
            MasterTextRecord nameText = masterTableText.Find(activeSkill.display_name);
            MasterTextRecord desText = masterTableText.Find(activeSkill.description);

            if (nameText != null)
                skillText["name"] = nameText.GetText();
            if (desText != null)
                skillText["description"] = desText.GetText();
        }

        // Returns the same shape as GetPassiveSkill: name and description, each empty when nothing
        // was found.
        return skillText;
    }
}
