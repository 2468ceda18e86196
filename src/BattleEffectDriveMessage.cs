using UnityEngine;

/// <summary>
/// Messages sent to a BattleEffectDriver by its move routine.
/// </summary>
public enum BattleEffectDriveMessage
{
    ForceExit,
    ArriveTheTarget,
}
