/*
 * Actions a unit performs, None at zero, ending with VictoryPose.
 */
using UnityEngine;

public enum UnitActionType
{
    None,
    Wait,
    Move,
    Moveback,
    Attack,
    SpecialAttack,
    Damage,
    Die,
    VictoryPose
}
