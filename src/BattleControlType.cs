using UnityEngine;

/// <summary>
/// How a battle effect moves; picks the routine of BattleEffectMoveCoroutines.
/// </summary>
public enum BattleControlType
{
    Normal,
    ArchToTarget,
    StraightToTarget,
    Homing,
    StraightToTargetWithoutBroken,
}
