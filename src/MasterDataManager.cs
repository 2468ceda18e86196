using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Holds every master table. They arrive as gameInit's "mst" (MasterDataLoad) and a copy is kept
/// on the device (Save) and read back when the server's master version matches (Load).
/// </summary>
public class MasterDataManager
{
	/// <summary>
	/// The local copy: {"mv": version, "mst": the tables as received}.
	/// </summary>
	public const string SAVE_FILE_NAME = "master_data.json";

	Dictionary<string, object> mst;
	bool isLoaded;

	// Empty until the first load, so an error dialog before gameInit's reply still gets its texts (empty).
	MasterTextTable textTable = new MasterTextTable();
	MasterUnitTable unitTable;
	MasterUnitRarityTable unitRarityTable;
	MasterHeroLevelMagnificationTable heroLevelMagnificationTable;
	MasterVehicleLevelMagnificationTable vehicleLevelMagnificationTable;
	MasterBeastLevelMagnificationTable beastLevelMaxHPMagnificationTable;
	MasterBeastLevelMagnificationTable beastLevelAttackMagnificationTable;
	MasterActiveSkillTable activeSkillTable;
	MasterPassiveSkillTable passiveSkillTable;
	MasterWeaponTable weaponTable;
	MasterRaceTable raceTable;
	MasterDefenseTable defenseTable;
	MasterCompositionTable compositionTable;
	MasterItemTable itemTable;
	MasterShopTable shopTable;
	MasterShopItemTable shopItemTable;
	MasterShopRandomTable shopRandomTable;
	MasterGachaTable gachaTable;
	MasterGachaItemTable gachaItemTable;
	MasterPaymentTable paymentTable;
	MasterLoginBonusTable loginBonusTable;
	MasterAchievementTable achievementTable;
	MasterQuestMapTable questMapTable;
	MasterQuestMissionTable questMissionTable;
	MasterQuestStageTable questStageTable;
	MasterQuestStageTable challengeTowerStageTable;
	MasterQuestStageTable adventStageTable;
	MasterQuestStageTable defensiveBattleStageTable;
	MasterQuestStageTable tutorialStageTable;
	MasterQuestStageInfoTable questStageInfoTable;
	MasterQuestStageInfoTable challengeTowerStageInfoTable;
	MasterQuestStageInfoTable adventStageInfoTable;
	MasterQuestStageInfoTable defensiveBattleStageInfoTable;
	MasterQuestStageInfoTable tutorialStageInfoTable;
	MasterAdventTable adventTable;
	MasterDefensiveBattleTable defensiveBattleTable;
	MasterDefensiveBattleRewardTable defensiveBattleRewardTable;
	MasterPvpTable pvpTable;
	MasterTutorialEventTable tutorialEventTable;
	MasterTutorialPlatoonTable tutorialPlatoonTable;

	public MasterDataManager()
	{
	}

	/// <summary>
	/// True once every table has been read; a table whose key is absent stays null.
	/// </summary>
	public bool IsLoaded
	{
		get { return isLoaded; }
	}

	/// <summary>
	/// Reads every table from gameInit's "mst" through the tables' own Load.
	/// </summary>
	public IEnumerator MasterDataLoad(Dictionary<string, object> mst)
	{
		LoadTables(mst);
		yield break;
	}

