using UnityEngine;

/// <summary>
/// Whether a battle effect acts on all units it reaches (the default) or on one.
/// </summary>
public enum BattleSimultaneousEffectType
{
    All,
    Solo,
}
