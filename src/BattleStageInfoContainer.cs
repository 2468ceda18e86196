/*
 * Holds the data for one battle stage: a quest stage master record, an optional PvP record and a
 * unit platoon. Instances come only from the CreateInstance factories. The quest factory stores
 * the record and builds the enemy platoon from the stage's spawn records. The PvP factory builds a
 * stage record from fixed values plus the PvP record, so every stage property works for PvP too.
 * Most properties read straight through to the stored records.
 */
using System.Collections.Generic;
using UnityEngine;

 [System.Serializable]
public class BattleStageInfoContainer  
{
    #region member

    /// <summary>
    /// Not serialized; each SetPlatoon overload overwrites it, so GetEnemyUnitPlatoon returns
    /// whichever platoon, player or enemy, was set last.
    /// </summary>
    UnitPlatoon unitPlatoon;

    [SerializeField]
    MasterQuestStageRecord masterQuestStageRecord = null;
    [SerializeField]
    MasterPvpRecord masterPvPRecord = null;

    #endregion

    private BattleStageInfoContainer()
    {
    }

    #region Property

    public MasterQuestStageRecord MasterQuestStageRecord
    {
        get { return masterQuestStageRecord; }
    }

    public MasterPvpRecord MasterPvpRecord 
    {
        get { return masterPvPRecord; }
    }

    public int StageID
    {
        get { return masterQuestStageRecord.stage_id; }
    }

    public string Name
    {
        get { return masterQuestStageRecord.name; }
    }

    public string BGPrefabName
    {
        get { return masterQuestStageRecord.bg_prefab_name; }
    }

    public string BGFarImageName
    {
        get { return masterQuestStageRecord.bg_far_image; }
    }

    public string BGNearImageName
    {
        get { return masterQuestStageRecord.bg_near_image; }
    }

    public float LimitTime
    {
        get { return masterQuestStageRecord.limit_time; }
    }

    public string BGMName
    {
        get { return masterQuestStageRecord.bgm; }
    }

    public string BossBGMName
    {
        get { return masterQuestStageRecord.boss_bgm; }
    }

    public string BossScreamName
    {
        get { return masterQuestStageRecord.boss_scream; }
    }

    public int MapID
    {
        get { return masterQuestStageRecord.map_type; }
    }

    public int MapInternalID
    {
        get { return masterQuestStageRecord.map_internal_id; }
    }

    public QuestType QuestType
    {
        get { return masterQuestStageRecord.QuestType; }
    }

    public BattleStageSceneMissionType MissionType
    {
        get { return masterQuestStageRecord.BattleStageSceneMissionType; }
    }

    public ClearConditionType ClearConditionType
    {
        get { return masterQuestStageRecord.ClearConditionType; }
    }

    public CastleDefendDifficulty CastleDefendDifficulty
    {
        get { return masterQuestStageRecord.CastleDefendDifficulty; }
    }

    public int PvPWinPoint 
    {
        // PvP point properties read the PvP record, which only the PvP factory sets.
        get { return masterPvPRecord.win_point; }
    }

    public int PvPLosePoint
    {
        get { return masterPvPRecord.lose_point; }
    }

    public int PvPWinChampionsPoint 
    {
        get { return masterPvPRecord.win_champions_point; }
    }

    public int PvPLoseChampionsPoint
    {
        get { return masterPvPRecord.lose_champions_point; }
    }

    public string PlayerPrefabName
    {
        get
        {
            // Quest stages have no PvP record and get an empty name; every PvP stage uses the same
            // "MagicCircle00" prefab for both sides.
            if (masterPvPRecord == null)
            {
                return string.Empty;
            }
            return "MagicCircle00";
        }
    }

    public string EnemyPrefabName
    {
        get
        {
            if (masterPvPRecord == null)
            {
                return string.Empty;
            }
            return "MagicCircle00";
        }
    }

    #endregion

    #region Public_Function

    //敵のユニットを取得
    public UnitPlatoon GetEnemyUnitPlatoon()
    {
        return this.unitPlatoon;
    }

    public static BattleStageInfoContainer CreateInstance(MasterQuestStageRecord masterQuestStageRecord, List<MasterQuestStageInfoRecord> masterQuestStageInfoRecordList, QuestType questType)
    {
        BattleStageInfoContainer ret = new BattleStageInfoContainer();
        // A false result from initialization becomes a null return instead of a half-built
        // instance.
        if(!ret.Initialize(masterQuestStageRecord , masterQuestStageInfoRecordList, questType))
        {
            return null;
        }

        return ret;
    }

    public static BattleStageInfoContainer CreateInstance(MasterPvpRecord masterPvPRecord)
    {
        BattleStageInfoContainer ret = new BattleStageInfoContainer();
        if (!ret.Initialize(masterPvPRecord))
        {
            return null;
        }

        return ret;
    }

    #endregion 

    #region 

    ~BattleStageInfoContainer()
    {
		
    }

        /// <summary>
    /// プレイヤーのユニットを設定
    /// </summary>
    /// <param name="teddy"></param>
    /// <param name="vehicle"></param>
    /// <param name="summon_array"></param>
    /// <returns></returns>
    public UnitPlatoon SetPlatoon(user_json.teddy teddy, user_json.vehicle vehicle, user_json.summon[] summon_array)
    {
        // The player platoon puts the teddy in the first slot and the vehicle in the second; the
        // enemy platoon fills those slots with its stone and null.
        UnitContainer teddyUnitContainer = UnitContainer.CreateInstance(teddy);

        UnitContainer vehicleUnitContainer = UnitContainer.CreateInstance(vehicle);

        List<UnitContainer> summonBeastUnitContainerList = new List<UnitContainer>();
        for (int i = 0, i_max = summon_array.Length; i < i_max; ++i)
        {
            summonBeastUnitContainerList.Add(UnitContainer.CreateInstance(summon_array[i]));
        }

        UnitPlatoon unitPlatoon = UnitPlatoon.CreateInstance(teddyUnitContainer, vehicleUnitContainer, summonBeastUnitContainerList.ToArray(), true);

        this.unitPlatoon = unitPlatoon;

        return unitPlatoon;
    }
    
