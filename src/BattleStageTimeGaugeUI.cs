/*
 * Holds the slider that shows the remaining battle time. SetTimeGauge sizes it from the scene's
 * TimeLeft and fills it, and BattleStageTimeLeftBehaivour then lowers its value each second.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleStageTimeGaugeUI : SingletonMonoBehaviour<BattleStageTimeGaugeUI> {

    // タイムゲージ.
    [SerializeField]
    private Slider m_TimeGauge = null;

    // プロパティ: タイムゲージ.
    public Slider TimeGauge {
        get {
            return this.m_TimeGauge;
        }
    }

    // バトルのタイムゲージ設定.
    public void SetTimeGauge() {
        // BattleStageScene取得.
        BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;

        // タイムゲージの最大値を設定.
        this.m_TimeGauge.maxValue = battleStageScene.TimeLeft;

        // 残り時間を表示するタイムゲージを最大値の設定.
        this.m_TimeGauge.value = this.m_TimeGauge.maxValue;
    }
}
