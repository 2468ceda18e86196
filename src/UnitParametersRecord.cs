/*
 * Turns master-table rows into the stats of one unit at a given rarity and level, with one
 * subclass each for heroes, vehicles and beasts behind a shared abstract record. Each constructor
 * looks up the unit's rarity row and its level multipliers once through PlayerData's master data
 * manager and keeps them, and the getters then read or multiply those rows on every access. Types
 * and skill IDs come from the unit and rarity rows, while HP and attack are scaled by a level
 * multiplier and cut to whole numbers. The subclasses differ in which stats they scale, where the
 * multipliers come from and how they report the passive skill type.
 */
using UnityEngine;
using LorveVio;
using System;


#region UnitParametersRecord系

/************************************************************************************/
/// <summary>
/// A unit's stats at one rarity and level, read from the master tables by the Hero, Vehicle and
/// Beast records below.
/// </summary>
[System.Serializable]
public abstract class UnitParametersRecord
{
    /// <summary>
    /// Every stat is read-only and computed by the subclass; nothing is stored here.
    /// </summary>
    public abstract int _Rarity { get; }
    public abstract int _Level { get; }
    public abstract int _MaxHP { get; }
    public abstract int _Attack { get; }
    public abstract int _Defense { get; }
    public abstract float _Critical { get; }
    public abstract AttackSpanWaitType _AttackSpanWaitType { get; }
    public abstract float _MoveSpeed { get; }
    public abstract int _SummonCost { get; }
    public abstract float _SummonInterval { get; }
    public abstract int _Recovery { get; }
    public abstract float _SkillInterval0 { get; }
    public abstract float _SkillInterval1 { get; }
    public abstract WeaponType _WeaponType { get; }
    public abstract DefenseType _DefenseType { get; }
    public abstract RaceType _RaceType { get; }
    public abstract int _ActiveSkillID1 { get; }
    public abstract int _ActiveSkillID2 { get; }
    public abstract int _PassiveSkillID { get; }
    public abstract PassiveSkillType _PassiveSkillType { get; }
}

/************************************************************************************/
/// <summary>
/// ヒーロー用ユニットパラメーター
/// </summary>
[System.Serializable]
public class HeroParametersRecord : UnitParametersRecord
{
    /// <summary>
    /// Unit row: name, type enums and attack span wait type.
    /// </summary>
    MasterUnitRecord masterUnitRecord;
    /// <summary>
    /// Row for this unit at the requested rarity, giving base stats and skill IDs.
    /// </summary>
    MasterUnitRarityRecord masterUnitRarityRecord;
    /// <summary>
    /// Multiplier row for this unit at the requested level.
    /// </summary>
    MasterHeroLevelMagnificationRecord masterHeroLevelMagnificationRecord;
    private HeroParametersRecord() { }

    /// <summary>
    /// A missing row is only logged; the object is still built, and any getter that reads the
    /// missing row throws NullReferenceException.
    /// </summary>
    public HeroParametersRecord(MasterUnitRecord masterUnitRecord, int rarity, int level)
    {
        this.masterUnitRecord = masterUnitRecord;
        masterUnitRarityRecord = PlayerData.Instance.GetMasterDataManager().GetMasterUnitRarityTable().FindByUnitIdRarity(masterUnitRecord.unit_master_id, rarity);
        masterHeroLevelMagnificationRecord = PlayerData.Instance.GetMasterDataManager().GetMasterHeroLevelMagnificationTable().Find(masterUnitRecord.unit_master_id, level);

        if (null == masterUnitRarityRecord
        || null == masterHeroLevelMagnificationRecord)
        {
            Debug.LogError(string.Format
                ("name:{0} rarity:{1} level:{2} のユニットパラメーターが見つからないっぽいです。"
                , masterUnitRecord.name
                , rarity
                , level
                ));
        }
    }

    public override int _Rarity
    {
        get { return masterUnitRarityRecord.rarity; }
    }

    public override int _Level
    {
        get { return masterHeroLevelMagnificationRecord.level; }
    }

