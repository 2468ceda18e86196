
/// <summary>
/// ユニットパラメータコンテナ
/// </summary>
public class UnitParametersContainer
{
	/// <summary>
	/// ユニットマスターデータ
	/// </summary>
	private MasterUnitRecord masterUnitRecord;

	/// <summary>
	/// ユニットマスターデータ
	/// </summary>
	public MasterUnitRecord MasterUnitRecord
	{
		get { return masterUnitRecord; }
	}

	/// <summary>
	/// The constructor is private, so instances are made only through the CreateInstance overloads.
	/// </summary>
	private UnitParametersContainer()
	{
	}

	/// <summary>
	///　マスターデータから生成
	/// </summary>
	/// <returns></returns>
	public static UnitParametersContainer CreateInstance(MasterUnitRecord unitRecord)
	{
		UnitParametersContainer instance = new UnitParametersContainer();

		if (!instance.Initialize(unitRecord))
		{
			return null;
		}

		return instance;
	}

	/// <summary>
	/// 名前からマスターデータを取得して生成
	/// </summary>
	/// <returns></returns>
	public static UnitParametersContainer CreateInstance(string unitName)
	{
		// An unknown name logs an error and returns null, so callers must check the result.
		MasterUnitRecord masterUnitRecord = PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable().FindByName(unitName);

		if ( masterUnitRecord == null )
		{
			UnityEngine.Debug.LogError(unitName + "のMasterUnitRecord取得に失敗");
			return null;			
		}

		return CreateInstance(masterUnitRecord);
	}

	/// <summary>
	/// マスターIDからマスターデータを取得して生成
	/// </summary>
	/// <returns></returns>
	public static UnitParametersContainer CreateInstance(int masterID)
	{
		// An unknown master ID logs an error and returns null, as the name lookup does.
		MasterUnitRecord masterUnitRecord = PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable().Find(masterID);

		if( masterUnitRecord == null)
		{
			UnityEngine.Debug.LogError("MasterID:" + masterID + "のMasterUnitRecord取得に失敗");
			return null;			
		}

		return CreateInstance(masterUnitRecord);		
	}

	~UnitParametersContainer()
	{
	}

	/// <summary>
	/// マスターデータで初期化
	/// </summary>
	private bool Initialize(MasterUnitRecord masterUnitRecord)
	{		
		this.masterUnitRecord = masterUnitRecord;
		return true;
	}

	/// <summary>
	/// パラメータレコード取得
	/// </summary>
	/// <returns>The parameters record.</returns>
	public UnitParametersRecord getParametersRecord(int rarity, int level)
	{
		UnitClassType classType = masterUnitRecord.UnitClassType;

		// The unit's class type picks the record kind: Hero, MagicCircle and SummonRock share
		// HeroParametersRecord, Vehicle and SummonBeast get their own records, and any other type
		// returns null.
		switch(classType)
		{
		case UnitClassType.Hero:
		case UnitClassType.MagicCircle:
		case UnitClassType.SummonRock:
			return new HeroParametersRecord(MasterUnitRecord, rarity, level);
		case UnitClassType.Vehicle:
			return new VehicleParametersRecord(MasterUnitRecord, rarity, level);
		case UnitClassType.SummonBeast:
			return new BeastParametersRecord(MasterUnitRecord, rarity, level);
		default:
			return null;
		}
	}
}
