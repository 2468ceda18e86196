using UnityEngine;

/// <summary>
/// Bit flags: when a child effect is generated. A node set to Immediately is generated whatever the mask.
/// </summary>
[System.Flags]
public enum BattleEffectGenerateTimming
{
    Immediately = 1,
    Hit = 2,
    Destroyed = 4,
    ArriveTheTarget = 8,
}
