/*
 * Loads the master data of one quest type into a stage record list, an optional stage info table
 * and, for PvP, the PvP rows, then answers lookups by stage ID or map ID. CreateInstance is the
 * only way to build one: it runs Initialize and returns null when no record list was found for the
 * type. Every stage lookup treats stage ID n as the record at index n - 1, so the loaded lists
 * must be ordered by consecutive IDs starting at 1. Normal quests also get a per-map list of stage
 * IDs. Battle stage containers are built on first request and cached under the same index.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

[System.SerializableAttribute()]
public class BattleStageInfoManagerEntity
{
    /// <summary>
    /// The outer index is the map ID minus one, and each inner list holds that map's stage IDs in
    /// record order. Only the NormalQuest branch of Initialize sets it, so it stays null for every
    /// other quest type.
    /// </summary>
    [SerializeField]
    private List<List<int>> _MapGlobalIDList;
    [SerializeField]
    private List<MasterQuestStageRecord> masterQuestStageRecordList;
    [SerializeField]
    private MasterQuestStageInfoTable masterQuestStageInfoTable;
    /// <summary>
    /// Set only for PvP. GetBattleStageNum checks it first, so whenever it is set its count wins
    /// over the record list.
    /// </summary>
    [SerializeField]
    private List<MasterPvpRecord> masterPvPRecordList;

    /// <summary>
    /// The constructor is private so that instances come only from CreateInstance, which drops them
    /// when Initialize fails.
    /// </summary>
    private BattleStageInfoManagerEntity()
    {
    }

    /// <summary> マップIDが保持するステージ数（配列番号0はMapID 1） </summary>
    public List<List<int>> MapGlobalIDList
    {
        get
        {
            return this._MapGlobalIDList;
        }
    }

    /// <summary> クエストステージのマスター群 </summary>
    public List<MasterQuestStageRecord> MasterQuestStageRecordList
    {
        get
        {
            return this.masterQuestStageRecordList;
        }
    }

    // クエストステージの情報のマスター
    public MasterQuestStageInfoTable MasterQuestStageInfoTable
    {
        get
        {
            return this.masterQuestStageInfoTable;
        }
    }

    //pvp stageへのアクセサ
    public List<MasterPvpRecord> MasterPvPRecordList
    {
        get {
            return masterPvPRecordList;
        }
    }

    public static BattleStageInfoManagerEntity CreateInstance(QuestType questType)
    {
        BattleStageInfoManagerEntity entity = new BattleStageInfoManagerEntity();
        // A failed Initialize means no record list was found, so the half-built entity is
        // discarded and the caller gets null.
        if (!entity.Initialize(questType)) return null;
        return entity;
    }

    ~BattleStageInfoManagerEntity() { }

    private bool Initialize(QuestType questType)
    {
        // PlayerData.Instance and its master data manager must already be set up before
        // CreateInstance is called.
        MasterDataManager masterDataManager = PlayerData.Instance.GetMasterDataManager();
        List<MasterQuestStageRecord> records = null;
        MasterQuestStageInfoTable stageInfos = null;
        List<MasterPvpRecord> pvpRecords = null;

        // Each case fills some of the three locals. A quest type without a case leaves records
        // null, which makes Initialize fail below.
        switch (questType)
        {
            case QuestType.NormalQuest:
                records = masterDataManager.GetMasterQuestStageTable().FindAll(questType);
                stageInfos = masterDataManager.GetMasterQuestStageInfoTable();

                //通常クエストだけ特殊なInitialize処理を行う！
                List<MasterQuestMapRecord> globalList = masterDataManager.GetMasterQuestMapTable().list;
                int stageMax = records.Count;
                int globalMax = globalList.Count;

                //一時的に作るグローバルIDリスト
                List<List<int>> tempMapGlobalIDList = new List<List<int>>();
                //保持するグローバルIDリスト
                List<List<int>> trueMapGlobalIDList = new List<List<int>>();
                // Both lists get one bucket per map master row, so the map count comes from the
                // map table rather than from the stages.
                for (int i = 0; i < globalMax; i++)
                {
                    tempMapGlobalIDList.Add(new List<int>());
                    trueMapGlobalIDList.Add(new List<int>());
                }

                // Sorts stages into buckets by map: a record with map_type 2 and stage_id 7
                // appends 7 to bucket index 1. map_type must lie between 1 and the number of map
                // rows; a value of 0 or less is logged and skipped.
                for (int i = 0; i < stageMax; i++)
                {
                    //ステージのリストを回して、stageが持つMapIDをとる
                    int mapID = records[i].map_type;
                    if (0 >= mapID) Debug.LogError("通常クエスト ステージ番号[" + i + "]のマップID(map_type)が" + mapID + "になってる");
                    //ステージが対応したグローバルマップIDに対して、ステージIDを格納していく
                    //テンポラリに入れる
                    else tempMapGlobalIDList[mapID - 1].Add(records[i].stage_id);
                }

                // Copies every bucket element by element into the list that is kept, preserving
                // stage order within each map.
                for (int i = 0; i < globalMax; i++)
                {                    
                    int max = tempMapGlobalIDList[i].Count;                    
                    for (int j = 0; j < max; j++)
                    {
                        trueMapGlobalIDList[i].Add(tempMapGlobalIDList[i][j]);
                    }
                }

                //本番用グローバルID配列に格納
                this._MapGlobalIDList = trueMapGlobalIDList;
                break;

            case QuestType.PvP:
                // PvP has no stage table, so each PvP row is wrapped in a MasterQuestStageRecord
                // built from its ID, name and text ID plus fixed literal values. This gives
                // records a non-null value, so the check below passes.
                pvpRecords = masterDataManager.GetMasterPvpMasterTable().list;
                int pvpCount = pvpRecords.Count;
                records = new List<MasterQuestStageRecord>(pvpCount);
                for (int i = 0; i < pvpCount; i++)
                {
                    //とりあえずpvpテーブルからMasterQuestStageRecordを作って。
                    records.Add(new MasterQuestStageRecord(pvpRecords[i].pvp_master_id, pvpRecords[i].name, 0, 0, pvpRecords[i].text_id, "BattleStageBG_001", "pvp_back_bg", "pvp_front_bg", 300, "BGM_pvp", "BGM_boss1", string.Empty, (int)QuestType.PvP, 0, 0, (int)BattleStageSceneMissionType.MissionReadyBattle, 3, 0, string.Empty));
                }
                break;

            case QuestType.ChallengerOfTower:
                // The remaining cases take the matching stage table's records filtered by quest
                // type, plus that table's stage info, and leave pvpRecords null.
                records = masterDataManager.GetMasterChallengeTowerStageTable().FindAll(questType);
                stageInfos = masterDataManager.GetMasterChallengeTowerStageInfoTable();
                break;

            case QuestType.Advent:
                records = masterDataManager.GetMasterAdventStageTable().FindAll(questType);
                stageInfos = masterDataManager.GetMasterAdventStageInfoTable();
                break;

            case QuestType.DefensiveBattle:
                records = masterDataManager.GetMasterDefensiveBattleStageTable().FindAll(questType);
                stageInfos = masterDataManager.GetMasterDefensiveBattleStageInfoTable();
                break;

            case QuestType.Tutorial:
                records = masterDataManager.GetMasterTutorialStageTable().FindAll(questType);
                stageInfos = masterDataManager.GetMasterTutorialStageInfoTable();
                break;

            default:
                break;
        }

        // records is still null here after the default case, and also when a table lookup yielded
        // nothing.
        if (records == null)
        {
            Debug.LogError(questType.ToString() + " のマスターデータが存在しないか、実装されておりません。サーセン");
            return false;
        }

        // For PvP the info table ends up null, and for every other type the PvP list ends up null.
        // GetBattleStageNum relies on that difference to tell the two apart.
        this.masterQuestStageRecordList = records;
        this.masterQuestStageInfoTable = stageInfos;
        this.masterPvPRecordList = pvpRecords;

        return true;
    }

    /// <summary> 指定したマップIDが保持するステージIDリストを取得する </summary>
    /// <param name="mapID">マップID</param>
    /// <returns>指定したマップが保持するステージIDリスト</returns>
    public List<int> GetMapGlobalIDList(int mapID)
    {
        // Map IDs are 1-based, so 0 or less returns an empty list instead of failing on the index.
        // Only NormalQuest entities have a map list, so on any other type this reads a null list.
        if (0 >= mapID)
        {
            Debug.LogError("指定されたMapID:" + mapID + "は無効");
            return new List<int>();
        }

        // Map ID 1 reads bucket 0, and an ID above the map count is out of range.
        return this.MapGlobalIDList[mapID - 1];
    }

    /// <summary> 指定したステージIDのマスタ－情報を取得する </summary>
    /// <param name="stageID">ステージID</param>
    /// <returns>指定したステージのマスター情報 指定ステージIDが不正な値の場合はNull</returns>
    public MasterQuestStageRecord GetMasterQuestStageRecord(int stageID)
    {
        //同一性を保つために、ステージIDと配列番号に差分をつけておく
        int index = stageID - 1;

        // Stage ID 1 maps to index 0. With 10 records, ID 10 reads index 9, while ID 11 or any ID
        // of 0 or less is logged and returns null.
        if (0 > index || this.masterQuestStageRecordList.Count <= index)
        {
            Debug.LogError("指定されたStageID[" + stageID + "]は不正な値です。");
            return null;
        }

        return this.masterQuestStageRecordList[index];
    }

    /// <summary> 指定したステージIDの降臨クエストステージマスタ－情報を取得する </summary>
    /// <param name="stageID">ステージID</param>
    /// <returns>指定したステージのマスター情報 指定ステージIDが不正な値の場合はNull</returns>
    public MasterAdventStageRecord GetMasterAdventStageRecord(int stageID)
    {
        //同一性を保つために、ステージIDと配列番号に差分をつけておく
        int index = stageID - 1;

        if (0 > index || this.masterQuestStageRecordList.Count <= index)
        {
            Debug.LogError("指定されたStageID[" + stageID + "]は不正な値です。");
            return null;
        }

        // The as cast yields null for any record that is not of the advent subtype, such as the
        // PvP wrappers built in Initialize.
        MasterAdventStageRecord record = this.masterQuestStageRecordList[index] as MasterAdventStageRecord;

        if (null == record)
        {
            Debug.LogError("指定されたStageID[" + stageID + "]は降臨クエストステージデータではないです。");
            return null;
        }

        return record;
    }

    /// <summary> 指定したステージIDの防衛クエストステージマスタ－情報を取得する </summary>
    /// <param name="stageID">ステージID</param>
    /// <returns>指定したステージのマスター情報 指定ステージIDが不正な値の場合はNull</returns>
    public MasterDefensiveBattleStageRecord GetMasterDefensiveBattleStageRecord(int stageID)
    {
        //同一性を保つために、ステージIDと配列番号に差分をつけておく
        int index = stageID - 1;

        if (0 > index || this.masterQuestStageRecordList.Count <= index)
        {
            Debug.LogError("指定されたStageID[" + stageID + "]は不正な値です。");
            return null;
        }

        // Performs the same as-cast check, here against the defensive battle subtype. The range
        // check above measures the record list, not the PvP list.
        MasterDefensiveBattleStageRecord record = this.masterQuestStageRecordList[index] as MasterDefensiveBattleStageRecord;

        if (null == record)
        {
            Debug.LogError("指定されたStageID[" + stageID + "]は降臨クエストステージデータではないです。");
            return null;
        }

        return record;
    }

    public MasterPvpRecord GetMasterPvpRecord(int stageID)
    {
        //同一性を保つために、ステージIDと配列番号に差分をつけておく
        int index = stageID - 1;

        // Indexes the PvP list directly; on a non-PvP entity that list is null.
        if (0 > index || this.masterPvPRecordList.Count <= index)
        {
            Debug.LogError("指定されたStageID[" + stageID + "]は不正な値です。");
            return null;
        }

        return this.masterPvPRecordList[index];
    }

    /// <summary> 指定したマップIDの保持しているステージ数を取得する </summary>
    /// <param name="mapID">マップID</param>
    /// <returns>指定したマップIDの保持しているステージ数</returns>
    public int GetMapStageNum(int mapID)
    {
        // Returns 0 for every type except NormalQuest, whose map list is the only one that gets
        // set.
        if (null == this.MapGlobalIDList) return 0;

        // Rereads the current map master table. If it now has more maps than were bucketed during
        // Initialize, the count is refused with 0 instead of indexing.
        if (PlayerData.Instance.GetMasterDataManager().GetMasterQuestMapTable().list.Count > this.MapGlobalIDList.Count)
        {
            Debug.LogError("内部MapIDとステージマップマスターのMap数が一致していない");
            return 0;
        }

        // A map ID of 0 or less gets the empty list from GetMapGlobalIDList and so yields a count
        // of 0.
        List<int> globalList = this.GetMapGlobalIDList(mapID);

        if (null == globalList) return 0;
        
        return globalList.Count;
    }

    /// <summary>バトルステージ数を取得する</summary>
    /// <returns>バトルステージ数</returns>
    public int GetBattleStageNum()
    {
        //pvpマスターがあればその数を返す
        if (null != masterPvPRecordList)
            return masterPvPRecordList.Count;
        else if (null != this.masterQuestStageRecordList)
            return this.masterQuestStageRecordList.Count;
        else
            return 0;
    }

    /// <summary>ステージIDから、MapIDを取得します</summary>
    /// <param name="stageID">ステージIDを指定する</param>
    /// <returns>指定したステージIDが所属しているマップIDを取得する</returns>
    public int GetMapID(int stageID)
    {
        // Reuses the range check of GetMasterQuestStageRecord. The return value 0 marks an invalid
        // stage ID, which cannot clash with a map ID because map IDs start at 1.
        MasterQuestStageRecord masterRecord = this.GetMasterQuestStageRecord(stageID);
        if (null == masterRecord) return 0;

        return masterRecord.map_type;
    }

    /// <summary>ステージIDから、をAdventID取得します</summary>
    /// <param name="stageID">ステージIDを指定する</param>
    /// <returns>指定したステージIDが所属しているAdventのID</returns>
    public int GetAdventID(int stageID)
    {
        // Returns 0 both for an out-of-range ID and for a record that is not an advent record.
        MasterAdventStageRecord masterRecord = this.GetMasterAdventStageRecord(stageID);
        if (null == masterRecord) return 0;

        return masterRecord.advent_id;
    }

    /// <summary>
    /// Caches built containers indexed by stage ID minus one. It is allocated on first use with the
    /// stage count at that moment and is never resized.
    /// </summary>
    BattleStageInfoContainer[] battleStageInfoContainerList = null;

    public BattleStageInfoContainer GetBattleStageInfoContainer(int stageID, QuestType questType)
    {
        Debug.Log("ステージID(" + stageID + ")のステージコンテナ作成を開始します...");

        int index = stageID - 1;

        // The valid range comes from GetBattleStageNum, so for PvP it is the PvP row count.
        if (0 > index || this.GetBattleStageNum() <= index)
        {
            Debug.LogError("指定されたStageID:" + stageID + "は無効です。");
            return null;
        }

        if (questType == QuestType.None)
        {
            Debug.LogError("StageID:" + stageID + " QuestType:Noneを指定する事は出来ません。");
            return null;

        }

        // With 20 PvP rows, for example, the array gets 20 slots and stage ID 5 uses slot 4.
        if (null == battleStageInfoContainerList)  battleStageInfoContainerList = new BattleStageInfoContainer[this.GetBattleStageNum()];
        if (null == battleStageInfoContainerList[index])
        {
            BattleStageInfoContainer container = null;
            // The passed questType, not the type used in Initialize, decides which list is read.
            // The non-PvP path combines the stage record with every info row matching the stage
            // ID.
            if (questType != QuestType.PvP)
            {
                container = BattleStageInfoContainer.CreateInstance(
                    this.MasterQuestStageRecordList[index],
                    this.MasterQuestStageInfoTable.FindAll(stageID),
                    questType);
            }
            else
            {
                container = BattleStageInfoContainer.CreateInstance(
                    this.MasterPvPRecordList[index]);
            }

            // A failed build is not stored, so the next call for the same stage tries again.
            if (null == container)
            {
                Debug.LogError("ステージID(" + stageID + ")のステージコンテナを作成に失敗しました。");
                return null;
            }

            Debug.Log("ステージID(" + stageID + ")のステージコンテナを作成しました。");
            battleStageInfoContainerList[index] = container;
        }
        else
        {
            Debug.Log("ステージID(" + stageID + ")のステージコンテナはすでに作成されているので参照しました。");
        }

        // Later calls with the same stage ID return this cached container, whatever questType they
        // pass.
        return battleStageInfoContainerList[index];
    }
}
