/*
 * Holds one level-up combination: a base unit plus a fixed number of material slots, where a null
 * slot is empty. IsFull and EmptyMaterial scan the slots. Cost adds up the gold each material
 * needs, taken from the composition master table keyed by that material's rarity.
 */
using System.Security.Cryptography;

public class LevelUpMixData {

	private UnitContainer   baseUnitData;
	private UnitContainer[] materialData;
	private int             materialMax;

	public LevelUpMixData(int materialMax)
	{
		this.baseUnitData = null;
		this.materialData = new UnitContainer[materialMax];
		this.materialMax  = materialMax;
	}

	public MasterCompositionRecord FindCompositionMaster(int composition_id)
	{
		PlayerData              data   = PlayerData.Instance;
		MasterDataManager       manager= data.GetMasterDataManager();
		MasterCompositionTable  table  = manager.GetMasterCompositionTable();

		return table.Find(composition_id);
	}

	public UnitContainer[] MaterialData {
		get { return materialData; }
		set { materialData = value; }
	}
	public UnitContainer BaseUnitData {
		get { return baseUnitData; }
		set { baseUnitData = value; }
	}
	public int MaterialMax {
		get { return materialMax; }
	}
	public bool IsFull()
	{
		// A zero-length slot array counts as both full and empty.
		for(int i = 0; i < MaterialData.Length; i++)
		{
			if (MaterialData[i] == null)
				return false;
		}
		return true;
	}
	public bool EmptyMaterial()
	{
		for(int i = 0; i < MaterialData.Length; i++)
		{
			if (MaterialData[i] != null)
				return false;
		}
		return true;
	}
	public virtual int Cost {
		get {
			int cost = 0;

			for(int i = 0; i < MaterialData.Length; i++)
			{
				if (MaterialData[i] == null)
					continue;
					
				// Rarity serves as the composition ID. For example, materials of rarity 1 and 3
				// cost the levelup_gold of records 1 and 3 added together.
				int rarity = MaterialData[i].UnitStatus.Rarity;
				MasterCompositionRecord masterData = FindCompositionMaster(rarity);
				cost += masterData.levelup_gold;
			}
			return cost;
		}
	}

}
