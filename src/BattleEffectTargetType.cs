using UnityEngine;

/// <summary>
/// Side of the units a battle effect reaches, seen from its creator.
/// </summary>
public enum BattleEffectTargetType
{
    Friend,
    Enemy,
}
