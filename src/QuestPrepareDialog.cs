using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using NetworkHelper;

/// <summary>
/// Prepares the chosen stage (the quest type and stage in TemporaryVariables): shows its name,
/// the stamina, the gems and the party, whose summons and vehicle the setting dialogs change (a
/// change is sent with UnitOrganize). Start sends QuestStart, keeps its result (battle_id, drops)
/// for the battle and changes scene. DefensePrepareDialog and PvPPrepareDialog build on it.
/// </summary>
public class QuestPrepareDialog : DialogBase
{
	// Each is optional in a prefab.
	[SerializeField] protected Text m_StageNameText;
	[SerializeField] protected Text m_StaminaText;
	[SerializeField] protected Text m_HaveGemText;
	[SerializeField] protected UnitPlatoonView m_PlatoonView;

	protected QuestType m_QuestType;
	UnitPlatoon m_Platoon;

	// The party as the server has it, to tell whether a setting dialog changed it.
	ulong[] m_SentSummonSerialIDs;
	int m_SentVehicleID;

	public static void ShowDialog(Transform _parent, OnDialogHide _onHide, SceneBase parentScene)
	{
		ShowDialog<QuestPrepareDialog>("Prefabs/UI/QuestPrepareDialog", _parent, _onHide, parentScene);
	}

	public static T ShowDialog<T>(string prefabPath, Transform _parent, OnDialogHide _onHide, SceneBase parentScene) where T : QuestPrepareDialog
	{
		return ShowDialog<T>(prefabPath, _parent, _onHide, DialogAnimeType.Scaling, parentScene);
	}

	protected override void Start()
	{
		base.Start();
		Init();
	}

	protected virtual void Init()
	{
		TemporaryVariables temporary = PlayerData.Instance.GetTemporaryVariables();
		m_QuestType = temporary.GetSelectedQuestType();
		MasterQuestStageRecord record = BattleStageInfoManager.Instance.GetMasterQuestStageRecord(m_QuestType, temporary.GetSelectedStageID());
		if (null != record)
		{
			TextInit(record);
		}
		SetHaveGem();

		m_Platoon = PlayerData.Instance.GetUserUnitManager().GetPlatoon(m_QuestType);
		if (null != m_Platoon)
		{
			KeepSentParty();
			if (null != m_PlatoonView)
			{
				m_PlatoonView.Initialize(m_Platoon, OnClickPlatoonIcon, OnLongPressPlatoonIcon);
			}
		}
	}

	/// <summary>
	/// 選択されているステージ情報でテキストの初期化.
	/// </summary>
	protected virtual void TextInit(MasterQuestStageRecord masterQuestStageRecord)
	{
		if (null != m_StageNameText)
		{
			m_StageNameText.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(masterQuestStageRecord.text_id);
		}
		if (null != m_StaminaText)
		{
			m_StaminaText.text = StaminaManager.Instance.GetStaminaText();
		}
	}

	protected void SetHaveGem()
	{
		if (null != m_HaveGemText)
		{
			m_HaveGemText.text = PlayerData.Instance.GetPlayer().GetHaveGem().ToString();
		}
	}

	protected void PlayStartButtonSE()
	{
		AudioPlayer.PlaySe2D("SFX_stage_start", "Se2D");
	}

	public virtual void OnStartBattleStageClick(string nextSceneName)
	{
		OnStartBattleStageClick(nextSceneName, false);
	}

	/// <summary>
	/// Starts the stage: QuestStart, then its result is kept for the battle and the scene
	/// changes to nextSceneName. startSePlayed: the caller has played its own start sound.
	/// </summary>
	public void OnStartBattleStageClick(string nextSceneName, bool startSePlayed)
	{
		TemporaryVariables temporary = PlayerData.Instance.GetTemporaryVariables();
		temporary.ClearQuestStartResult();
		if (!startSePlayed)
		{
			PlayStartButtonSE();
		}
		ButtonEnabled(false);

		ApiConnection.OnCompleteDelegate onComplete = (ResponseRoot.Result result) =>
		{
			temporary.SetQuestStartResult(result as QuestStart.Result);
			ParentScene.OnFadeChangeScene(nextSceneName, 1f, Color.black, 1f, Color.black);
		};
		ApiConnector.Instance.AddConnection(new QuestStartConnection(transform, onComplete,
			temporary.GetSelectedQuestType(), temporary.GetSelectedStageID(), TutorialManager.PopTutorialState()));
	}

	public virtual void OnHideClick()
	{
		ButtonEnabled(false);
		Hide();
	}

	public void OnSummonSettingClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		SummonSettingDialog.ShowDialog(transform, OnPartyDialogHide, m_Platoon.SummonBeastUnitContainerArray.Length);
	}

	public void OnVehicleSettingClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		VehicleSettingDialog.ShowDialog(transform, OnPartyDialogHide);
	}

	void OnClickPlatoonIcon(UnitIconData icon)
	{
		OnSummonSettingClick();
	}

	void OnLongPressPlatoonIcon(UnitIconData icon)
	{
		if (null != icon.Data)
		{
			SummonDetailsDialog.ShowDialog(transform, null, icon);
		}
	}

	/// <summary>
	/// The setting dialogs keep the party on the device only; what they changed goes to the
	/// server here. The tutorial party is the game's own and is not sent.
	/// </summary>
	void OnPartyDialogHide(DialogResult result)
	{
		if (QuestType.Tutorial == m_QuestType)
		{
			return;
		}
		// Each reply's player block replaces the manager's platoons, so the one the dialog changed
		// is copied into the one shown here.
		UnitPlatoon changed = PlayerData.Instance.GetUserUnitManager().GetPlatoon(m_QuestType);
		if (changed != m_Platoon)
		{
			m_Platoon.SetPlatoon(changed, false);
		}
		ulong[] summonSerialIDs = SummonSerialIDs();
		if (!summonSerialIDs.SequenceEqual(m_SentSummonSerialIDs))
		{
			ApiConnector.Instance.AddConnection(new UnitOrganizeConnection(transform, null,
				UnitType.BattleUnit, m_QuestType, summonSerialIDs, TutorialManager.PopTutorialState()));
		}
		if (VehicleID() != m_SentVehicleID)
		{
			ApiConnector.Instance.AddConnection(new UnitOrganizeConnection(transform, null,
				UnitType.SummonerUnit, m_QuestType, new ulong[] { (ulong)VehicleID() }, TutorialManager.PopTutorialState()));
		}
		KeepSentParty();
	}

	void KeepSentParty()
	{
		m_SentSummonSerialIDs = SummonSerialIDs();
		m_SentVehicleID = VehicleID();
	}

	/// <summary>
	/// The serial IDs of the summons in the party, in slot order (the server's summonSerialID).
	/// </summary>
	ulong[] SummonSerialIDs()
	{
		List<ulong> ids = new List<ulong>();
		foreach (UnitContainer unit in m_Platoon.SummonBeastUnitContainerArray)
		{
			if (null != unit)
			{
				ids.Add(unit.SerialID);
			}
		}
		return ids.ToArray();
	}

	/// <summary>
	/// The vehicle's master ID (the server's vehicleMasterID), 0 without a vehicle.
	/// </summary>
	int VehicleID()
	{
		return (null != m_Platoon.VehicleUnitContainer) ? m_Platoon.VehicleUnitContainer.ID : 0;
	}
}
