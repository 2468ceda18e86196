/*
 * Lets the player choose the vehicle for the platoon of the currently selected quest type. Start
 * highlights the platoon's current vehicle in a horizontal list, and each click moves the
 * highlight. OnCompletionClick stores the highlighted vehicle on that platoon and saves the unit
 * manager before hiding.
 */
using System.Collections.Generic;
using UnityEngine;


public class VehicleSettingDialog : DialogBase
{
	[SerializeField]
	private HeroUnitListView m_ListView;

	HeroUnitIconData m_CurrentIconData;

	private UnitContainer m_CurrentVehicle;

	/// <summary>
	/// Read once in Start; OnCompletionClick writes to the platoon of this same quest type.
	/// </summary>
	private QuestType m_CurrentQuestType;

	public static VehicleSettingDialog GetInstance()
	{
		return GetInstance<VehicleSettingDialog>();
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		m_CurrentQuestType = PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType();

		UserUnitManager uum = PlayerData.Instance.GetUserUnitManager();
		List<UnitContainer> vehicleList = uum.GetVehicleList();

        m_CurrentVehicle = uum.GetPlatoon(m_CurrentQuestType).VehicleUnitContainer;

		ListViewSystem.GridLayout layout = new ListViewSystem.GridLayout(8, 1, 115f, ListViewSystem.Anchor.MiddleLeft);

		// 乗り物画面の表示
		m_ListView.Initialize(vehicleList.ToArray(), layout, new HeroUnitListView.ClickableEvent(OnClickIcon), ListViewSystem.ScrollType.Horizontal);

		// No icon is highlighted when the platoon's current vehicle is not found in the list.
		m_CurrentIconData = m_ListView.Find(m_CurrentVehicle);

		if (m_CurrentIconData != null)
		{
			m_CurrentIconData.IsSelect = true;
		}
	}

	void OnClickIcon(HeroUnitIconData data)
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

		// 古いアイコン
		if (m_CurrentIconData != null)
		{
			m_CurrentIconData.IsSelect = false;
		}

		// 新しいアイコンに更新
		HeroUnitIconData newData = data;
		newData.IsSelect = true;

		m_CurrentIconData = newData;
	}

	protected override void Update()
	{
		base.Update();
	}

	public void OnCompletionClick()
	{
		PEDebug.Test.Assert(m_CurrentIconData != null, "乗り物が選択されていません");

		UserUnitManager uum = PlayerData.Instance.GetUserUnitManager();
        UnitPlatoon platoon = uum.GetPlatoon(m_CurrentQuestType);
		// The platoon change is saved to storage right away, before the dialog starts hiding.
		platoon.SetVehicle(m_CurrentIconData.Data.ID, true);
		UserUnitManager.Save(uum);

		ButtonEnabled(false);

		Hide(null);

		Debug.LogWarning("vehicle:" + m_CurrentIconData.Data.UnitBaseRecord._UnitPrefabName);
	}

	public void OnHideClick()
	{
		ButtonEnabled(false);
		Hide(null);
	}

	public static void ShowDialog(Transform _parent, DialogBase.OnDialogHide _onHide)
	{
		// Shown with the scaling animation; the returned dialog is not used because Start does all
		// the setup.
		VehicleSettingDialog dialog = ShowDialog<VehicleSettingDialog>("Prefabs/UI/VehicleSettingDialog", _parent, _onHide, DialogBase.DialogAnimeType.Scaling);
	}
}
