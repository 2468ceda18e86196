using UnityEngine;

/// <summary>
/// The quest menu, opened over MenuScene (SceneType.QuestTop has no scene of its own). A quest
/// type is chosen, its cleared stages are fetched (QuestClearGet; the player block brings the
/// stage info), then the map dialog opens for normal and advent quests, or the scene of the
/// tower, the defense battle or PvP takes over. Back from a battle, transitionType says whether
/// to reopen the map (Map) or also its stage (CurrentStage, NextStage, see StageSelectButtonManager).
/// </summary>
public class QuestTopDialog : DialogBase
{
	/// <summary>
	/// The quest type buttons: moved out while the map dialog is open, back in by ButtonScaleIn.
	/// </summary>
	[SerializeField] GameObject m_ButtonRoot;

	// Shown over the quest types the player has not unlocked yet.
	[SerializeField] GameObject m_ChallengerOfTowerLock;
	[SerializeField] GameObject m_AdventLock;
	[SerializeField] GameObject m_DefensiveBattleLock;
	[SerializeField] GameObject m_PvPLock;

	/// <summary>
	/// How the quest screens are entered next; static, so a battle can set it for the next scene.
	/// NormalQuestmapScene shares it.
	/// </summary>
	public static TransitionType transitionType { get; set; }

	/// <summary>
	/// The map chosen last (1 is the first; 0 means none yet).
	/// </summary>
	public static int mapID { get; set; }

	public static void ShowDialog(Transform _parent, OnDialogHide _onHide, SceneBase parentScene)
	{
		ShowDialog<QuestTopDialog>("Prefabs/UI/QuestTopDialog", _parent, _onHide, DialogAnimeType.Scaling, parentScene);
	}

	protected override void Start()
	{
		base.Start();
		LockCheck();

		if (TransitionType.None == transitionType)
		{
			return;
		}
		// Back from a battle: only normal and advent quests come back to this menu with a map.
		QuestType questType = PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType();
		if (QuestType.NormalQuest == questType || QuestType.Advent == questType)
		{
			SelectQuest(questType);
		}
		else
		{
			transitionType = TransitionType.None;
		}
	}

	public void OnNormalQuestClick()
	{
		OnQuestClick(QuestType.NormalQuest);
	}

	public void OnAdventClick()
	{
		OnQuestClick(QuestType.Advent);
	}

	public void OnChallengerOfTowerClick()
	{
		OnQuestClick(QuestType.ChallengerOfTower);
	}

	public void OnDefensiveBattleClick()
	{
		OnQuestClick(QuestType.DefensiveBattle);
	}

	public void OnPvPClick()
	{
		OnQuestClick(QuestType.PvP);
	}

	public void OnHideClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		ButtonEnabled(false);
		Hide();
	}

	/// <summary>
	/// Brings the quest type buttons back when the map dialog closes.
	/// </summary>
	public void ButtonScaleIn()
	{
		m_ButtonRoot.SetActive(true);
		StartCoroutine(ScaleCoroutine(m_ButtonRoot.transform, 0f, 1f));
	}

	void OnQuestClick(QuestType questType)
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		if (!IsUnlocked(questType))
		{
			return;
		}
		SelectQuest(questType);
	}

	void SelectQuest(QuestType questType)
	{
		ButtonEnabled(false);
		PlayerData.Instance.GetTemporaryVariables().SetSelectedQuestType(questType);
		// The request names the quest type selected above.
		ApiConnector.Instance.AddConnection(new NetworkHelper.QuestClearGetConnection(transform,
			(NetworkHelper.ResponseRoot.Result result) => OpenQuest(questType)));
	}

	void OpenQuest(QuestType questType)
	{
		switch (questType)
		{
		case QuestType.NormalQuest:
		case QuestType.Advent:
			ButtonEnabled(true);
			m_ButtonRoot.SetActive(false);
			// The map dialog opens silently on the way back from a battle, and for CurrentStage
			// and NextStage its stage list and the stage's prepare dialog open with it.
			SelectMapDialog.ShowDialog(transform.parent, null);
			if (TransitionType.Map == transitionType)
			{
				transitionType = TransitionType.None;
			}
			break;
		case QuestType.ChallengerOfTower:
			ParentScene.OnChangeScene("ChallengerOfTowerScene");
			break;
		case QuestType.DefensiveBattle:
			ParentScene.OnChangeScene("DefensiveBattleScene");
			break;
		case QuestType.PvP:
			ParentScene.OnChangeScene("PvPScene");
			break;
		}
	}

	bool IsUnlocked(QuestType questType)
	{
		api_json.unlock_data unlock = PlayerData.Instance.GetPlayer().GetUnlockData();
		if (null == unlock)
		{
			// No unlock flags from the server yet: only the normal quest is open.
			return QuestType.NormalQuest == questType;
		}
		switch (questType)
		{
		case QuestType.ChallengerOfTower: return 0 != unlock.challenge;
		case QuestType.Advent: return 0 != unlock.advent;
		case QuestType.DefensiveBattle: return 0 != unlock.defensive;
		case QuestType.PvP: return 0 != unlock.pvp;
		}
		return true;
	}

	void LockCheck()
	{
		m_ChallengerOfTowerLock.SetActive(!IsUnlocked(QuestType.ChallengerOfTower));
		m_AdventLock.SetActive(!IsUnlocked(QuestType.Advent));
		m_DefensiveBattleLock.SetActive(!IsUnlocked(QuestType.DefensiveBattle));
		m_PvPLock.SetActive(!IsUnlocked(QuestType.PvP));
	}
}