    public override int _MaxHP
    {
        // The product is truncated toward zero, e.g. max_hp 1000 with max_hp_mag 1.25 gives 1250.
        get { return (int)(masterUnitRarityRecord.max_hp * masterHeroLevelMagnificationRecord.max_hp_mag); }
    }

    public override int _Attack
    {
        // Truncation can drop a fractional point, e.g. attack 333 with attack_mag 1.5 gives 499,
        // not 500.
        get { return (int)(masterUnitRarityRecord.attack * masterHeroLevelMagnificationRecord.attack_mag); }
    }

    public override int _Defense
    {
        // Defense, critical, move speed, summon and skill values come from the rarity row
        // unscaled.
        get { return masterUnitRarityRecord.defense; }
    }

    public override float _Critical
    {
        get { return masterUnitRarityRecord.critical; }
    }

    public override AttackSpanWaitType _AttackSpanWaitType
    {
        get { return (AttackSpanWaitType)masterUnitRecord.attack_span_wait_type; }
    }

    public override float _MoveSpeed
    {
        get { return masterUnitRarityRecord.move_speed; }
    }

    public override int _SummonCost
    {
        get { return masterUnitRarityRecord.summon_cost; }
    }

    public override float _SummonInterval
    {
        get { return masterUnitRarityRecord.summon_interval; }
    }

    public override int _Recovery
    {
        // Among the three kinds, only heroes scale recovery, using the level row's recover_mag and
        // truncating like HP and attack.
        get { return (int)(masterUnitRarityRecord.recovery * masterHeroLevelMagnificationRecord.recover_mag); }
    }

    public override float _SkillInterval0
    {
        get { return masterUnitRarityRecord.skill_interval_0; }
    }

    public override float _SkillInterval1
    {
        get { return masterUnitRarityRecord.skill_interval_1; }
    }

    public override WeaponType _WeaponType
    {
        get { return (WeaponType)masterUnitRecord.weapon_type; }
    }

    public override DefenseType _DefenseType
    {
        get { return (DefenseType)masterUnitRecord.defense_type; }
    }

    public override RaceType _RaceType
    {
        get { return (RaceType)masterUnitRecord.race_type; }
    }

    public override int _ActiveSkillID1
    {
        get { return masterUnitRarityRecord.active_skill_type1; }
    }

    public override int _ActiveSkillID2
    {
        get { return masterUnitRarityRecord.active_skill_type2; }
    }

    public override int _PassiveSkillID
    {
        get { return masterUnitRarityRecord.passive_skill_type; }
    }

    public override PassiveSkillType _PassiveSkillType
    {
        get
        {
            // Heroes report None whatever passive_skill_type holds, though _PassiveSkillID still
            // returns the raw ID.
            return PassiveSkillType.None;
        }
    }
}

/************************************************************************************/
/// <summary>
/// 乗り物用ユニットパラメーター
/// </summary>
[System.Serializable]
public class VehicleParametersRecord : UnitParametersRecord
{
    MasterUnitRecord masterUnitRecord;
    MasterUnitRarityRecord masterUnitRarityRecord;
    MasterVehicleLevelMagnificationRecord masterVehicleLevelMagnificationRecord;
    private VehicleParametersRecord() { }

    public VehicleParametersRecord(MasterUnitRecord masterUnitRecord, int rarity, int level)
    {
        this.masterUnitRecord = masterUnitRecord;
        masterUnitRarityRecord = PlayerData.Instance.GetMasterDataManager().GetMasterUnitRarityTable().FindByUnitIdRarity(masterUnitRecord.unit_master_id, rarity);
        // Vehicles take their multipliers from their own level table, keyed by unit ID and level
        // like the hero table.
        masterVehicleLevelMagnificationRecord = PlayerData.Instance.GetMasterDataManager().GetMasterVehicleLevelMagnificationTable().Find(masterUnitRecord.unit_master_id, level);

        if (null == masterUnitRarityRecord
        || null == masterVehicleLevelMagnificationRecord)
        {
            Debug.LogError(string.Format
                ("name:{0} rarity:{1} level:{2} のユニットパラメーターが見つからないっぽいです。"
                , masterUnitRecord.name
                , rarity
                , level
                ));
        }
    }

