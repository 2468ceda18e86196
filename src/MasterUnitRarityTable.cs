/*
 * Holds unit rarity records in the inherited list and answers lookups by scanning it from the
 * start. Records come either from CSV text through ImportCsv or from a parsed dictionary through
 * Load. Load reads a shared key list and rows of values under the UnitRarityMaster entry. It
 * builds each record by applying that row's key-value pairs one at a time. The single-result
 * finders return the first match or null, and the FindAll finders return an empty list when
 * nothing matches.
 */
using System.Collections.Generic;
using System.IO;

[System.Serializable]
public class MasterUnitRarityTable : MasterTable<MasterUnitRarityRecord>
{
	public const string JSON_KEY = "UnitRarityMaster";

	public MasterUnitRarityTable()
	{
	}

	public MasterUnitRarityRecord Find(int unit_rarity_id)
	{
		return this.list.Find((MasterUnitRarityRecord m) => m.unit_rarity_id == unit_rarity_id);
	}

	public List<MasterUnitRarityRecord> FindAllByUnitId(int unit_master_id)
	{
		return this.list.FindAll((MasterUnitRarityRecord m) => m.unit_master_id == unit_master_id);
	}

	public List<MasterUnitRarityRecord> FindAllByRarity(int rarity)
	{
		return this.list.FindAll((MasterUnitRarityRecord m) => m.rarity == rarity);
	}

	/// <summary>
	/// Both fields must match. For (10, 3) only a record with unit_master_id 10 and rarity 3 is
	/// returned, or null if that unit has no row for rarity 3.
	/// </summary>
	public MasterUnitRarityRecord FindByUnitIdRarity(int unit_master_id, int rarity)
	{
		return this.list.Find((MasterUnitRarityRecord m) => m.unit_master_id == unit_master_id && m.rarity == rarity);
	}

	public static MasterUnitRarityTable ImportCsv(string csvText)
	{
		MasterUnitRarityTable result = new MasterUnitRarityTable();
		// Fields are read by position from column 1 upward, so column 0 of each row is never read,
		// and the column order must match the constructor arguments below.
		CsvUtil.CsvReader csvReader = new CsvUtil.CsvReader(new StringReader(csvText), 4);
		for (int i = 0; i < csvReader.Length; i++)
		{
			CsvUtil.Record record = csvReader.GetRecord(i);
			int unit_rarity_id = record.GetInt(1);
			int unit_master_id = record.GetInt(2);
			int rarity = record.GetInt(3);
			int hp = record.GetInt(4);
			int atk = record.GetInt(5);
			int def = record.GetInt(6);
			int mnd = record.GetInt(7);
			int agi = record.GetInt(8);
			int skill = record.GetInt(9);
			int exceed_skill = record.GetInt(10);
			int awa = record.GetInt(11);
			int mov = record.GetInt(12);
			int magic_avoid = record.GetInt(13);
			int physical_avoid = record.GetInt(14);
			int magic_resist = record.GetInt(15);
			int physical_resist = record.GetInt(16);
			MasterUnitRarityRecord record2 = new MasterUnitRarityRecord(unit_rarity_id, unit_master_id, rarity, hp, atk, def, mnd, agi, skill, exceed_skill, awa, mov, magic_avoid, physical_avoid, magic_resist, physical_resist);
			result.Add(record2);
		}
		return result;
	}

	public static MasterUnitRarityTable Load(Dictionary<string, object> dic)
	{
		// The key is written as a literal rather than JSON_KEY, so the two must stay equal. A
		// missing entry yields null, not an empty table.
		if (!DictionaryUtility.ContainsStringKey("UnitRarityMaster", dic))
		{
			return null;
		}
		MasterUnitRarityTable masterUnitRarityTable = new MasterUnitRarityTable();
		Dictionary<string, object> dictionary = dic["UnitRarityMaster"] as Dictionary<string, object>;
		List<object> key_ = dictionary[MasterTable<MasterUnitRarityRecord>.KEY_NAME] as List<object>;
		List<object> list = dictionary[MasterTable<MasterUnitRarityRecord>.VALUE_NAME] as List<object>;
		for (int i = 0; i < list.Count; i++)
		{
			List<object> value_ = list[i] as List<object>;
			// Each value row is paired with the same key list. If the conversion gives null,
			// LoadRecord returns null and that null is what reaches Add.
			MasterUnitRarityRecord record = MasterUnitRarityTable.LoadRecord(MasterTable<MasterUnitRarityRecord>.ConvertFakeJson(key_, value_));
			masterUnitRarityTable.Add(record);
		}
		Debug.Log("UnitRarityMaster: " + masterUnitRarityTable.list.Count);
		return masterUnitRarityTable;
	}

	private static MasterUnitRarityRecord LoadRecord(Dictionary<string, object> dic)
	{
		if (dic == null)
		{
			return null;
		}
		MasterUnitRarityRecord masterUnitRarityRecord = new MasterUnitRarityRecord();
		foreach (KeyValuePair<string, object> pair in dic)
		{
			masterUnitRarityRecord.FieldUpdate(pair);
		}
		return masterUnitRarityRecord;
	}
}
