/*
 * Holds one unit's stats, serialized for the inspector. Most values are written together by
 * SetUnitStatus and are only read back through getters. Level, HP, HP recovery, skill IDs, passive
 * type, the boss flag and the abnormal-state list also have setters. The AP and DP getters report
 * half value while the abnormal list contains Weak. Clone makes a shallow copy, so the two lists
 * are shared between original and copy.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UnitStatus
{
    public UnitStatus()
    {
    }

    #region variable
    // ユニット個別ステータス

    #region UnitRecord
    [Range(1, 6)]
    [SerializeField]
    private int m_Rarity;

    /// <summary>
    /// Range attributes only limit inspector editing. Code can store values outside them; for
    /// example, SetUnitStatus defaults level and rarity to 0.
    /// </summary>
    [Range(1, 150)]
    [SerializeField]
    private int m_Level;
    
    /// <summary>
    /// Upper bound used by the Level setter. SetUnitStatus sets it, to 100 unless another value is
    /// passed.
    /// </summary>
    [Range(1, 150)]
    [SerializeField]
    private int m_MaxLevel;
    
    /// <summary>
    /// The HP setter caps this at m_MaxHP but has no lower bound, so negative values are kept.
    /// </summary>
    [Range(0, 9999)]
    [SerializeField]
    private int m_HP;

    [Range(0, 9999)]
    [SerializeField]
    private int m_MaxHP;
    
    [Range(0, 9999)]
    [SerializeField]
    private int m_HPRecoveryPerSec;
    
    [Range(0, 999)]
    [SerializeField]
    private int m_AP;

    [Range(0, 999)]
    [SerializeField]
    private int m_DP;
    
    [Range(0, 100)]
    [SerializeField]
    private float m_CP;

    /// <summary>
    /// SetUnitStatus fills only x, leaving y and z at zero, and MoveSpeedSecond reads x alone.
    /// </summary>
    [SerializeField]
    private Vector3 m_MoveSpeed;
    
    [Range(0, 99)]
    [SerializeField]
    private int m_SummoningCost;
    
    [Range(0, 99)]
    [SerializeField]
    private float m_CoolDownIntervalTime;
    
    /// <summary>
    /// Stored by reference, and null when SetUnitStatus is called without a list.
    /// </summary>
    [SerializeField]
    private List<float> m_SkillActionIntervalTimeList;

    //-----------------------------------------------------------------------
    [SerializeField]
    private AttackSpanWaitType m_AttackSpanWaitType;
    
    [SerializeField]
    private UnitType m_UnitType;
    
    [SerializeField]
    private UnitClassType m_UnitClassType;
    
    [SerializeField]
    private WeaponType m_WeaponType;
    
    [SerializeField]
    private DefenseType m_DefenseType;
    
    [SerializeField]
    private RaceType m_RaceType;
    
    /// <summary>
    /// Starts as an empty list, so the AP and DP getters can call Contains before anything is
    /// added.
    /// </summary>
    [SerializeField]
    private List<AbnormalStateType> m_AbnormalStateTypeList = new List<AbnormalStateType>();
    #endregion

    #region master data
    [SerializeField]
    private int m_ActiveSkillID1;
    [SerializeField]
    private int m_ActiveSkillID2;
    /// <summary>
    /// Not serialized, so this skill ID is lost whenever Unity serializes this object.
    /// </summary>
    private int m_PassiveSkillID;

    [SerializeField]
    private PassiveSkillType m_PassiveSkillType;

    [SerializeField]
    private bool m_IsBoss;
    #endregion // master data
    #endregion // variable

    #region Property
    /// <summary>
    /// レアリティ
    /// </summary>
    /// <value>The rarity.</value>
    public int Rarity
    {
        get { return m_Rarity; }
    }

	/// <summary>
    /// レベル
	/// </summary>
    /// <value>The level.</value>
    public int Level
    {
        get { return m_Level; }
        set
        {
            // Clamped only from above: with MaxLevel 100, setting 120 stores 100, while 0 or a
            // negative value is kept.
            m_Level = value;

            // 念のための安全策
            if (m_Level > m_MaxLevel)
            {
                m_Level = m_MaxLevel;
            }
        }
    }

    /// <summary>
    /// 上限レベル
    /// </summary>
    /// <value>The level.</value>
    public int MaxLevel
    {
        get { return m_MaxLevel; }
    }

    /// <summary>
    /// HP
    /// </summary>
    /// <value>The hp.</value>
    public int HP
    {
        get { return m_HP; }
        set
        {
            // Capped at MaxHP: with MaxHP 800, setting 900 stores 800.
            m_HP = value;

            //念のため
            if (m_HP > m_MaxHP)
            {
                m_HP = m_MaxHP;
            }
        }
    }

    /// <summary>
    /// 最大HP
    /// </summary>
    /// <value>The max hp.</value>
    public int MaxHP
    {
        get { return m_MaxHP; }
    }

    /// <summary>
    /// HP回復力/秒
    /// </summary>
    /// <value>The hp.</value>
    public int HPRecoveryPerSec
    {
        get { return m_HPRecoveryPerSec; }
        // No clamp is applied, and SetUnitStatus leaves this value unchanged.
        set
        {
            m_HPRecoveryPerSec = value;
        }
    }
    
    /// <summary>
    /// AP
    /// </summary>
    public int AP
    {
        get
        {
            // Checked on every read, so adding or removing Weak changes AP at once. The cast
            // truncates, so 101 reads as 50.
            if (m_AbnormalStateTypeList.Contains(AbnormalStateType.Weak))
            {
                return (int)(m_AP * 0.5f);
            }

            return m_AP;
        }
    }
    
    /// <summary>
    /// DP
    /// </summary>
    public int DP
    {
        get
        {
            // Same Weak rule as AP: DP 99 reads as 49.
            if (m_AbnormalStateTypeList.Contains(AbnormalStateType.Weak))
            {
                return (int)(m_DP * 0.5f);
            }
            
            return m_DP;
        }
    }

	/// <summary>
    /// クリティカルパーセンテージ(0 - 100)
	/// </summary>
    public float CP
    {
        get { return m_CP; }
    }

    /// <summary>
	/// 移動速度
    /// </summary>
    public Vector3 MoveSpeed
    {
        get { return m_MoveSpeed; }
    }

    /// <summary>
    /// 移動速度(論理計算用)
    /// </summary>
    public int MoveSpeedSecond
    {
        // x times the target frame rate, truncated: 0.5 at 60 gives 30. A negative targetFrameRate
        // makes the result negative.
        get { return (int)(m_MoveSpeed.x * Application.targetFrameRate); }
    }

    /// <summary>
	/// 召喚コスト
    /// </summary>
    public int SummoningCost
    {
        get { return m_SummoningCost; }
    }

    /// <summary>
    /// 再使用までのインターバル時間
    /// </summary>
    public float CoolDownIntervalTime
    {
        get { return m_CoolDownIntervalTime; }
    }

    /// <summary>
	/// スキルのアクションのインターバル差を「攻撃のアクションが起こった時間」を最小値を基準に算出
    /// </summary>
    public List<float> SkillActionIntervalTimeList
    {
        // Returns the stored list itself, so callers that change it change this status.
        get { return m_SkillActionIntervalTimeList; }
    }

	/// <summary>
    /// 攻撃間隔調整方式
	/// </summary>
    public AttackSpanWaitType AttackSpanWaitType
    {
        get { return m_AttackSpanWaitType; }
    }

    /// <summary>
		/// 種類
    /// </summary>
    public UnitType UnitType
    {
        get { return m_UnitType; }
    }

    /// <summary>
    /// ユニットクラス
    /// </summary>
    public UnitClassType UnitClassType
    {
        get { return m_UnitClassType; }
    }

	/// <summary>
    /// 武器タイプ
	/// </summary>
    public WeaponType WeaponType
    {
        get { return m_WeaponType; }
    }

    /// <summary>
		/// 防御タイプ
    /// </summary>
    public DefenseType DefenseType
    {
        get { return m_DefenseType; }
    }

	/// <summary>
    /// 種族
	/// </summary>
    public RaceType RaceType
    {
        get { return m_RaceType; }
    }

	/// <summary>
    /// 異常状態リスト
	/// </summary>
    public List<AbnormalStateType> AbnormalStateTypeList
    {
        get { return m_AbnormalStateTypeList; }
        // Replaces the list. Assigning null makes the AP and DP getters throw when they call
        // Contains.
        set { m_AbnormalStateTypeList = value; }
    }

    /// <summary>
	/// スキルID
    /// </summary>
    public int ActiveSkillID1
    {
        get { return m_ActiveSkillID1; }
        set { m_ActiveSkillID1 = value; }
    }

    //-----------------------------------------------------------------------
	/// <summary>
    /// スキルID2
	/// </summary>
    public int ActiveSkillID2
    {
        get { return m_ActiveSkillID2; }
        set { m_ActiveSkillID2 = value; }
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// パッシブスキルID
    /// </summary>
    public int PassiveSkillID
    {
        get { return m_PassiveSkillID; }
        set { m_PassiveSkillID = value; }
    }

    //-----------------------------------------------------------------------
    /// <summary>
    /// パッシブスキルタイプ
    /// </summary>
    public PassiveSkillType PassiveSkillType
    {
        get { return m_PassiveSkillType; }
        set { m_PassiveSkillType = value; }
    }

    //-----------------------------------------------------------------------
    /// <summary>
	/// ボス用
    /// </summary>
    public bool IsBoss
    {
        get { return m_IsBoss; }
        set { m_IsBoss = value; }
    }

    #endregion // Property

    #region method
    //-----------------------------------------------------------------------
    // ユニットステータス設定
    public void SetUnitStatus(
        int level = 0,
        int rarity = 0,
        int hp = 0,
        int ap = 0,
        int dp = 0,
        float cp = 0f,
        float moveSpeed = 0f,
        int summoningCost = 0,
        float coolDownIntervalTime = 0f,
        List<float> skillActionIntervalTimeList = null,
        AttackSpanWaitType attackSpanWaitType = AttackSpanWaitType.One,
        UnitType unitType = UnitType.None,
        UnitClassType unitClassType = UnitClassType.None,
        WeaponType weaponType = WeaponType.None,
        DefenseType defenseType = DefenseType.None,
        RaceType raceType = RaceType.None,
        bool isBoss = false,
        int maxLevel = 100
    )
    {
        // Sets every field except HP recovery, skill IDs, passive type and the abnormal-state
        // list, which keep their previous values.
        m_Rarity = rarity;
        // Level is stored directly, without the MaxLevel clamp the Level setter applies, so 120
        // with maxLevel 100 stays 120.
        m_Level = level;
        m_MaxLevel = maxLevel;
        // The hp argument becomes the max HP, and current HP starts full.
        m_MaxHP = hp;           //!< ショートカット
        m_HP = m_MaxHP;         //!< ショートカット
        m_AP = ap;
        m_DP = dp;
        m_CP = cp;
        m_MoveSpeed = new Vector3(moveSpeed, 0, 0);
        m_SummoningCost = summoningCost;
        m_CoolDownIntervalTime = coolDownIntervalTime;
        // The list reference is stored, not copied.
        m_SkillActionIntervalTimeList = skillActionIntervalTimeList;
        m_AttackSpanWaitType = attackSpanWaitType;
        m_UnitType = unitType;
        m_UnitClassType = unitClassType;
        m_WeaponType = weaponType;
        m_DefenseType = defenseType;
        m_RaceType = raceType;
        m_IsBoss = isBoss;
	}

    //-----------------------------------------------------------------------
    /// <summary>
    /// ステータスを複製
    /// </summary>
    /// <returns>複製結果</returns>
    public UnitStatus Clone()
    {
        // MemberwiseClone copies value fields and enums but shares both lists, so adding Weak to
        // the clone's abnormal list also weakens the original.
        return (UnitStatus)MemberwiseClone();
    }

    #endregion // method
}
