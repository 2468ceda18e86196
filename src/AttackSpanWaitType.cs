using UnityEngine;

/// <summary>
/// The value is the number of wait clips played between attacks; other counts come from the unit master as plain values.
/// </summary>
public enum AttackSpanWaitType
{
    One = 1,
}