    public override int _Rarity
    {
        get { return masterUnitRarityRecord.rarity; }
    }

    public override int _Level
    {
        get { return masterVehicleLevelMagnificationRecord.level; }
    }

    public override int _MaxHP
    {
        get { return (int)(masterUnitRarityRecord.max_hp * masterVehicleLevelMagnificationRecord.max_hp_mag); }
    }

    public override int _Attack
    {
        get { return (int)(masterUnitRarityRecord.attack * masterVehicleLevelMagnificationRecord.attack_mag); }
    }

    public override int _Defense
    {
        get { return masterUnitRarityRecord.defense; }
    }

    public override float _Critical
    {
        get { return masterUnitRarityRecord.critical; }
    }

    public override AttackSpanWaitType _AttackSpanWaitType
    {
        get { return (AttackSpanWaitType)masterUnitRecord.attack_span_wait_type; }
    }

    public override float _MoveSpeed
    {
        get
        {
            // Vehicles also scale move speed, and the int cast drops the fraction before the value
            // is returned as a float, e.g. 1.5 × 1.1 gives 1 and 2.5 × 1.2 gives 3.
            return (int)(masterUnitRarityRecord.move_speed
                * masterVehicleLevelMagnificationRecord.move_speed_mag);
        }
    }

    public override int _SummonCost
    {
        get { return masterUnitRarityRecord.summon_cost; }
    }

    public override float _SummonInterval
    {
        get { return masterUnitRarityRecord.summon_interval; }
    }

    public override int _Recovery
    {
        // Vehicles return recovery unscaled.
        get { return masterUnitRarityRecord.recovery; }
    }

    public override float _SkillInterval0
    {
        get { return masterUnitRarityRecord.skill_interval_0; }
    }

    public override float _SkillInterval1
    {
        get { return masterUnitRarityRecord.skill_interval_1; }
    }

    public override WeaponType _WeaponType
    {
        get { return (WeaponType)masterUnitRecord.weapon_type; }
    }

    public override DefenseType _DefenseType
    {
        get { return (DefenseType)masterUnitRecord.defense_type; }
    }

    public override RaceType _RaceType
    {
        get { return (RaceType)masterUnitRecord.race_type; }
    }

    public override int _ActiveSkillID1
    {
        get { return masterUnitRarityRecord.active_skill_type1; }
    }

    public override int _ActiveSkillID2
    {
        get { return masterUnitRarityRecord.active_skill_type2; }
    }

    public override int _PassiveSkillID
    {
        get { return masterUnitRarityRecord.passive_skill_type; }
    }

    public override PassiveSkillType _PassiveSkillType
    {
        get
        {
            // Vehicles and beasts cast the rarity row's passive skill ID straight to
            // PassiveSkillType, so the IDs must match the enum's values.
            return (PassiveSkillType)_PassiveSkillID;
        }
    }
}

/************************************************************************************/
/// <summary>
/// 魔獣用ユニットパラメーター
/// </summary>
[System.Serializable]
public class BeastParametersRecord : UnitParametersRecord
{
    MasterUnitRecord masterUnitRecord;
    MasterUnitRarityRecord masterUnitRarityRecord;
    private BeastParametersRecord() { }

    private int level = 1;
    /// <summary>
    /// Multipliers of 1.0 stay in place when the constructor's switch matches no rarity, leaving HP
    /// and attack at the rarity row's values.
    /// </summary>
    private float max_hp_mag = 1.0f;
    private float attack_mag = 1.0f;


