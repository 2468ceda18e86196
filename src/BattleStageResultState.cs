using UnityEngine;

/// <summary>
/// Outcome of a battle stage; None while it is still going.
/// </summary>
public enum BattleStageResultState
{
    None,
    Clear,
    SummonerHpEmpty,
    Timeup,
}
