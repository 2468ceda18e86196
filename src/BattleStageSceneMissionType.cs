#pragma warning disable 0219
using UnityEngine;

//ミッションの種類
public enum BattleStageSceneMissionType
{
    /// <summary>
    /// None is zero. Inserting a member renumbers every later mission type.
    /// </summary>
    None,
    MissionDefeatBoss,//ボス撃破ミッション
    MissionSurviveTime,//生存タイムミッション
    MissionDefeatEnemies,//敵全滅ミッション
    MissionDefeatPortal,//Potral破壊ミッション
    MissionDefendCastle,//城防衛ミッション
    MissionReadyBattle,//準備バトルミッション
    MissionTutorial,//チュートリアルミッション

}