    public BeastParametersRecord(MasterUnitRecord masterUnitRecord, int rarity, int level)
    {
        this.masterUnitRecord = masterUnitRecord;
        masterUnitRarityRecord = PlayerData.Instance.GetMasterDataManager().GetMasterUnitRarityTable().FindByUnitIdRarity(masterUnitRecord.unit_master_id, rarity);
        // Beast multiplier tables are keyed by level alone and hold one column per rarity, r1 to
        // r6, chosen in the switch below.
        MasterBeastLevelMagnificationRecord maxHpMagRecord = PlayerData.Instance.GetMasterDataManager().GetMasterBeastLevelMaxHPMagnificationTable().Find(level);
        MasterBeastLevelMagnificationRecord attackMagRecord = PlayerData.Instance.GetMasterDataManager().GetMasterBeastLevelAttackMagnificationTable().Find(level);

        if (null==maxHpMagRecord||null==attackMagRecord)
        {
            // Only logged; if a row is missing and the rarity is 1 to 6, reading its column in the
            // switch throws NullReferenceException.
            Debug.LogError("MasterID:" + masterUnitRecord.unit_master_id + " Level:" + level + " Rarity:" + rarity);
        }

        // Beasts report the requested level itself, not a value read from a table row.
        this.level = level;

        // Rarity 4, for example, reads r4 from both rows; a rarity outside 1 to 6 matches no case
        // and leaves both multipliers at 1.0.
        switch (rarity)
        {
            case 1:
                max_hp_mag = maxHpMagRecord.r1;
                attack_mag = attackMagRecord.r1;
                break;
            case 2:
                max_hp_mag = maxHpMagRecord.r2;
                attack_mag = attackMagRecord.r2;
                break;
            case 3:
                max_hp_mag = maxHpMagRecord.r3;
                attack_mag = attackMagRecord.r3;
                break;
            case 4:
                max_hp_mag = maxHpMagRecord.r4;
                attack_mag = attackMagRecord.r4;
                break;
            case 5:
                max_hp_mag = maxHpMagRecord.r5;
                attack_mag = attackMagRecord.r5;
                break;
            case 6:
                max_hp_mag = maxHpMagRecord.r6;
                attack_mag = attackMagRecord.r6;
                break;
        }

    }

    public override int _Rarity
    {
        get { return masterUnitRarityRecord.rarity; }
    }

    public override int _Level
    {
        get { return level; }
    }

    public override int _MaxHP
    {
        // HP and attack use the multipliers chosen in the constructor, truncated like the other
        // unit kinds.
        get { return (int)(masterUnitRarityRecord.max_hp * max_hp_mag); }
    }

    public override int _Attack
    {
        get { return (int)(masterUnitRarityRecord.attack * attack_mag); }
    }

    public override int _Defense
    {
        get { return masterUnitRarityRecord.defense; }
    }

    public override float _Critical
    {
        get { return masterUnitRarityRecord.critical; }
    }

    public override AttackSpanWaitType _AttackSpanWaitType
    {
        get { return (AttackSpanWaitType)masterUnitRecord.attack_span_wait_type; }
    }

    public override float _MoveSpeed
    {
        get { return masterUnitRarityRecord.move_speed; }
    }

    public override int _SummonCost
    {
        get { return masterUnitRarityRecord.summon_cost; }
    }

    public override float _SummonInterval
    {
        get { return masterUnitRarityRecord.summon_interval; }
    }

    public override int _Recovery
    {
        get { return masterUnitRarityRecord.recovery; }
    }

    public override float _SkillInterval0
    {
        get { return masterUnitRarityRecord.skill_interval_0; }
    }

    public override float _SkillInterval1
    {
        get { return masterUnitRarityRecord.skill_interval_1; }
    }

    public override WeaponType _WeaponType
    {
        get { return (WeaponType)masterUnitRecord.weapon_type; }
    }

    public override DefenseType _DefenseType
    {
        get { return (DefenseType)masterUnitRecord.defense_type; }
    }

    public override RaceType _RaceType
    {
        get { return (RaceType)masterUnitRecord.race_type; }
    }

    public override int _ActiveSkillID1
    {
        get { return masterUnitRarityRecord.active_skill_type1; }
    }

    public override int _ActiveSkillID2
    {
        get { return masterUnitRarityRecord.active_skill_type2; }
    }

    public override int _PassiveSkillID
    {
        get { return masterUnitRarityRecord.passive_skill_type; }
    }

    public override PassiveSkillType _PassiveSkillType
    {
        get
        {
            return (PassiveSkillType)_PassiveSkillID;
        }
    }
}

#endregion
