using UnityEngine;

/// <summary>
/// Tab of the achievement dialog; the index is also the achievement term. Login is the login bonus tab.
/// </summary>
public enum AchievementType
{
    Daily = 0,
    Login = 4,
}
