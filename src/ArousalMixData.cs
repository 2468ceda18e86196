/// <summary>
/// 覚醒MIXのデータ
/// </summary>
public class ArousalMixData : LevelUpMixData
{
	/// <summary>
	/// 必要金額
	/// </summary>
	public override int Cost
	{
		get
		{
			int cost = 0;

			UnitContainer unitContainer = BaseUnitData;

			if ( unitContainer == null )
			{
				return cost;
			}

			// The cost is limitbreak_gold from the composition record for the next limit break
			// count; a count of 2 looks up record 3. It stays 0 when there is no base unit or no
			// matching record.
			int next_limit_break_count = unitContainer.LimitBreakCount + 1;

			MasterCompositionRecord record = PlayerData.Instance.GetMasterDataManager().GetMasterCompositionTable().Find(next_limit_break_count);

			if (record != null)
			{
				cost = record.limitbreak_gold;
			}

			return cost;
		}
	}

	/// <summary>
	/// コンストラクタ
	/// [引数] 素材上限数
	/// </summary>
	public ArousalMixData( int materialMax ) : base(materialMax)
	{

	}
}
