/*
 * Counts down the battle's remaining time in whole seconds and shows it as "MM:SS" text. Update
 * advances a frame counter only while the scene is in play, not paused, and time remains. Once the
 * counter reaches the target frame rate, it takes one second off, passes the new value to the time
 * gauge when one exists, and redraws the text. Setting TimeLeft from outside does not redraw the
 * text by itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleStageTimeLeftBehaivour : SingletonMonoBehaviour<BattleStageTimeLeftBehaivour> {

    // 残り時間.
    [SerializeField]
    private float m_TimeLeft = 0.0f;

    // 残り時間テキスト.
    [SerializeField]
    private Text m_TimeLeftText = null;

    // 経過時間.
    [SerializeField]
    private float m_TimeCount = 0.0f;

    // プロパティ: 残り時間.
    public float TimeLeft {
        set {
            this.m_TimeLeft = value;
        }
        get {
            return this.m_TimeLeft;
        }
    }

    protected override void Awake() {
        base.Awake();
    }

    private void Start() {
        // 残り時間テキストの参照エラー.
        if (this.m_TimeLeftText == null) {
            Debug.LogError(this.name + ".m_TimeLeftTextの参照が無いです。" + "　インスペクター設定をして下さい。");
            // Returning here skips the first text redraw, because TimeLeftTextUpdate writes to
            // m_TimeLeftText.
            return;
        }

        // 残り時間を表示するテキストの更新.
        this.TimeLeftTextUpdate();
    }

    /// <summary>
    /// Each frame adds GameSystem's TimeScale to m_TimeCount, so a "second" is measured in frames:
    /// with targetFrameRate 60 and TimeScale 1 it takes 60 frames, and with TimeScale 2 only 30.
    /// Resetting the counter to 0 drops any overshoot. Once the gauge reaches 0 or below, the text
    /// is forced to "00:00".
    /// </summary>
    private void Update() {
        // BattleStageScene取得.
        BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;

        // 残り時間が無い時.
        if (this.m_TimeLeft <= 0) {
            // 処理を行わない.
            return;
        }

        // プレイ状態ではない時.
        if (battleStageScene.IsSelectStatus(BattleStageSceneStatus.Play) == false ||
            BattleStageScene.BattleStageSceneInstance.IsPause == true) {
            // 処理を行わない.
            return;
        }

        // クリア判定がされている時.
        if (battleStageScene.IsSelectStatus(BattleStageSceneStatus.Clear) == true) {
            // 処理を行わない.
            return;
        }

        // ゲームオーバー判定がされている時.
        if (battleStageScene.IsSelectStatus(BattleStageSceneStatus.GameOver) == true) {
            // 処理を行わない.
            return;
        }

        // 経過時間を加算.
        this.m_TimeCount += SingletonMonoBehaviour<GameSystem>.Instance.TimeScale;

        // 1秒未満の時.
        if (this.m_TimeCount < Application.targetFrameRate) {
            // 処理を行わない.
            return;
        }

        // カウント時間をリセット.
        this.m_TimeCount = 0;

        // 1秒減らす.
        this.m_TimeLeft -= 1;

        // タイムゲージUIが有効の時.
        if (BattleStageTimeGaugeUI.Instance != null) {
            // タイムゲージを更新.
            BattleStageTimeGaugeUI.Instance.TimeGauge.value = this.m_TimeLeft;
        }

        // 残り時間を表示するテキストの更新.
        this.TimeLeftTextUpdate();

        // タイムゲージUIが有効で、バトルゲージが無かった時.
        if ((BattleStageTimeGaugeUI.Instance != null) &&
            (BattleStageTimeGaugeUI.Instance.TimeGauge.value <= 0)) {
            // テキストを0にする.
            this.m_TimeLeftText.text = "00:00";
        }
    }

    /// <summary>
    /// Builds the text as two-digit minutes, a colon and two-digit seconds, dropping fractions:
    /// 754.7 gives minute 12 and second 34, so "12:34", and 65 gives "01:05". Minutes of 100 or
    /// more print with three digits.
    /// </summary>
    private void TimeLeftTextUpdate() {
        // テキストを初期化.
        this.m_TimeLeftText.text = string.Empty;

        // 残り時間「分」.
        int timeLeftMinute = (int)(this.m_TimeLeft / 60);

        // 残り時間の「分」が10分未満の時.
        if (timeLeftMinute < 10) {
            // 0を追加.
            this.m_TimeLeftText.text += 0.ToString();
        }

        // 残り時間の「分」を表示するテキストに追加.
        this.m_TimeLeftText.text += timeLeftMinute.ToString();

        // テキストに ":" を追加.
        this.m_TimeLeftText.text += ":";

        // 残り時間「秒」.
        int timeLeftSecond = (int)(this.m_TimeLeft - (timeLeftMinute * 60));

        // 残り時間の「秒」が10秒未満の時.
        if (timeLeftSecond < 10) {
            // 0を追加.
            this.m_TimeLeftText.text += 0.ToString();
        }

        // 残り時間の「秒」を表示するテキストに追加.
        this.m_TimeLeftText.text += timeLeftSecond.ToString();
    }
}
