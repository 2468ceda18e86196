using UnityEngine;

/// <summary>
/// Bit flags: which BattleEffectTakeoverData fields a child effect takes from its parent.
/// </summary>
[System.Flags]
public enum BattleEffectTakeoverType
{
    Position = 1,
    Rotation = 2,
    InternalOffset = 4,
    SortingLayerType = 8,
    SortingOrder = 16,
}
