/*
 * Drives the stage-select scene. On Awake it sets the scene type, starts the main BGM and fills
 * the stage button manager's name list before asking it to build its buttons. Every frame it
 * refreshes the stamina text from StaminaManager. The return button plays a click sound, then
 * passes the target scene name to OnChangeScene.
 */
using UnityEngine;
using UnityEngine.UI;
public class AdventScene : SceneBase
{
    public Canvas m_UI_Canvas;

    override protected void Awake()
    {
        base.Awake();

        m_SceneType = SceneType.Advent;

        AudioPlayer.PlayBGM("BGM_main", "BGM", true);

        StageSelectButtonInit();
    }

    override protected void PostStart()
    {
        base.PostStart();
    }

    protected override void Update()
    {
        base.Update();

        StaminaTextUpdate();

    }
    private void StaminaTextUpdate()
    {
        m_LifeText.text = StaminaManager.Instance.GetStaminaText();
    }

    private void StageSelectButtonInit()
    {
        // The array is sized to BattleStageInfoManager's stage count, so there is one name slot
        // per stage.
        m_StageSelectButtonManager.provisionalStageNameList = new string[BattleStageInfoManager.Instance.GetBattleStageNum()];

        int tempNum = 0;

        for (int stageNameNum = 0; stageNameNum < BattleStageInfoManager.Instance.GetBattleStageNum(); ++stageNameNum)
        {
            tempNum = stageNameNum;
            // Wraps the index into the four placeholder names. For example, stage index 5 gives 5
            // % 4 = 1, which is the second name. A table of a different length would need this
            // modulus changed to match.
            tempNum %= 4;
            m_StageSelectButtonManager.provisionalStageNameList[stageNameNum] = PROVISIONAL_STAGE_NAME[tempNum];
        }

        // Runs only after the list is filled, so the manager sees a name for every stage.
        m_StageSelectButtonManager.SelectStageButtonInit();
    }

    #region ボタン関連

    public void OnReturnClick(string nextSceneName)
    {
        //SE再生
        AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

        //画面遷移
        OnChangeScene(nextSceneName);


    }

    #endregion

    [SerializeField]
    private StageSelectButtonManager m_StageSelectButtonManager;

    [SerializeField]
    private Text m_LifeText;

    /// <summary>
    /// These labels are cycled across the stages by StageSelectButtonInit.
    /// </summary>
    private string[] PROVISIONAL_STAGE_NAME = new string[] { "簡単", "普通", "難しい", "超難しい" };
}
