/*
 * Shows the PvP result for a fixed time and then destroys itself. Awake picks win or lose from the
 * battle scene's Clear status and writes the matching point values, and Update counts frames until
 * the display time has passed.
 */
using UnityEngine;
using UnityEngine.UI;


public class PvP_ResultUI : SingletonMonoBehaviour<PvP_ResultUI>
{
    //表示が始まってからのフレームをカウントする。
    private float m_TimeCounter = 0f;

    //表示時間
    [SerializeField]
    private float m_ShowTime = 2f;

    //UI
    [SerializeField]
    private Text m_ResultText;
    [SerializeField]
    private Text m_LeaguePointText;
    [SerializeField]
    private Text m_GetChampionPointText;

    //初期化
    protected override void Awake()
    {
        base.Awake();

        //バトルシーン情報
        BattleStageScene nBattleStageScene = BattleStageScene.BattleStageSceneInstance;
        BattleStageInfoContainer nBattleStageInfoContainer = nBattleStageScene.BattleStageInfoContainer;

        //表示時間をフレーム数にする
        this.m_ShowTime = this.m_ShowTime * Application.targetFrameRate;


        // Any status other than Clear is shown as a loss.
        if (nBattleStageScene.IsSelectStatus(BattleStageSceneStatus.Clear))
        {
            this.m_ResultText.text = "You Win";
            // The point value goes in front of the text set in the Inspector, which serves as a
            // suffix; 30 and " pt" give "30 pt".
            this.m_GetChampionPointText.text = nBattleStageInfoContainer.PvPWinChampionsPoint.ToString() + this.m_GetChampionPointText.text;
            this.m_LeaguePointText.text = nBattleStageInfoContainer.PvPWinPoint.ToString() + this.m_LeaguePointText.text;
        }
        else
        {
            this.m_ResultText.text = "You Lose";
            this.m_GetChampionPointText.text = nBattleStageInfoContainer.PvPLoseChampionsPoint.ToString() + this.m_GetChampionPointText.text;
            this.m_LeaguePointText.text = nBattleStageInfoContainer.PvPLosePoint.ToString() + this.m_LeaguePointText.text;
        }
    }

    //表示時間の経過
    void Update()
    {
        // Counts raw frames, not scaled time; Awake turned m_ShowTime into frames, so 2 seconds at
        // 60 fps lasts 120 frames.
        this.m_TimeCounter += 1f;

        //表示時間までは消えない
        if (this.m_TimeCounter < this.m_ShowTime)
        {
            return;
        }

        //表示が終わったら　消えます。
        Destroy(gameObject);
    }
}
