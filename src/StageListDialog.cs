/*
 * Stage selection for a quest map. It fills StageSelectButtonManager with stage names, the scene
 * from QuestTopDialog and this dialog's m_parentID, then has the manager build its buttons. Normal
 * quests take names from the quest stage master, filtered by the current map. Advent quests use
 * PROVISIONAL_STAGE_NAME, which holds master-table text only after Init has run TextInit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// クエストのステージ選択ダイアログ.
/// </summary>
public class StageListDialog : DialogBase
{
	/// <summary>
	/// ボタンマネージャ参照.
	/// </summary>
	[SerializeField]
	private StageSelectButtonManager m_StageSelectButtonManager;
	/// <summary>
	/// エリアのタイトル表示.
	/// </summary>
	[SerializeField]
	public Text m_MapTitleText;

	/// <summary>
	/// ダミーのステージ名.
	/// </summary>
	private string[] PROVISIONAL_STAGE_NAME = new string[]{
		"簡単",
		"普通",
		"難しい",
		"超難しい"
	};

	/// <summary>
	/// Set by ShowDialog (default -1) and forwarded to the button manager.
	/// </summary>
	public int m_parentID;

	public static StageListDialog GetInstance()
	{
		return GetInstance<StageListDialog>();
	}

	protected override void Awake()
	{
		base.Awake();
	}

	/// 初期化内容はダイアログの起動したての必要はないので分離
	public void Init()
	{
		// TextInit runs before the button setup, so Advent stages receive the master texts rather
		// than the built-in names.
		TextInit();
		StageSelectButtonInit();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

	// Textの取得(以下予定)
	private void TextInit()
	{
		// Textの取得
		PROVISIONAL_STAGE_NAME[0] = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_EASY");
		PROVISIONAL_STAGE_NAME[1] = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_NORMAL");
		PROVISIONAL_STAGE_NAME[2] = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_HARD");
		PROVISIONAL_STAGE_NAME[3] = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_VERYHARD");
	}

	/// <summary>
	/// ステージ選択クラスのボタンを初期化
	/// </summary>
	public void StageSelectButtonInit()
	{
		// ボタンマネージャーの初期設定
		m_StageSelectButtonManager.scene = GetInstance<QuestTopDialog>().ParentScene;

		BattleStageInfoManager dataMaster = BattleStageInfoManager.Instance;
		switch (PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType())
		{
		case QuestType.NormalQuest:	// 行き先をリストから取る場合
			{
				// Names are read by position, so the records filtered for this map must number at
				// least stageNum. They keep the master table's order.
				int stageNum = dataMaster.GetMapStageNum(QuestTopDialog.mapID);
				MasterQuestStageTable questStageTable = PlayerData.Instance.GetMasterDataManager().GetMasterQuestStageTable();
				List<MasterQuestStageRecord> allRecordList = questStageTable.FindAll(QuestType.NormalQuest);
				List<MasterQuestStageRecord> filterRecordList = allRecordList.FindAll(m => m.map_type == QuestTopDialog.mapID);
				
				MasterTextTable textTable = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable();

				m_StageSelectButtonManager.provisionalStageNameList = new string[stageNum];
				for (int i = 0; i < stageNum; i++)
				{
					m_StageSelectButtonManager.provisionalStageNameList[i] = textTable.GetText( filterRecordList[i].text_id);
				}
			}
			break;
		case QuestType.Advent:	// イベント
			// ダミーのステージ名
			m_StageSelectButtonManager.provisionalStageNameList = new string[PROVISIONAL_STAGE_NAME.Length];
			for (int i = 0; i < PROVISIONAL_STAGE_NAME.Length; i++)
			{
				m_StageSelectButtonManager.provisionalStageNameList[i] = PROVISIONAL_STAGE_NAME[i];
			}
			break;
		// Other quest types leave provisionalStageNameList as it was before.
		default:
			break;
		}
		
		m_StageSelectButtonManager.parentID = m_parentID;
		m_StageSelectButtonManager.SelectStageButtonInit();
	}

	/// <summary>
	/// 画面のExitボタンを押して終了.
	/// </summary>
	public void OnHideClick()
	{
		Hide();
	}

	/// <summary>
	/// ダイアログを開く
	/// </summary>
	public static new void ShowDialog(Transform _parent, OnDialogHide _onHide, string TitleName, int parentID = -1)
	{
		StageListDialog dialog = DialogBase.ShowDialog<StageListDialog>("Prefabs/UI/StageListDialog", _parent, _onHide, DialogAnimeType.Scaling, null);
		if (null == dialog)
		{
			return;
		}
		// Reopening through a right swipe with the same parent keeps m_ShowSeName. Any other path
		// clears it and stores the new parent ID.
		if (dialog.m_parentID != parentID || QuestTopDialog.transitionType != DialogBase.TransitionType.SwipeRight)
		{
			dialog.m_ShowSeName = string.Empty;
			dialog.m_parentID = parentID;
		}
		dialog.m_MapTitleText.text = TitleName;
		// Only StageSelectButtonInit runs here, not TextInit.
		dialog.StageSelectButtonInit();
	}

}
