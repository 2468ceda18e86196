using UnityEngine;

/// <summary>
/// Status ailments of a battle unit. Normal and None both mean no ailment and share the value 0.
/// </summary>
public enum AbnormalStateType
{
    Normal,
    None = Normal,
    Poison,
    Weak,
    Freeze,
    KnockBack,
}
