/*
 * Serializable records describing units for play: a base holding prefab name, level and rarity,
 * with subclasses adding spawn settings, hero stat levels and a book state. The Range attributes
 * only bound the inspector's sliders. The constructors raise level, rarity and stat levels below 1
 * up to 1 but cap nothing, so a level of 200 stays 200.
 */
using System;
using LorveVio;
using UnityEngine;

/// <summary>
/// ゲーム用基礎データ
/// </summary>
[System.Serializable]
public class UnitBaseRecord : PEJson.JsonBase
{
    public string _UnitPrefabName; // ユニットのPrefab名
    [Range(1, 150)]
    public int _Level; // レベル

    [Range(1, 6)]
    public int _Rarity; // レアリティ(1:N、2:S、3:R、4:SR、5:SSR、6:UR)

    public UnitBaseRecord() { }

    public UnitBaseRecord(string prefabName, int level, int rarity)
    {
        _UnitPrefabName = prefabName;
        _Level = Mathf.Max(1, level);
        _Rarity = Mathf.Max(1, rarity);
    }

    public UnitBaseRecord Clone()
    {
        // MemberwiseClone keeps the runtime type, so a UnitSpawnRecord clones as a
        // UnitSpawnRecord; the copy is shallow, with strings shared.
        return (UnitBaseRecord)MemberwiseClone();
    }
}

/// <summary>
/// ゲーム用の出現データ
/// </summary>

[System.Serializable]
public class UnitSpawnRecord : UnitBaseRecord
{
    public int _SpawnNo; // 出現データNo
    public float _SpawnInterval; // タスク終了から指定間隔後に発生
    public float _SpawnX; // 出現位置
    public float _SpawnY; // 出現位置
    public DefenseType _DefenseType; // 防御タイプ
    public PassiveSkillType _OverwritePassiveSkill; // 上書きするパッシブスキル
    public bool _IsBoss; // ボスかどうか
    public string _DropItemSet; // ドロップセット

    /// <summary>
    /// A private field without SerializeField is skipped by Unity's serializer, so this flag is set
    /// only through the property at run time.
    /// </summary>
    private bool isOverwritePassiveSkill;

    public bool IsOverwritePassiveSkill
    {
        get { return isOverwritePassiveSkill; }
        set { isOverwritePassiveSkill = value; }
    }

    public UnitSpawnRecord() { }
}

/// <summary>
/// ゲーム用パーティデータ
/// </summary>
[System.Serializable]
public class HeroUnitRecord : UnitBaseRecord
{
    [Range(1, 60)]
    public int _HpLevel; // HPレベル
    [Range(1, 60)]
    public int _AttackLevel; // 攻撃力レベル
    [Range(1, 60)]
    public int _DefenseLevel; // 防御力レベル
    [Range(1, 60)]
    public int _CriticalLevel; // クリティカルレベル
    [Range(1, 60)]
    public int _MoveSpeedLevel; // 移動速度レベル
    [Range(1, 60)]
    public int _HpRecoveryLevel; // HP回復レベル

    public HeroUnitRecord() { }

    public HeroUnitRecord
    (
        string prefabName,
        int level,
        int rarity,
        int hpLevel,
        int attackLevel,
        int defenseLevel,
        int criticalLevel,
        int moveSpeedLevel,
        int hpRecoveryLevel
    )
    {
        // Sets the base fields itself with the same clamps instead of calling the base
        // constructor, e.g. hpLevel 0 becomes 1.
        _UnitPrefabName = prefabName;
        _Level = Mathf.Max(1, level);
        _Rarity = Mathf.Max(1, rarity);
        _HpLevel = Mathf.Max(1, hpLevel);
        _AttackLevel = Mathf.Max(1, attackLevel);
        _DefenseLevel = Mathf.Max(1, defenseLevel);
        _CriticalLevel = Mathf.Max(1, criticalLevel);
        _MoveSpeedLevel = Mathf.Max(1, moveSpeedLevel);
        _HpRecoveryLevel = Mathf.Max(1, hpRecoveryLevel);
    }
}
public class UnitBookRecord : UnitBaseRecord
{
    public BookState bookstate;
    /// <summary>
    /// Chains to the base constructor for the clamps; unlike the other records, this class has no
    /// parameterless constructor.
    /// </summary>
    public UnitBookRecord(string prefabName, int level, int rarity,BookState bookstate)
        : base(prefabName, level, rarity)
    {
        this.bookstate = bookstate;
    }
}
