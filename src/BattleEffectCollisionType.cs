using UnityEngine;

/// <summary>
/// Which units a battle effect reaches: none, those in the parameter rect, in the effect objects' range, on screen, or all.
/// </summary>
public enum BattleEffectCollisionType
{
    None,
    ParameterRange,
    ObjectsRange,
    Screen,
    All,
}
