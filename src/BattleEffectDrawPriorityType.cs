using UnityEngine;

/// <summary>
/// Where a battle effect is drawn against its creator; Foreground is the default.
/// </summary>
public enum BattleEffectDrawPriorityType
{
    Foreground,
    Background,
    RelativeToTheParent,
}
