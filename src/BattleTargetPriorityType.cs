using UnityEngine;

/// <summary>
/// Implicit values: None 0, Near 1, Flight 2, Strong 3.
/// </summary>
public enum BattleTargetPriorityType
{
    None,
    Near,//前
    Flight,//空
    Strong,
}