    /// <summary>
    /// 敵ユニットを設定する
    /// </summary>
    /// <param name="masterQuestStageInfoRecordList"></param>
    public UnitPlatoon SetPlatoon(List<MasterQuestStageInfoRecord> masterQuestStageInfoRecordList)
    {
        // A null list returns null and leaves the stored platoon unchanged.
        if(masterQuestStageInfoRecordList == null)
        {
            return null;
        }
        
        UnitContainer stoneUnitContainer = null;
        
        var spawnUnitNum = masterQuestStageInfoRecordList.Count;
        List<UnitContainer> summonBeastUnitContainerList = new List<UnitContainer>();
        // Records become units in list order. Summon beasts are collected in that order; among
        // magic circles and summon rocks, the last one in the list becomes the stone. Any other
        // class is logged and left out.
        for(int i = 0 ; i < spawnUnitNum; ++i)
        {
            UnitContainer tmpContainer = UnitContainer.CreateInstance(masterQuestStageInfoRecordList[i]);

            if(tmpContainer == null)
            {
                Debug.LogError("SpawnNo:"+i+"のスポーンユニットコンテナ作成に失敗(ID:" + masterQuestStageRecord.stage_id + ")");
                // One failed unit aborts the whole platoon and leaves the stored platoon as it
                // was.
                return null;
            }

            switch (tmpContainer.UnitClassType)
            {
                case UnitClassType.SummonBeast:
                    summonBeastUnitContainerList.Add(tmpContainer);
                    break;

                case UnitClassType.MagicCircle:
                case UnitClassType.SummonRock:
                    stoneUnitContainer = tmpContainer;
                    break;
                default:
                    Debug.LogWarning("有効でないユニット『" + masterQuestStageInfoRecordList[i].unit_prefab_name + "』(Class:" + tmpContainer.UnitClassType.ToString() + ")が指定されました。(StageName:" + masterQuestStageRecord.stage_id + ")");
                    break;
            }
        }
        
        // An empty beast list is only logged; the platoon is still built with no beasts.
        if (summonBeastUnitContainerList.Count == 0)
        {
            Debug.LogError("召喚獣ユニットが一つも見つかりませんでした。(StageID:" + masterQuestStageRecord.stage_id + ")");
            Debug.LogError(" スポーンユニット数:" + spawnUnitNum);
        }

        //  意図的な作りをしている為  null 入る事がない構造にしています 
        if (stoneUnitContainer == null)
        {
            Debug.LogWarning("召喚石（ポータル）のユニット情報が必要ですが含まれていないようです。MagicCircle00を代わりに設定します。(StageID:" + masterQuestStageRecord.stage_id + ")");

            // The fallback stone comes from a fixed record, so the platoon always has a unit in
            // its first slot.
            stoneUnitContainer = UnitContainer.CreateInstance(new UnitBaseRecord("MagicCircle00", 1 , 1));
        }

        UnitPlatoon unitPlatoon = UnitPlatoon.CreateInstance(stoneUnitContainer,null,summonBeastUnitContainerList.ToArray(), true);
        
        //  更新したUnitContainerを取得してセット
        this.unitPlatoon = unitPlatoon;

        return unitPlatoon;
    }

    private bool Initialize(MasterQuestStageRecord masterQuestStageRecord, List<MasterQuestStageInfoRecord> masterQuestStageInfoRecordList, QuestType questType)
    {
        // The record is stored before SetPlatoon because SetPlatoon's log messages read stage_id
        // from it. SetPlatoon's result does not change this method's true result.
        Debug.Log("StageID("+masterQuestStageRecord.stage_id+")  を展開します...");

        this.masterQuestStageRecord = masterQuestStageRecord;

        //敵のロード
        SetPlatoon(masterQuestStageInfoRecordList);

        return true;
    }
    
    public bool Initialize(MasterPvpRecord masterPvPRecord)
    {
        // Only the ID, name and text ID come from the PvP record; background, BGM, limit time and
        // mission type are the same for every PvP stage. No platoon is built here, so it stays
        // unset until a SetPlatoon call.
        int stageID = masterPvPRecord.pvp_master_id;
        MasterQuestStageRecord masterQuestStageRecord = new MasterQuestStageRecord(
   stageID,
   masterPvPRecord.name,//Name
   1,//Difficulty
   0,//FriendEnergy
   masterPvPRecord.text_id,//Help
   "BattleStageBG_001",//BG
   "pvp_back_bg",//BGFarname
   "pvp_front_bg",//BGNearname
   (float)300,//LimitTime
   "BGM_pvp",//BGM
   "BGM_boss1",//BossBGM
   string.Empty,//BossScream
   (int)QuestType.PvP,//QuestType
   0,//MapID
   0,//MapInternalID
   (int)BattleStageSceneMissionType.MissionReadyBattle,//BattleStageSceneMissionType
   0,//ClearConditionType
   0,//CastleDefendDifficulty
   string.Empty//PortalPrefabName
   );
        this.masterQuestStageRecord = masterQuestStageRecord;
        this.masterPvPRecord = masterPvPRecord;

        return true;
    }

    #endregion
}
