/*
 * Prepares a defense quest on top of the shared quest-prepare setup. It fills five extra text
 * fields from master text and player data: today's defense score, the score stored for the current
 * game week, and their labels. It also adds sounds to the start and close buttons. The reward
 * button opens DefensiveInformationDialog over this dialog, and ShowDialog loads the prefab
 * through QuestPrepareDialog's generic ShowDialog, together with the parent scene.
 */
using UnityEngine;
using UnityEngine.UI;
using NetworkHelper;


/// <summary>
/// 防衛クエストの準備ダイアログ.
/// </summary>
public class DefensePrepareDialog : QuestPrepareDialog
{



    #region Serialize Field

    /// <summary>
    /// Each of these five Text fields is optional. TextInit skips any that are left unassigned in
    /// the prefab.
    /// </summary>
    [SerializeField] private Text m_DefensiveBestScoreTitleText;
    [SerializeField] private Text m_DefensiveBestScoreText;
    [SerializeField] private Text m_DefensiveRemainingChallengeTitleText;
    [SerializeField] private Text m_DefensiveRemainingChallengeText;
    [SerializeField] private Text m_DefensiveRewardCheckButtonText;

    #endregion

    #region MonoBehaviour Functions

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }



    #endregion

    #region Init, TextInit, SetHaveGem, UpdateQuestPlayData

    protected override void Init()
    {

        base.Init();
    }

    /// <summary>
    /// 選択されているステージ情報でテキストの初期化.
    /// </summary>
    /// <param name="masterQuestStageRecord"></param>
    protected override void TextInit(MasterQuestStageRecord masterQuestStageRecord)
    {
        // The base texts are set first, and the defense fields below only add to them, so the base
        // call must stay.
        base.TextInit(masterQuestStageRecord);

        if (null != m_DefensiveBestScoreTitleText)
        {
            m_DefensiveBestScoreTitleText.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(MasterText.DESCRIPTION_BESTSCORE);
        }
        if (null != m_DefensiveBestScoreText)
        {
            // Shows the player's defense score for today as a plain integer string.
            m_DefensiveBestScoreText.text = PlayerData.Instance.GetPlayer().GetTodayDefenseScore().ToString();
        }

        if (null != m_DefensiveRemainingChallengeTitleText)
        {
            // This label takes DESCRIPTION_BESTSCOREEVER. The value below is the score stored for
            // the week that TimeKeeper's GetGameWeek returns.
            m_DefensiveRemainingChallengeTitleText.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(MasterText.DESCRIPTION_BESTSCOREEVER);
        }
        if (null != m_DefensiveRemainingChallengeText)
        {
            m_DefensiveRemainingChallengeText.text = PlayerData.Instance.GetPlayer().GetDefenseScoreByWeekID(TimeKeeper.GetInstance().GetGameWeek()).ToString();
        }
        if (null != m_DefensiveRewardCheckButtonText)
        {
            m_DefensiveRewardCheckButtonText.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(MasterText.BUTTON_CHECKREWARD);
        }
    }

    #endregion

    #region Button Callback Functions



    public void OnRewardCheckButtonClick()
    {
        // No hide callback is passed, so nothing in this dialog reacts when the reward dialog
        // closes.
        DefensiveInformationDialog.ShowDialog(
			this.transform,
            null
        );
    }



	/// <summary>
	/// ステージへ
	/// クエスト開始時に呼ばれる
	/// </summary>
	/// <param name="_nextSceneName">調べる時はシーン名を入力</param>
	public override void OnStartBattleStageClick(string _nextSceneName)
	{
		// Plays the start sound, then hands over to the inherited two-argument overload with true.
		AudioPlayer.PlaySe2D("SFX_stage_start", AudioPlayer.AudioBusType.Se2D);
		OnStartBattleStageClick(_nextSceneName, true);

	}

	/// <summary>
	/// クエストダイアログ非表示
	/// クエスト画面に戻る
	/// </summary>
	public override void OnHideClick()
	{
		// The button sound plays before the base hide logic runs.
		AudioPlayer.PlaySe2D("SFX_button_push", AudioPlayer.AudioBusType.Se2D);

		base.OnHideClick();

	}

	#endregion

    #region ShowDialog

    /// <summary>
    /// ダイアログを表示.
    /// </summary>
    public static void ShowDialog(
            Transform _parent , DialogBase.OnDialogHide _onHide ,
            SceneBase _parentScene )
    {
        // The prefab path is loaded through the base loader, and the parent scene is handed on to
        // the base dialog.
        QuestPrepareDialog.ShowDialog<DefensePrepareDialog>(
                    "Prefabs/UI/DefensePrepareDialog" ,
                    _parent , _onHide , _parentScene );
    }

    #endregion

}
