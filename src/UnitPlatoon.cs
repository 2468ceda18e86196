/*
 * Holds one party for a quest: a hero, an optional vehicle, a summoner unit built from those two,
 * and an array of summon beasts. The SetPlatoon overloads and most CreateInstance factories funnel
 * into SetHeroUnit, SetVehicle and SetSummonBeasts. The summoner is rebuilt only by a call that
 * passes buildSummonerUnit true, so the hero must be stored before that call, and QuestType must
 * already be set because PvP leaves the vehicle out of the merge. Serial IDs and vehicle master
 * IDs are resolved through PlayerData's unit manager. ShortenSummonBeasts compacts the summon
 * array, and the static Equals methods compare vehicles by ID and summons by serial ID, slot by
 * slot.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

//===================================================================================
// UnitPlatoon
//===================================================================================
[System.Serializable]
public class UnitPlatoon
{
    //-----------------------------------------------------------------------
    private UnitPlatoon()
    {
    }

    //-----------------------------------------------------------------------
    private UnitPlatoon(QuestType questType)
    {
        // Sets questType before any SetPlatoon call, so a summoner build inside SetVehicle already
        // sees the right quest type.
        this.questType = questType;
    }

    #region variable
    //-----------------------------------------------------------------------
	// Inspectorで見えるように.[System.Serializable]属性をclassに付与する必要がある
    [SerializeField]
    private QuestType questType; //<! クエストタイプ

    //-----------------------------------------------------------------------
    [SerializeField]
    private UnitContainer summonerUnitContainer = null; //<! ユニットコンテナ(自動作成されるので、MakeSummonerUnit関数でのみ生成する)

    //-----------------------------------------------------------------------
    [SerializeField]
    private UnitContainer heroUnitContainer = null; //<! ユニットコンテナ

    //-----------------------------------------------------------------------
    [SerializeField]
    private UnitContainer vehicleUnitContainer = null; //<! ユニットコンテナ

    //-----------------------------------------------------------------------
    [SerializeField]
    private UnitContainer[] summonBeastUnitContainerArray; //<! ユニットコンテナの配列
    #endregion // variable

    #region Property
    //-----------------------------------------------------------------------
    public QuestType QuestType
    {
        get { return questType; }
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// 主人のユニットコンテナ
    /// </summary>
    /// <value>The hero unit container.</value>
    public UnitContainer SummonerUnitContainer
    {
        // Written only by BuildSummonerUnit and by SetPlatoon copying another platoon.
        get { return summonerUnitContainer; }
        private set { summonerUnitContainer = value; }
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// 主人のユニットコンテナ
    /// </summary>
    /// <value>The hero unit container.</value>
    public UnitContainer HeroUnitContainer
    {
        get { return heroUnitContainer; }
        private set { heroUnitContainer = value; }
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// 乗り物ユニットコンテナ
    /// </summary>
    /// <value>The hero unit container.</value>
    public UnitContainer VehicleUnitContainer
    {
        get { return vehicleUnitContainer; }
        private set { vehicleUnitContainer = value; }
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// ユニットコンテナの配列
    /// </summary>
    /// <value>The unit container array.</value>
    public UnitContainer[] SummonBeastUnitContainerArray
    {
        // May hold null slots until ShortenSummonBeasts runs. After a padded shorten it has at
        // least five slots.
        get { return summonBeastUnitContainerArray; }
        private set { summonBeastUnitContainerArray = value; }
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// ユニットコンテナの配列(既存コードのネーミングに合わせた名前に変更する)
    /// </summary>
    /// <value>The unit container array.</value>
    public UnitContainer[] BattleUnitContainerArray
    {
        // Reads and writes the same field as SummonBeastUnitContainerArray, so both names always
        // see one array.
        get { return summonBeastUnitContainerArray; }
        private set { summonBeastUnitContainerArray = value; }
    }

    #endregion // Property

    #region method
    //-----------------------------------------------------------------------
    /// <summary>
	/// 召喚獣ユニットを除外
    /// </summary>
    /// <param name="summonBeastShortenFlag">if set to <c>true</c> 配列を整理する</param>
    public bool RemoveSummonUnit(ulong serialID,  bool summonBeastShortenFlag = true)
    {
        bool isRemove = false;
        // Only the first slot with a matching serial ID is cleared; any later slot with the same
        // ID stays.
        for (int index = 0; index < SummonBeastUnitContainerArray.Length; index++)
        {
            if (SummonBeastUnitContainerArray[index] == null || SummonBeastUnitContainerArray[index].SerialID != serialID)
            {
                continue;
            }

            SummonBeastUnitContainerArray[index] = null;
            isRemove = true;
            break;
        }

        if (!isRemove)
        {
            return false;
        }

        // Shortening removes every null slot, not just the one cleared here. For example, [A,
        // null, B] with B removed becomes [A, null, null] and then [A].
        if (summonBeastShortenFlag)
        {
            ShortenSummonBeasts(false);
        }

        return true;
    }

    //-----------------------------------------------------------------------
    /// <summary>
	/// プラトーンを設定
    /// </summary>
	/// <param name="newPlatoon">プラトーン情報</param>
    /// <param name="summonBeastShortenFlag">if set to <c>true</c> 指定配列を空詰めする</param>
    public void SetPlatoon(UnitPlatoon newPlatoon, bool summonBeastShortenFlag)
    {
        questType = newPlatoon.questType;
        // The summoner is copied as it is rather than rebuilt, so it still reflects the source's
        // hero, vehicle and quest type.
        SummonerUnitContainer = newPlatoon.SummonerUnitContainer;
        HeroUnitContainer = newPlatoon.HeroUnitContainer;
        VehicleUnitContainer = newPlatoon.VehicleUnitContainer;

        int arrayCount = newPlatoon.SummonBeastUnitContainerArray.Length;
        // A fresh array is made, so later nulling or compacting of this platoon's slots leaves the
        // source's array unchanged. The containers themselves are shared references.
        SummonBeastUnitContainerArray = new UnitContainer[arrayCount];
        for (int index = 0; index < arrayCount; index++)
        {
            SummonBeastUnitContainerArray[index] = newPlatoon.SummonBeastUnitContainerArray[index];
        }

        if (!summonBeastShortenFlag)
        {
            return;
        }

        ShortenSummonBeasts(false);
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// プラトーンを設定
    /// </summary>
    public void SetPlatoon(UnitContainer heroUnitContainer, int vehicleMasterId, ulong id_1, ulong id_2, ulong id_3, ulong id_4, ulong id_5, bool summonBeastShortenFlag)
    {
        // The hero is stored without a build so that the vehicle step, which does build, merges
        // the new hero with the new vehicle in a single build.
        SetHeroUnit(heroUnitContainer, false);
        SetVehicle(vehicleMasterId, true);
        SetSummonBeasts(id_1, id_2, id_3, id_4, id_5, summonBeastShortenFlag);
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// プラトーンを設定
    /// </summary>
    public void SetPlatoon(UnitContainer heroUnitContainer, int vehicleMasterId)
    {
        SetHeroUnit(heroUnitContainer, false);
        SetVehicle(vehicleMasterId, true);
        // All five IDs are zero. Any ID that FindUnitBySerialID does not resolve is dropped before
        // the array is stored.
        SetSummonBeasts(0, 0, 0, 0, 0, true);
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// プラトーンを設定
    /// </summary>
    /// <param name="unitContainerArray">unit container array</param>
    /// <param name="summonBeastShortenFlag">if set to <c>true</c> 指定配列を空詰めする</param>
    public void SetPlatoon(UnitContainer heroUnitContainer, UnitContainer vehicleUnitContainer, UnitContainer[] summonBeastUnitContainerArray, bool summonBeastShortenFlag)
    {
        SetHeroUnit(heroUnitContainer, false);
        // The summoner is rebuilt only when a hero is given, because MakeSummonerUnit reads the
        // hero's record and status. With a null hero, the previous SummonerUnitContainer stays.
        SetVehicle(vehicleUnitContainer, heroUnitContainer != null);
        SetSummonBeasts(summonBeastUnitContainerArray, summonBeastShortenFlag);
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// プラトーンを設定
    /// </summary>
    /// <param name="unitContainerArray">unit container array</param>
    /// <param name="summonBeastShortenFlag">if set to <c>true</c> 指定配列を空詰めする</param>
    public void SetPlatoon(UnitContainer heroUnitContainer, UnitContainer vehicleUnitContainer, ulong[] summonBeastSerialIDArray, bool summonBeastShortenFlag)
    {
        SetHeroUnit(heroUnitContainer, false);
        SetVehicle(vehicleUnitContainer, heroUnitContainer != null);
        SetSummonBeasts(summonBeastSerialIDArray, summonBeastShortenFlag);
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// 主人ユニットを設定
    /// </summary>
    public void SetHeroUnit(UnitContainer heroUnitContainer, bool buildSummonerUnit)
    {
        HeroUnitContainer = heroUnitContainer;

        // Callers that set the vehicle next pass false here, so the summoner is built once, after
        // both units are in place.
        if (!buildSummonerUnit)
        {
            return;
        }

        BuildSummonerUnit();
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// 乗り物ユニットを設定
    /// </summary>
    public void SetVehicle(UnitContainer vehicleUnitContainer, bool buildSummonerUnit)
    {
        VehicleUnitContainer = vehicleUnitContainer;

        // The build uses whatever HeroUnitContainer currently holds, so the hero must be set
        // before this call.
        if (!buildSummonerUnit)
        {
            return;
        }

        BuildSummonerUnit();
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// 乗り物ユニットを設定
    /// </summary>
    public void SetVehicle(int vehicleMasterId, bool buildSummonerUnit)
    {
        // The vehicle is looked up in the player's unit manager by master ID. If that lookup gives
        // null, MakeSummonerUnit returns a hero copy without vehicle stats.
        SetVehicle(PlayerData.Instance.GetUserUnitManager().FindVehicleByMasterID(vehicleMasterId), buildSummonerUnit);
    }

    //-----------------------------------------------------------------------
    private void BuildSummonerUnit()
    {
        // Outside PvP, the vehicle's stats are merged into the summoner. In PvP the summoner is
        // built from the hero alone, as if no vehicle were set.
        if (QuestType != QuestType.PvP)
        {
            SummonerUnitContainer = MakeSummonerUnit(HeroUnitContainer, VehicleUnitContainer);    
        }
        else
        {
            SummonerUnitContainer = MakeSummonerUnit(HeroUnitContainer, null);
        }
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// 召喚獣ユニットを配列で指定
    /// </summary>
    /// <param name="unitContainerArray">unit container array</param>
    /// <param name="shortenFlag">if set to <c>true</c> 指定配列を空詰めする</param>
    public void SetSummonBeasts(UnitContainer[] summonBeastUnitContainerArray, bool shortenFlag)
    {
        // The caller's array is stored by reference. Shortening first compacts it in place, before
        // the field is replaced, so the caller sees its elements move. For example, [null, A, B]
        // becomes [A, B, B] in the caller's array and [A, B] in this platoon.
        SummonBeastUnitContainerArray = summonBeastUnitContainerArray;

        if (!shortenFlag)
        {
            return;
        }

        ShortenSummonBeasts(false);
    }

    //-----------------------------------------------------------------------
    public void SetSummonBeasts(ulong[] summonSerialIDs, bool shortenFlag)
    {
        // Serial IDs that do not resolve to a unit are skipped. The resulting array therefore has
        // no null slots, and its length is at most the number of IDs.
        List<UnitContainer> unitContainerList = new List<UnitContainer>();
        for (int index = 0; index < summonSerialIDs.Length; index++)
        {
            UnitContainer unitContainer = PlayerData.Instance.GetUserUnitManager().FindUnitBySerialID(summonSerialIDs[index]);
            if (unitContainer == null)
            {
                continue;
            }

            unitContainerList.Add(unitContainer);
        }

        SetSummonBeasts(unitContainerList.ToArray(), shortenFlag);
    }

    //-----------------------------------------------------------------------
    public void SetSummonBeasts(ulong id_1, ulong id_2, ulong id_3, ulong id_4, ulong id_5, bool shortenFlag)
    {
        // The five IDs are packed in slot order, so the resolved units keep that order.
        ulong[] serialIDArray = new ulong[]
        {
            id_1,
            id_2,
            id_3,
            id_4,
            id_5,
        };

        SetSummonBeasts(serialIDArray, shortenFlag);
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// 配列の空詰め
    /// </summary>
    public void ShortenSummonBeasts(bool paddingFlag)
    {
        // Two indices compact the array in place: empty scans every slot and noempty marks the
        // next slot to fill, so the non-null units keep their order.
        int arrayCount = SummonBeastUnitContainerArray.Length;
        int noempty = 0;
        for (int empty = 0; empty < arrayCount; empty++)
        {
            if (SummonBeastUnitContainerArray[empty] == null)
            {
                continue;
            }

            SummonBeastUnitContainerArray[noempty] = SummonBeastUnitContainerArray[empty];
            noempty++;
        }
        UnitContainer[] shortenSummonBeastUnitContainerArray = SummonBeastUnitContainerArray;
        if (paddingFlag)
        {
            // Padding yields at least five slots, or more if the array was longer. For example,
            // [A, null, B, null] gives noempty 2 and the five-slot array [A, B, null, null, null];
            // without padding it gives [A, B].
            shortenSummonBeastUnitContainerArray = new UnitContainer[Mathf.Max(5, arrayCount)];
            for (int canSet = 0; canSet < noempty; canSet++)
            {
                shortenSummonBeastUnitContainerArray[canSet] = SummonBeastUnitContainerArray[canSet];
            }
            // Sets the slots from noempty up to index 4 to null. Any slots past index 4 in a
            // longer array keep the null they started with.
            for (int notSet = noempty; notSet < 5; notSet++)
            {
                shortenSummonBeastUnitContainerArray[notSet] = null;
            }
        }
        else
        {
            shortenSummonBeastUnitContainerArray = new UnitContainer[noempty];
            for (int index = 0; index < noempty; index++)
            {
                shortenSummonBeastUnitContainerArray[index] = SummonBeastUnitContainerArray[index];
            }         
        }

        // The field always ends up pointing at a newly made array, so the result never aliases an
        // array handed in earlier.
        SummonBeastUnitContainerArray = shortenSummonBeastUnitContainerArray;
    }

    //-----------------------------------------------------------------------
	/// <summary>
    /// プラトーン内に召喚獣が含まれているかどうか
    /// </summary>
    public bool ContainsSummon(UnitContainer summon)
    {
        // Matches by SerialID, not by reference, and skips null slots. summon itself must not be
        // null, since its SerialID is read.
        foreach(UnitContainer summonBeast in SummonBeastUnitContainerArray)
        {
            if (summonBeast == null)
            {
                continue;
            }

            if (summonBeast.SerialID == summon.SerialID)
            {
                return true;
            }
        }

        return false;
    }

    //-----------------------------------------------------------------------
    /// <summary>
	/// 複製
    /// </summary>
	public UnitPlatoon Duplicate(bool paddingFlag)
    {
        // The copy gets its own summon array, so shortening it here leaves this platoon's slots
        // untouched. With paddingFlag true the copy has at least five slots; otherwise it has no
        // nulls.
        UnitPlatoon newPlatoon = UnitPlatoon.CreateInstance(this, false);

        newPlatoon.ShortenSummonBeasts(paddingFlag);

        return newPlatoon;
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// インスタンスを生成
    /// </summary>
    public static UnitPlatoon CreateInstance(UnitPlatoon unitPlatoon, bool summonBeastsShortenFlag)
    {
        // The parameterless constructor leaves questType at its default, but SetPlatoon then
        // copies questType from the source, so the copy keeps it.
        UnitPlatoon newUnitPlatoon = new UnitPlatoon();

        // unitContainerArrayが何も設定されていない時点ではsummonBeastsShortenFlagの値は無関係
        newUnitPlatoon.SetPlatoon(unitPlatoon, summonBeastsShortenFlag);

        return newUnitPlatoon;
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// インスタンスを生成
    /// </summary>
    public static UnitPlatoon CreateInstance(QuestType questType, UnitContainer heroUnitContainer, int vehicleMasterId, ulong id_1, ulong id_2, ulong id_3, ulong id_4, ulong id_5, bool summonBeastsShortenFlag)
    {
        // questType goes into the constructor, ahead of SetPlatoon, because the build inside
        // SetVehicle reads QuestType to decide whether to merge the vehicle.
        UnitPlatoon newUnitPlatoon = new UnitPlatoon(questType);

        // unitContainerArrayが何も設定されていない時点ではsummonBeastsShortenFlagの値は無関係
        newUnitPlatoon.SetPlatoon(heroUnitContainer, vehicleMasterId, id_1, id_2, id_3, id_4, id_5, summonBeastsShortenFlag);

        return newUnitPlatoon;
    }

    //------------------------------------------------------------------------------
    /// <summary>
    /// インスタンスを生成
    /// </summary>
    public static UnitPlatoon CreateInstance(QuestType questType, UnitContainer heroUnitContainer, int vehicleMasterId)
    {
        // Same as the factory above, with all five summon IDs zero and shortening on.
        UnitPlatoon newUnitPlatoon = new UnitPlatoon(questType);

        // unitContainerArrayが何も設定されていない時点ではsummonBeastsShortenFlagの値は無関係
        newUnitPlatoon.SetPlatoon(heroUnitContainer, vehicleMasterId, 0, 0, 0, 0, 0, true);

        return newUnitPlatoon;
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// インスタンスを生成
    /// </summary>
    /// <param name="unitContainerArray">unit container array</param>
    /// <param name="summonBeastsShortenFlag">if set to <c>true</c> 指定配列を空詰めする</param>
	public static UnitPlatoon CreateInstance(QuestType questType, UnitContainer summonerUnit, UnitContainer vehicleUnit, UnitContainer[] summonBeastUnitContainerArray, bool summonBeastsShortenFlag)
    {
        // summonerUnit is used as the hero, and the summoner is built from it and vehicleUnit only
        // when summonerUnit is not null.
        UnitPlatoon newUnitPlatoon = new UnitPlatoon(questType);

        // unitContainerArrayが何も設定されていない時点ではsummonBeastsShortenFlagの値は無関係
        newUnitPlatoon.SetPlatoon(summonerUnit, vehicleUnit, summonBeastUnitContainerArray, summonBeastsShortenFlag);

        return newUnitPlatoon;
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// インスタンスを生成
    /// </summary>
    /// <param name="unitContainerArray">unit container array</param>
    /// <param name="summonBeastsShortenFlag">if set to <c>true</c> 指定配列を空詰めする</param>
    public static UnitPlatoon CreateInstance(QuestType questType, UnitContainer vehicleUnit, UnitContainer[] summonBeastUnitContainerArray, bool summonBeastsShortenFlag)
    {
        // The questType argument is forwarded with a null hero.
        return CreateInstance(questType, null, vehicleUnit, summonBeastUnitContainerArray, summonBeastsShortenFlag);
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// インスタンスを生成
    /// </summary>
    /// <param name="unitContainerArray">unit container array</param>
    /// <param name="summonBeastsShortenFlag">if set to <c>true</c> 指定配列を空詰めする</param>
    public static UnitPlatoon CreateInstance(UnitContainer summonerUnit, UnitContainer vehicleUnit, UnitContainer[] summonBeastUnitContainerArray, bool summonBeastsShortenFlag)
    {
        // QuestType.None is not PvP, so a given vehicle is merged into the summoner.
        return CreateInstance(QuestType.None, summonerUnit, vehicleUnit, summonBeastUnitContainerArray, summonBeastsShortenFlag);
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// 召喚するユニットコンテナを作成する
    /// </summary>
    /// <returns>The summon unit container.</returns>
    private static UnitContainer MakeSummonerUnit(UnitContainer heroUnitContainer, UnitContainer vehicleUnitContainer)
    {
        // The summoner starts as the container UnitContainer.CreateInstance makes from the hero.
        // Without a vehicle it is returned as is.
        UnitContainer summonUnitContainer = UnitContainer.CreateInstance(heroUnitContainer);

        if (vehicleUnitContainer != null)
        {
            // The base record takes the vehicle's prefab name with the hero's level and rarity.
            summonUnitContainer.UnitBaseRecord = new UnitBaseRecord(vehicleUnitContainer.UnitBaseRecord._UnitPrefabName, heroUnitContainer.UnitBaseRecord._Level, heroUnitContainer.UnitBaseRecord._Rarity);

            // HP, AP and the x part of move speed are summed; the skill interval list comes from
            // the vehicle; the rest comes from the hero; max level is fixed at 100. HP is reset to
            // the new MaxHP, for example 500 + 300 = 800. AP is read through the getter, which
            // halves it under Weak: hero AP 100 while Weak plus vehicle AP 50 stores 100.
            summonUnitContainer.UnitStatus.SetUnitStatus(
                heroUnitContainer.UnitStatus.Level,
                heroUnitContainer.UnitStatus.Rarity,
                heroUnitContainer.UnitStatus.MaxHP + vehicleUnitContainer.UnitStatus.MaxHP,
                heroUnitContainer.UnitStatus.AP + vehicleUnitContainer.UnitStatus.AP,
                heroUnitContainer.UnitStatus.DP,
                heroUnitContainer.UnitStatus.CP,
                heroUnitContainer.UnitStatus.MoveSpeed.x + vehicleUnitContainer.UnitStatus.MoveSpeed.x,
                heroUnitContainer.UnitStatus.SummoningCost,
                heroUnitContainer.UnitStatus.CoolDownIntervalTime,
                vehicleUnitContainer.UnitStatus.SkillActionIntervalTimeList,
                heroUnitContainer.UnitStatus.AttackSpanWaitType,
                heroUnitContainer.UnitStatus.UnitType,
                heroUnitContainer.UnitStatus.UnitClassType,
                heroUnitContainer.UnitStatus.WeaponType,
                heroUnitContainer.UnitStatus.DefenseType,
                heroUnitContainer.UnitStatus.RaceType,
                heroUnitContainer.UnitStatus.IsBoss,
                100
            );

            // SetUnitStatus does not touch HP recovery or skill data, so these are copied
            // afterwards: recovery from the hero, skills and passive type from the vehicle.
            summonUnitContainer.UnitStatus.HPRecoveryPerSec = heroUnitContainer.UnitStatus.HPRecoveryPerSec;
            summonUnitContainer.UnitStatus.ActiveSkillID1 = vehicleUnitContainer.UnitStatus.ActiveSkillID1;
            summonUnitContainer.UnitStatus.ActiveSkillID2 = vehicleUnitContainer.UnitStatus.ActiveSkillID2;
            summonUnitContainer.UnitStatus.PassiveSkillID = vehicleUnitContainer.UnitStatus.PassiveSkillID;
            summonUnitContainer.UnitStatus.PassiveSkillType = vehicleUnitContainer.UnitStatus.PassiveSkillType;
        }

        return summonUnitContainer;
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// プラトーンを比較
    /// </summary>
    public static bool EqualsPlatoon(UnitPlatoon a, UnitPlatoon b)
    {
        // True only when both the vehicle and the summons match.
        return (EqualsVehicle(a, b) && EqualsBattleUnits(a, b));
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// プラトーンの乗り物のみを比較
    /// </summary>
    public static bool EqualsVehicle(UnitPlatoon a, UnitPlatoon b)
    {
        // Two null platoons count as equal; one null against one non-null does not.
        bool isNullA = (a == null);
        bool isNullB = (b == null);
        if (isNullA != isNullB)
        {
            return false;
        }

        if (isNullA)
        {
            return true;
        }

        // Only vehicles are compared here, so two platoons with no vehicle are equal whatever
        // their heroes.
        isNullA = (a.VehicleUnitContainer == null);
        isNullB = (b.VehicleUnitContainer == null);
        if (isNullA != isNullB)
        {
            return false;
        }

        if (isNullA)
        {
            return true;
        }

        // Vehicles match by ID, so two distinct container objects with the same ID count as equal.
        if (a.VehicleUnitContainer.ID != b.VehicleUnitContainer.ID)
        {
            return false;
        }

        return true;
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// プラトーンの召喚獣のみを比較
    /// </summary>
    public static bool EqualsBattleUnits(UnitPlatoon a, UnitPlatoon b)
    {
        // Same null rule as EqualsVehicle: both null is equal, only one null is not.
        bool isNullA = (a == null);
        bool isNullB = (b == null);
        if (isNullA != isNullB)
        {
            return false;
        }

        if (isNullA)
        {
            return true;
        }

        // Lengths must match, so a padded [A, null, null, null, null] and a shortened [A] are
        // unequal. Shorten both the same way before comparing.
        if (a.SummonBeastUnitContainerArray.Length != b.SummonBeastUnitContainerArray.Length)
        {
            return false;
        }

        for (int index = 0; index < a.SummonBeastUnitContainerArray.Length; index++)
        {
            UnitContainer unitA = a.SummonBeastUnitContainerArray[index];
            UnitContainer unitB = b.SummonBeastUnitContainerArray[index];

            // A slot pair matches only when both are null or both hold units with the same serial
            // ID. Order matters, so [A, B] and [B, A] differ.
            if (unitA != null && unitB == null)
            {
                return false;
            }

            if (unitA == null && unitB != null)
            {
                return false;
            }

            if (unitA == null && unitB == null)
            {
                continue;
            }

            if (unitA.SerialID != unitB.SerialID)
            {
                return false;
            }
        }

        return true;
    }

    #endregion // method
}
