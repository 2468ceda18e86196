using UnityEngine;

//バトルシーン中のステータス
public enum BattleStageSceneStatus
{
    /// <summary>
    /// None is zero, so an unset status reads as None.
    /// </summary>
    None,
    Wait,
    MissionEffect, // ミッション確認フェーズ
    Play, // バトル中のステータス
    Clear, // クリア時
    GameOver, // ゲームオーバー時
    CutIn, // カットイン再生時
    Skill, // スキル発動時
    Continue, // コンティニュー時
    Scenechange,//シーン切り替え
    GetDropItemTime,//ドロップ演出時
}
