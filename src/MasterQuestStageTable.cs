/*
 * Holds stage definitions for every quest type and serves lookups by id, name, map position and
 * quest type. CSV import is split by quest type. Defensive Battle and Advent rows use a 21-column
 * layout that adds a quest id and a boss id, while every other type uses a 19-column layout. Those
 * two types build their own record classes into this same table. Load picks both the dictionary
 * key and the record factory from the quest type, so the same dictionary shape produces the
 * matching record class.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

[System.Serializable]
public class MasterQuestStageTable : MasterTable<MasterQuestStageRecord>
{
	public MasterQuestStageTable () : base () { }

	/// <summary>
	/// Returns the first stage with this id in table order, or null; if several rows share a stage
	/// id, the earliest one wins.
	/// </summary>
	public MasterQuestStageRecord Find(int stage_id)
	{
	    return list.Find (
	        delegate (MasterQuestStageRecord m) {
                return m.stage_id == stage_id;
	        }
	    );
	}
	/// <summary>
	/// Uses the string == operator, so matching is ordinal and case-sensitive, and a null name
	/// matches only a record whose name is null.
	/// </summary>
	public MasterQuestStageRecord FindByName(string name)
	{
	    return list.Find (
	        delegate (MasterQuestStageRecord m) {
                return m.name == name;
	        }
	    );
	}
	/// <summary>
	/// The map_id argument is compared against each record's map_type field and internal_id against
	/// map_internal_id; all three conditions must hold.
	/// </summary>
	public MasterQuestStageRecord FindByInternalID(QuestType questType, int map_id, int internal_id)
	{
	    return list.Find (
	        delegate (MasterQuestStageRecord m) {
				return m.QuestType == questType && m.map_type == map_id && m.map_internal_id == internal_id;
	        }
	    );
	}
	/// <summary>
	/// Returns a new list, empty rather than null when no stage has this quest type.
	/// </summary>
	public List<MasterQuestStageRecord> FindAll(QuestType questType)
	{
	    return list.FindAll (
	        delegate (MasterQuestStageRecord m) {
				return m.QuestType == questType;
	        }
	    );
	}

	/**
	 * TextからインポートするStaticメソッド.
	 */
	public static MasterQuestStageTable ImportCsv(QuestType questType, string csvText)
	{
		MasterQuestStageTable table = null;
		// Defensive Battle and Advent get their own parsers; NormalQuest, ChallengerOfTower,
		// Tutorial and any other type go through ImportCsvDefault.
		switch (questType)
		{
			case QuestType.DefensiveBattle: 
                table = ImportCsvDefensive(csvText);
                break;
			case QuestType.Advent: 
                table = ImportCsvAdvent(csvText);
                break;
            default:
                table = ImportCsvDefault(csvText);
                break;
		}
		return table;
	}

	/**
	 * TextからインポートするStaticメソッド.
	 */
	public static MasterQuestStageTable ImportCsvDefault(string csvText)
	{
		MasterQuestStageTable table = new MasterQuestStageTable();
		
		CsvUtil.CsvReader reader = new CsvUtil.CsvReader(new StringReader(csvText), 4);
		for(int i = 0; i < reader.Length; i++) {
			CsvUtil.Record record = reader.GetRecord(i);
			// Columns 1 through 19 map in order onto the constructor arguments; the name is in
			// column 2 here but in column 4 in the two 21-column layouts.
			int stage_id = record.GetInt(1);
			string name = record.GetString(2);
			int stage_num = record.GetInt(3);
			int item_drop = record.GetInt(4);
			int congestion = record.GetInt(5);
			string window = record.GetString(6);
			string furystart = record.GetString(7);
			string furyend = record.GetString(8);
			int cluster_power = record.GetInt(9);
			string clear = record.GetString(10);
			string timeover = record.GetString(11);
			string gameover = record.GetString(12);
			int MapType = record.GetInt(13);
			int pos = record.GetInt(14);
			int sort = record.GetInt(15);
			int heroexpType = record.GetInt(16);
			int clearexp = record.GetInt(17);
			int clear_base = record.GetInt(18);
			string xy = record.GetString(19);
			MasterQuestStageRecord data = new MasterQuestStageRecord(stage_id, name, stage_num, item_drop, congestion, window, furystart, furyend, cluster_power, clear, timeover, gameover, MapType, pos, sort, heroexpType, clearexp, clear_base, xy);
			table.Add(data);
		}

		return table;
	}

	/**
	 * TextからインポートするStaticメソッド.
	 */
	public static MasterQuestStageTable ImportCsvDefensive(string csvText)
	{
		MasterQuestStageTable table = new MasterQuestStageTable();

		CsvUtil.CsvReader reader = new CsvUtil.CsvReader(new StringReader(csvText), 4);
		for(int i = 0; i < reader.Length; i++) {
			CsvUtil.Record record = reader.GetRecord(i);
			// Columns 1 to 21 are read in order, but the constructor takes stage_num first, then
			// Quest_id and stage_id, so the argument order differs from the column order.
			int Quest_id = record.GetInt(1);
			int stage_id = record.GetInt(2);
			int stage_num = record.GetInt(3);
			string name = record.GetString(4);
			int item_drop = record.GetInt(5);
			int congestion = record.GetInt(6);
			int boss_id = record.GetInt(7);
			string window = record.GetString(8);
			string furystart = record.GetString(9);
			string furyend = record.GetString(10);
			int cluster_power = record.GetInt(11);
			string clear = record.GetString(12);
			string timeover = record.GetString(13);
			string gameover = record.GetString(14);
			int MapType = record.GetInt(15);
			int pos = record.GetInt(16);
			int sort = record.GetInt(17);
			int heroexpType = record.GetInt(18);
			int clearexp = record.GetInt(19);
			int clear_base = record.GetInt(20);
			string xy = record.GetString(21);
			// This record is stored in the same list as ordinary stage records, so the lookups
			// above can return it.
			MasterDefensiveBattleStageRecord data = new MasterDefensiveBattleStageRecord(stage_num, Quest_id, stage_id, name, item_drop, congestion, boss_id, window, furystart, furyend, cluster_power, clear, timeover, gameover, MapType, pos, sort, heroexpType, clearexp, clear_base, xy);
			table.Add(data);
		}
		
		return table;
	}

	/**
	 * TextからインポートするStaticメソッド.
	 */
	public static MasterQuestStageTable ImportCsvAdvent(string csvText)
	{
		MasterQuestStageTable table = new MasterQuestStageTable();

		// Uses the same 21-column layout and argument order as ImportCsvDefensive; only the record
		// class built from each row differs.
		CsvUtil.CsvReader reader = new CsvUtil.CsvReader(new StringReader(csvText), 4);
		for(int i = 0; i < reader.Length; i++) {
			CsvUtil.Record record = reader.GetRecord(i);
			int Quest_id = record.GetInt(1);
			int stage_id = record.GetInt(2);
			int stage_num = record.GetInt(3);
			string name = record.GetString(4);
			int item_drop = record.GetInt(5);
			int congestion = record.GetInt(6);
			int boss_id = record.GetInt(7);
			string window = record.GetString(8);
			string furystart = record.GetString(9);
			string furyend = record.GetString(10);
			int cluster_power = record.GetInt(11);
			string clear = record.GetString(12);
			string timeover = record.GetString(13);
			string gameover = record.GetString(14);
			int MapType = record.GetInt(15);
			int pos = record.GetInt(16);
			int sort = record.GetInt(17);
			int heroexpType = record.GetInt(18);
			int clearexp = record.GetInt(19);
			int clear_base = record.GetInt(20);
			string xy = record.GetString(21);
			MasterAdventStageRecord data = new MasterAdventStageRecord(stage_num, Quest_id, stage_id, name, item_drop, congestion, boss_id, window, furystart, furyend, cluster_power, clear, timeover, gameover, MapType, pos, sort, heroexpType, clearexp, clear_base, xy);
			table.Add(data);
		}
		
		return table;
	}

	public static MasterQuestStageTable Load(QuestType questType, Dictionary<string, object> dic)
	{
		string mst = "QuestStageMaster";
		// The default factory passes MasterQuestStageRecord as the type argument; only Advent and
		// Defensive Battle swap in a different record type.
		MasterQuestStageTable.CreateInstanceFromDic CreateInstance = new MasterQuestStageTable.CreateInstanceFromDic(MasterQuestStageRecord.CreateInstanceFromDic<MasterQuestStageRecord>);
		// As in the stage info table, an unlisted quest type keeps the normal quest key and the
		// default factory.
		switch (questType)
		{
			case QuestType.NormalQuest: 
				mst = "QuestStageMaster";
				CreateInstance = new MasterQuestStageTable.CreateInstanceFromDic(MasterQuestStageRecord.CreateInstanceFromDic<MasterQuestStageRecord>);
                break;
			case QuestType.ChallengerOfTower: 
				mst = "ChallengeTowerStageMaster";
				CreateInstance = new MasterQuestStageTable.CreateInstanceFromDic(MasterQuestStageRecord.CreateInstanceFromDic<MasterQuestStageRecord>);
                break;
			case QuestType.Advent: 
				mst = "AdventStageMaster";
				CreateInstance = new MasterQuestStageTable.CreateInstanceFromDic(MasterQuestStageRecord.CreateInstanceFromDic<MasterAdventStageRecord>);
                break;
			case QuestType.DefensiveBattle: 
				mst = "DefensiveBattleStageMaster";
				CreateInstance = new MasterQuestStageTable.CreateInstanceFromDic(MasterQuestStageRecord.CreateInstanceFromDic<MasterDefensiveBattleStageRecord>);
                break;
			case QuestType.Tutorial: 
				mst = "TutorialStageMaster";
				CreateInstance = new MasterQuestStageTable.CreateInstanceFromDic(MasterQuestStageRecord.CreateInstanceFromDic<MasterQuestStageRecord>);
                break;
            default: break;
		}

		// When the key is missing, the result is null rather than an empty table.
		if (DictionaryUtility.ContainsStringKey(mst, dic))
		{
			MasterQuestStageTable table = new MasterQuestStageTable();
			Dictionary<string, object> srcDic = dic[mst] as Dictionary<string, object>;

			// The entry is cast to a dictionary holding one list of key names shared by all rows
			// and one list of rows. Each row is a list of values that is passed together with
			// those key names to ConvertFakeJson.
			List<object> keyNames = srcDic[MasterTable.KEY_NAME] as List<object>;
			List<object> records = srcDic[MasterTable.VALUE_NAME] as List<object>;
			for (int i = 0; i < records.Count; ++i)
			{
				List<object> recordList = records[i] as List<object>;
				// The factory chosen above is used for every row, so a single Load builds all its
				// records with one factory.
				MasterQuestStageRecord record = CreateInstance(ConvertFakeJson(keyNames, recordList));
				table.Add(record);
			}
			Debug.Log(mst + ": " + table.list.Count);
			return table;
		} else {
			return null;
		}
	}

	// MasterQuestStageRecordのCreateInstanceFromDic別定義用
	private delegate MasterQuestStageRecord CreateInstanceFromDic(Dictionary<string, object> dic);
}