	private void LoadTables(Dictionary<string, object> mst)
	{
		isLoaded = false;
		textTable = MasterTextTable.Load(mst);
		unitTable = MasterUnitTable.Load(mst);
		unitRarityTable = MasterUnitRarityTable.Load(mst);
		heroLevelMagnificationTable = MasterHeroLevelMagnificationTable.Load(mst);
		vehicleLevelMagnificationTable = MasterVehicleLevelMagnificationTable.Load(mst);
		beastLevelMaxHPMagnificationTable = MasterBeastLevelMagnificationTable.Load(MasterBeastLevelMagnificationTable.MAX_HP_JSON_KEY, mst);
		beastLevelAttackMagnificationTable = MasterBeastLevelMagnificationTable.Load(MasterBeastLevelMagnificationTable.ATTACK_JSON_KEY, mst);
		activeSkillTable = MasterActiveSkillTable.Load(mst);
		passiveSkillTable = MasterPassiveSkillTable.Load(mst);
		weaponTable = MasterWeaponTable.Load(mst);
		raceTable = MasterRaceTable.Load(mst);
		defenseTable = MasterDefenseTable.Load(mst);
		compositionTable = MasterCompositionTable.Load(mst);
		itemTable = MasterItemTable.Load(mst);
		shopTable = MasterShopTable.Load(mst);
		shopItemTable = MasterShopItemTable.Load(mst);
		shopRandomTable = MasterShopRandomTable.Load(mst);
		gachaTable = MasterGachaTable.Load(mst);
		gachaItemTable = MasterGachaItemTable.Load(mst);
		paymentTable = MasterPaymentTable.Load(mst);
		loginBonusTable = MasterLoginBonusTable.Load(mst);
		achievementTable = MasterAchievementTable.Load(mst);
		questMapTable = MasterQuestMapTable.Load(mst);
		questMissionTable = MasterQuestMissionTable.Load(mst);
		questStageTable = MasterQuestStageTable.Load(QuestType.NormalQuest, mst);
		challengeTowerStageTable = MasterQuestStageTable.Load(QuestType.ChallengerOfTower, mst);
		adventStageTable = MasterQuestStageTable.Load(QuestType.Advent, mst);
		defensiveBattleStageTable = MasterQuestStageTable.Load(QuestType.DefensiveBattle, mst);
		tutorialStageTable = MasterQuestStageTable.Load(QuestType.Tutorial, mst);
		questStageInfoTable = MasterQuestStageInfoTable.Load(QuestType.NormalQuest, mst);
		challengeTowerStageInfoTable = MasterQuestStageInfoTable.Load(QuestType.ChallengerOfTower, mst);
		adventStageInfoTable = MasterQuestStageInfoTable.Load(QuestType.Advent, mst);
		defensiveBattleStageInfoTable = MasterQuestStageInfoTable.Load(QuestType.DefensiveBattle, mst);
		tutorialStageInfoTable = MasterQuestStageInfoTable.Load(QuestType.Tutorial, mst);
		adventTable = MasterAdventTable.Load(mst);
		defensiveBattleTable = MasterDefensiveBattleTable.Load(mst);
		defensiveBattleRewardTable = MasterDefensiveBattleRewardTable.Load(mst);
		pvpTable = MasterPvpTable.Load(mst);
		tutorialEventTable = MasterTutorialEventTable.Load(mst);
		tutorialPlatoonTable = MasterTutorialPlatoonTable.Load(mst);
		this.mst = mst;
		isLoaded = true;
	}

