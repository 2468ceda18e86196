using UnityEngine;

/// <summary>
/// None is 0 and NoDamage is 9. Inserting members shifts NoDamage.
/// </summary>
public enum CalculationType
{
    None,
    NormalDamage,
    ActiveSkillDamage,
    FixingDamage,
    AttackScale,//攻撃倍率
    DefenseScale,//防御倍率
    RecoveryScale,//回復倍率
    MAX_HP_Scale,//最大HP上昇倍率
    NumberScale,  //マルチヒット時の攻撃回数
    NoDamage
}
