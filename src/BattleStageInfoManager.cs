/*
 * A singleton that gives battle scenes their stage data. It keeps one BattleStageInfoManagerEntity
 * per quest type, created on first request and reused afterwards. Public lookups reject
 * QuestType.None, then pass the request to that type's entity. Overloads without a quest type use
 * the type currently selected in PlayerData's temporary variables. Stage numbers are zero-based
 * and become one-based stage IDs, and normal quests can also be addressed by map and by position
 * within the map.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// バトル画面に渡すステージ情報管理クラス
/// </summary>
public class BattleStageInfoManager : SingletonMonoBehaviour<BattleStageInfoManager>
{
    #region member

    /// <summary>
    /// One slot per quest type, indexed by the enum value minus one; a slot stays null until
    /// GetEntity fills it.
    /// </summary>
    BattleStageInfoManagerEntity[] _EntityArray = null;
    [SerializeField]
	private PassiveSkillValue _PassiveSkillValue = new PassiveSkillValue();

    #endregion

    #region Property

    /// <summary>
    /// 初期化されているかどうかを返す。
    /// </summary>
    public bool IsInitialized
    {
        get { return _EntityArray != null; }
    }
    
    public PassiveSkillValue PassiveSkillValue
	{
		get
		{
			return _PassiveSkillValue;
		}
	}

    #endregion

    #region Public_Function

    /// <summary>
    /// The array is allocated before the base Awake runs, so IsInitialized is already true even
    /// though every slot is still empty.
    /// </summary>
    protected override void Awake()
    {
        int num = Constants.QUEST_NUM;
        _EntityArray = new BattleStageInfoManagerEntity[num];
        for (int i = 0; i < num; ++i)
        {
            _EntityArray[i] = null;
        }

        base.Awake();
    }

    // Use this for initialization
    private void Start()
    {

    }
    #endregion

    #region Private_Function

    private BattleStageInfoManagerEntity GetEntity(QuestType questType)
    {
        // There is no None check here; every caller that takes a quest type checks for None first.
        // A type whose value is 1 uses slot 0.
        int index = (int)questType - 1;
        if (_EntityArray[index] == null)
        {
            _EntityArray[index] = BattleStageInfoManagerEntity.CreateInstance(questType);
        }

        return _EntityArray[index];
    }

    /// <summary>
    /// エントリー情報を取得
    /// </summary>
    /// <param name="stageID"></param>
    /// <returns></returns>
    public MasterQuestStageRecord GetMasterQuestStageRecord(QuestType questType, int stageID)
    {
        if(questType == QuestType.None)
        {
            Debug.LogError("GetBattleStageNum() QuestType:Noneは使用出来ません");
            return null;
        }
        return GetEntity(questType).GetMasterQuestStageRecord(stageID);
    }

    /// <summary>
    /// 通常クエストの場合の個別エントリー情報取得
    /// </summary>
    /// <param name="internalID"></param>
    /// <param name="mapID"></param>
    /// <returns></returns>
    public MasterQuestStageRecord GetNormalMasterQuestStageRecord(int internalID, int mapID)
    {
        // Map IDs are one-based and internal IDs zero-based: mapID 2 with internalID 0 reads the
        // first stage ID in the second map's list.
        List<int> idList = GetEntity(QuestType.NormalQuest).MapGlobalIDList[mapID-1];
        if (idList.Count <= internalID)
        {
            Debug.LogError("MapID:" + mapID + " InternalID:" + internalID + "は存在しません。");
            return null;
        }
        
        // The list holds stage IDs, which go straight to the record lookup without the
        // stage-number shift.
        return GetMasterQuestStageRecord(QuestType.NormalQuest, idList[internalID]);
    }

	/// <summary>
 /// 通常クエストの場合の個別エントリー情報取得
 /// </summary>
 /// <param name="stageID"></param>
 /// <returns></returns>
	public MasterQuestStageRecord GetNormalMasterQuestStageRecord(int stageID)
	{
		return GetMasterQuestStageRecord(QuestType.NormalQuest, stageID);
	}

	/// <summary>
	/// 絶望の歪みのステージ情報取得
	/// </summary>
	/// <param name="stageID"></param>
	/// <returns></returns>
	public MasterAdventStageRecord GetMasterAdventStageRecord(int stageID)
    {
        return GetEntity(QuestType.Advent).GetMasterAdventStageRecord(stageID);
    }

    /// <summary>
    /// 防衛クエストの場合の個別エントリー情報取得
    /// </summary>
    /// <param name="stageID"></param>
    /// <returns></returns>
    public MasterDefensiveBattleStageRecord GetMasterDefensiveBattleStageRecord(int stageID)
    {
        return GetEntity(QuestType.DefensiveBattle).GetMasterDefensiveBattleStageRecord(stageID);
    }

    /// <summary>
    /// PvPの場合の個別エントリー情報取得
    /// </summary>
    /// <param name="stageID"></param>
    /// <returns></returns>
    public MasterPvpRecord GetMasterPvpRecord(int stageID)
    {
        return GetEntity(QuestType.PvP).GetMasterPvpRecord(stageID);
    }

    /// <summary>
    /// Questに依存する全ステージ数を取得
    /// </summary>
    /// <param name="questType"></param>
    /// <returns></returns>
    public int GetBattleStageNum(QuestType questType)
    {
        if (questType == QuestType.None)
        {
            Debug.LogError("GetBattleStageNum() QuestType:Noneは使用出来ません");
            return 0;
        }
        return GetEntity(questType).GetBattleStageNum();
    }

    /// <summary>
    /// クエストとmapIDに依存する全ステージ数
    /// </summary>
    /// <param name="questType"></param>
    /// <param name="mapID"></param>
    /// <returns></returns>
    public int GetMapStageNum(QuestType questType, int mapID)
    {
        if (questType == QuestType.None)
        {
            Debug.LogError("QuestType:Noneは使用出来ません");
            return 0;
        }
        return GetEntity(questType).GetMapStageNum(mapID);
    }

    public int GetMapID(QuestType questType , int stageID)
    {
        if (questType == QuestType.None)
        {
            Debug.LogError("QuestType:Noneは使用出来ません");
            return 0;
        }

        return GetEntity(questType).GetMapID(stageID);
    }

	public int GetAdventID(QuestType questType, int stageID)
	{
		if (questType == QuestType.None)
		{
			Debug.LogError("QuestType:Noneは使用出来ません");
			return 0;
		}

		return GetEntity(questType).GetAdventID(stageID);
	}

	/// <summary>
	/// 選択されているQuestに依存する全ステージ数を取得
	/// </summary>
	/// <returns></returns>
	public int GetBattleStageNum()
    {
        // Follows the player's current quest selection, so the result changes when that selection
        // changes.
        return GetBattleStageNum(PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType());
    }

    /// <summary>
    /// 選択されているクエストとmapIDに依存する全ステージ数
    /// </summary>
    /// <param name="mapID"></param>
    /// <returns></returns>
    public int GetMapStageNum(int mapID)
    {
        return GetMapStageNum(PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType(), mapID);
	}

	/// <summary>
	/// BattleStageInfoContainerを取得　選択されているQuestに依存
	/// </summary>
	/// <param name="stageNo"></param>
	/// <returns></returns>
	public BattleStageInfoContainer GetBattleStageInfoContainer(int stageNo)
	{
		return GetBattleStageInfoContainer(stageNo, PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType());
	}

	/// <summary>
	/// BattleStageInfoContainerを取得
	/// </summary>
	/// <param name="stageNo"></param>
	/// <param name="questType"></param>
	/// <returns></returns>
	public BattleStageInfoContainer GetBattleStageInfoContainer(int stageNo, QuestType questType)
    {
        if (questType == QuestType.None)
        {
            // The message shows both the stage number and the stage ID it maps to.
            Debug.LogError("StageNo(多分StageID=" + (stageNo + 1) + ":" + stageNo + " QuestType:Noneは使用出来ません");
            return null;
        }

        // EntryPtrはStageID - 1 で内部管理しているので補正
        int stageID = stageNo + 1;

        // Stage number 0 arrives at the entity as stage ID 1.
        return GetEntity(questType).GetBattleStageInfoContainer(stageID, questType);
    }

    /// <summary>
    /// 指定されたMapIDとInternalIDからBattleStageInfoContainerを取得
    /// </summary>
    /// <param name="internalID"></param>
    /// <param name="mapID"></param>
    /// <returns></returns>
    public BattleStageInfoContainer GetBattleStageInfoContainer(int internalID, int mapID)
    {
        List<int> idList = GetEntity(QuestType.NormalQuest).MapGlobalIDList[mapID-1];
        if (idList.Count <= internalID)
        {
            Debug.LogError("MapID:" + mapID + " InternalID:" + internalID + "は存在しません。");
            return null;
        }
        // The ID is turned back into a stage number because the called overload adds one again:
        // stage ID 7 becomes stageNo 6, then stage ID 7 at the entity.
        int stageNo = idList[internalID] - 1;
        return GetBattleStageInfoContainer(stageNo, QuestType.NormalQuest);
    }

    #endregion
}
