/*
 * Adds up the battle score, scales each gain by a multiplier taken from the castle defence
 * difficulty, caps the total at m_MaxScore and sends the result to a sprite number display.
 * SetScoreUI should run before any scoring, or the multiplier keeps its serialized value.
 */
using UnityEngine;

public class BattleStageScoreUI : SingletonMonoBehaviour<BattleStageScoreUI> {

    // スコア数を制御しているスクリプト.
    [SerializeField]
    private SpriteNumberControl m_ShowScoreControlScript = null;

    // スコア.
    [SerializeField]
    private int m_Score = 0;

    // スコアの倍率.
    // 城防衛難易度によってスコアの倍率を変更する.
    [SerializeField]
    private int m_ScoreMagnification = 1;

    // 最大スコア.
    [SerializeField]
    private int m_MaxScore = 9999999;

    // スコアUIの設定.
    public void SetScoreUI() {
        // 城防衛難易度を取得.
        CastleDefendDifficulty castleDefendDifficulty =
            BattleStageScene.BattleStageSceneInstance.BattleStageInfoContainer.CastleDefendDifficulty;
        // 城防衛難易度の数値をスコアの倍率に設定する.
        this.m_ScoreMagnification = (int)castleDefendDifficulty;
    }

    // スコアの更新.
    public void ScoreUpdate(int addScore) {
        // スコアを加算.
        this.m_Score += addScore * this.m_ScoreMagnification;

        // 最大スコアを超えないように制限.
        if (this.m_Score > this.m_MaxScore) {
            // For example, a score of 9999900 with multiplier 2 and addScore 100 reaches 10000100,
            // which is cut back to 9999999.
            this.m_Score = this.m_MaxScore;
        }

        // 表示しているスコアを更新.
        this.m_ShowScoreControlScript.SpriteNumberSetting(this.m_Score);
    }
}