	private static string SavePath
	{
		get { return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME); }
	}

	/// <summary>
	/// Reads the local copy into a new manager and gives it to PlayerData. Without a readable
	/// copy nothing changes, so IsLoaded stays as it was.
	/// </summary>
	public static IEnumerator Load()
	{
		try
		{
			if (File.Exists(SavePath))
			{
				Dictionary<string, object> save = PLMiniJSON.Json.Deserialize(File.ReadAllText(SavePath)) as Dictionary<string, object>;
				Dictionary<string, object> mst = save != null && save.ContainsKey("mst") ? save["mst"] as Dictionary<string, object> : null;
				if (mst != null)
				{
					MasterDataManager manager = new MasterDataManager();
					manager.LoadTables(mst);
					PlayerData.Instance.SetMasterData(manager);
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Master data load failed: " + e.Message);
		}
		yield break;
	}

	/// <summary>
	/// Writes the tables last loaded by MasterDataLoad as the local copy, and records mv as the
	/// local master version.
	/// </summary>
	public static void Save(int mv)
	{
		Dictionary<string, object> mst = PlayerData.Instance.GetMasterDataManager().mst;
		if (mst == null)
		{
			return;
		}
		try
		{
			Dictionary<string, object> save = new Dictionary<string, object>();
			save["mv"] = mv;
			save["mst"] = mst;
			File.WriteAllText(SavePath, PLMiniJSON.Json.Serialize(save, false));
			VersionInfo version = PlayerData.Instance.GetVersion();
			VersionInfo.Save(new VersionInfo(mv, version.GetResourceVersion(), version.GetCbv()));
		}
		catch (Exception e)
		{
			Debug.LogError("Master data save failed: " + e.Message);
		}
	}

	public MasterTextTable GetMasterTextTable() { return textTable; }
	public MasterUnitTable GetMasterUnitTable() { return unitTable; }
	public MasterUnitRarityTable GetMasterUnitRarityTable() { return unitRarityTable; }
	public MasterHeroLevelMagnificationTable GetMasterHeroLevelMagnificationTable() { return heroLevelMagnificationTable; }
	public MasterVehicleLevelMagnificationTable GetMasterVehicleLevelMagnificationTable() { return vehicleLevelMagnificationTable; }
	public MasterBeastLevelMagnificationTable GetMasterBeastLevelMaxHPMagnificationTable() { return beastLevelMaxHPMagnificationTable; }
	public MasterBeastLevelMagnificationTable GetMasterBeastLevelAttackMagnificationTable() { return beastLevelAttackMagnificationTable; }
	public MasterActiveSkillTable GetMasterActiveSkillTable() { return activeSkillTable; }
	public MasterPassiveSkillTable GetMasterPassiveSkillTable() { return passiveSkillTable; }
	public MasterWeaponTable GetMasterWeaponTable() { return weaponTable; }
	public MasterRaceTable GetMasterRaceTable() { return raceTable; }
	public MasterDefenseTable GetMasterDefenseTable() { return defenseTable; }
	public MasterCompositionTable GetMasterCompositionTable() { return compositionTable; }
	public MasterItemTable GetMasterItemTable() { return itemTable; }
	public MasterShopTable GetMasterShopTable() { return shopTable; }
	public MasterShopItemTable GetMasterShopItemTable() { return shopItemTable; }
	public MasterShopRandomTable GetMasterShopRandomTable() { return shopRandomTable; }
	public MasterGachaTable GetMasterGachaTable() { return gachaTable; }
	public MasterGachaItemTable GetMasterGachaItemTable() { return gachaItemTable; }
	public MasterPaymentTable GetMasterPaymentTable() { return paymentTable; }
	public MasterLoginBonusTable GetMasterLoginBonusTable() { return loginBonusTable; }
	public MasterAchievementTable GetMasterAchievementTable() { return achievementTable; }
	public MasterQuestMapTable GetMasterQuestMapTable() { return questMapTable; }
	public MasterQuestMissionTable GetMasterQuestMissionTable() { return questMissionTable; }
	public MasterQuestStageTable GetMasterQuestStageTable() { return questStageTable; }
	public MasterQuestStageTable GetMasterChallengeTowerStageTable() { return challengeTowerStageTable; }
	public MasterQuestStageTable GetMasterAdventStageTable() { return adventStageTable; }
	public MasterQuestStageTable GetMasterDefensiveBattleStageTable() { return defensiveBattleStageTable; }
	public MasterQuestStageTable GetMasterTutorialStageTable() { return tutorialStageTable; }
	public MasterQuestStageInfoTable GetMasterQuestStageInfoTable() { return questStageInfoTable; }
	public MasterQuestStageInfoTable GetMasterChallengeTowerStageInfoTable() { return challengeTowerStageInfoTable; }
	public MasterQuestStageInfoTable GetMasterAdventStageInfoTable() { return adventStageInfoTable; }
	public MasterQuestStageInfoTable GetMasterDefensiveBattleStageInfoTable() { return defensiveBattleStageInfoTable; }
	public MasterQuestStageInfoTable GetMasterTutorialStageInfoTable() { return tutorialStageInfoTable; }
	public MasterAdventTable GetMasterAdventTable() { return adventTable; }
	public MasterDefensiveBattleTable GetMasterDefensiveBattleTable() { return defensiveBattleTable; }
	public MasterDefensiveBattleRewardTable GetMasterDefensiveBattleRewardTable() { return defensiveBattleRewardTable; }
	public MasterPvpTable GetMasterPvpMasterTable() { return pvpTable; }
	public MasterTutorialEventTable GetMasterTutorialEventTable() { return tutorialEventTable; }
	public MasterTutorialPlatoonTable GetMasterTutorialPlatoonTable() { return tutorialPlatoonTable; }
}
