/// <summary>
/// 進化Mixのデータ　
/// </summary>
public class EvolutionMixData : LevelUpMixData
{
    /// <summary>
    /// 必要金額
    /// </summary>
    public override int Cost
    {
        get
        {
            int cost = 0;

            UnitContainer unitContainer = this.BaseUnitData;

            if (unitContainer == null)
            {
                return cost;
            }

            UnitStatus status = unitContainer.UnitStatus;

            // The cost is rankup_gold from the composition record for the rarity one above the
            // current one; rarity 3 looks up record 4. It stays 0 when there is no base unit or no
            // matching record.
            int next_rarity = status.Rarity + 1;

            MasterCompositionRecord record = this.FindCompositionMaster(next_rarity);

            if (record != null)
            {
                cost = record.rankup_gold;
            }

            return cost;
        }
    }

    /// <summary>
    /// コンストラクタ
    /// [引数] 一度に選択できる素材数
    /// </summary>
    public EvolutionMixData(int materialMax) : base(materialMax)
    {

    }
}
