/*
 * Builds a table of spawn entries for each stage, either from CSV text through ImportCsv or from a
 * parsed dictionary through Load, and answers lookups by stage and spawn number. Load picks the
 * dictionary key from the quest type. It passes the shared key names and each row's values to
 * ConvertFakeJson, then fills a new record from the result through LoadRecord. Both loaders add
 * rows in their original order, and the lookups depend on that order when entries repeat.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

[System.Serializable]
public class MasterQuestStageInfoTable : MasterTable<MasterQuestStageInfoRecord>
{
	public MasterQuestStageInfoTable () : base () { }

	/// <summary>
	/// Returns every entry of the stage in table order; List.FindAll gives an empty list, not null,
	/// when the stage has none.
	/// </summary>
	public List<MasterQuestStageInfoRecord> FindAll(int stage_id)
	{
	    return list.FindAll (
	        delegate (MasterQuestStageInfoRecord m) {
                return m.stage_id == stage_id;
	        }
	    );
	}

    /// <summary>
    /// Returns only the first entry that matches both the stage and the spawn number, or null when
    /// none matches.
    /// </summary>
    public MasterQuestStageInfoRecord FindBySpawnNo(int stage_id, int spawn_no)
	{
	    return list.Find (
	        delegate (MasterQuestStageInfoRecord m) {
                return m.stage_id == stage_id && m.spawn_no == spawn_no;
	        }
	    );
	}

	/**
	 * TextからインポートするStaticメソッド.
	 */
	public static MasterQuestStageInfoTable ImportCsv(string csvText)
	{
		MasterQuestStageInfoTable table = new MasterQuestStageInfoTable();
		
		CsvUtil.CsvReader reader = new CsvUtil.CsvReader(new StringReader(csvText), 4);
		for(int i = 0; i < reader.Length; i++) {
			CsvUtil.Record record = reader.GetRecord(i);
			int csv_id = record.GetInt(1);
			int stage_id = record.GetInt(2);
			float time = record.GetFloat(3);
			int spawn = record.GetInt(4);
			int xy = record.GetInt(5);
			string stitch_name = record.GetString(6);
			int round_number = record.GetInt(7);
			int pop_type = record.GetInt(8);
			int pop = record.GetInt(9);
			int delete_type = record.GetInt(10);
			// bool.Parse accepts only true or false text, ignoring case and surrounding spaces,
			// and throws on anything else, which stops the whole import.
			bool LastBoss = bool.Parse(record.GetString(11));
			string uri = record.GetString(12);
			MasterQuestStageInfoRecord data = new MasterQuestStageInfoRecord(csv_id, stage_id, time, spawn, xy, stitch_name, round_number, pop_type, pop, delete_type, LastBoss,uri);
			table.Add(data);
		}
		return table;
	}

	public static MasterQuestStageInfoTable Load(QuestType questType, Dictionary<string, object> dic)
	{
		string mst = "QuestStageInfoMaster";
		// Any quest type not listed keeps the initial key, so it reads the normal quest stage
		// info.
		switch (questType)
		{
			case QuestType.NormalQuest: 
				mst = "QuestStageInfoMaster";
                break;
			case QuestType.ChallengerOfTower: 
				mst = "ChallengeTowerStageInfoMaster";
                break;
			case QuestType.Advent: 
				mst = "AdventStageInfoMaster";
                break;
			case QuestType.DefensiveBattle: 
				mst = "DefensiveBattleStageInfoMaster";
                break;
			case QuestType.Tutorial: 
				mst = "TutorialStageInfoMaster";
                break;
            default: break;
		}

		if (DictionaryUtility.ContainsStringKey(mst, dic))
		{
			MasterQuestStageInfoTable table = new MasterQuestStageInfoTable();
			Dictionary<string, object> srcDic = dic[mst] as Dictionary<string, object>;

			List<object> keyNames = srcDic[MasterTable.KEY_NAME] as List<object>;
			List<object> records = srcDic[MasterTable.VALUE_NAME] as List<object>;
			for (int i = 0; i < records.Count; ++i)
			{
				List<object> recordList = records[i] as List<object>;
				MasterQuestStageInfoRecord record = LoadRecord(ConvertFakeJson(keyNames, recordList));
				table.Add(record);
			}
			Debug.Log(mst + ": " + table.list.Count);
			return table;
		} else {
			return null;
		}
	}

	private static MasterQuestStageInfoRecord LoadRecord(Dictionary<string, object> dic)
	{
		// A null dictionary yields a null record; otherwise each key/value pair is handed to
		// FieldUpdate on a new record.
		if (dic == null) return null;
		MasterQuestStageInfoRecord record = new MasterQuestStageInfoRecord();
		
		foreach (KeyValuePair<string, object> field in dic)
		{
			record.FieldUpdate(field);
		}

		return record;
	}
}
