/*
 * Displays the player's owned summons in a one-row horizontal list, with a detail panel for the
 * selected icon. Start builds the list and selects the first icon. Each click moves the single
 * selection and refreshes the detail.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UnitListDialog : DialogBase {

	private const float	ICON_POSITION_X				= -1090.0f;
	private const float	ICON_POSITION_Y				= -115.0f;
	private const float ICON_INTERVAL				= 115.0f;
	private const int   COLUMN_NUM					= 10;
	private const int	ROW_NUM						= 1;
	private const float SCROLL_RANGE_WIDTH			= 115.0f;
	private const float SCROLL_RANGE_HEIGHT			= 450.0f;

	[SerializeField] private UnitListView listView;
	[SerializeField] private UnitListDetail detail;

	private UnitIconData current = null;

	protected override void Start()
	{
		base.Start();	// 親クラスを継承

		Vector2 scrollSize = new Vector2(SCROLL_RANGE_WIDTH, SCROLL_RANGE_HEIGHT);
		UserUnitManager unitManager = PlayerData.Instance.GetUserUnitManager();

		// リスト表示の設定
		float iconWidth = ICON_INTERVAL;
		int iconColumNum = COLUMN_NUM;
		int iconrowNum = ROW_NUM;

		// Only clicks are handled; null is passed for the long-press event.
		UnitListView.ClickableEvent clickEvent = new UnitListView.ClickableEvent( OnClickIconInUnitList );

		List<UnitContainer> data = unitManager.GetSummonList();

		ListViewSystem.GridLayout layout = new ListViewSystem.GridLayout(
			iconColumNum, iconrowNum,
			iconWidth,
			ListViewSystem.Anchor.MiddleLeft
			);

		listView.Initialize(
			data.ToArray(),
			layout, 
			clickEvent, 
			null,
			ListViewSystem.ScrollType.Horizontal
			);

		// 最初にリストの最初を選択
		current = null;
		if(current == null)
		{		
			// Index 0 is the first summon in GetSummonList order; it starts selected and fills the
			// initial detail panel.
			current = listView.Find(0);
			current.IsSelect = true;
			listView.NotifySelect(current, true);
			detail.Set(current.Data);
		}
	}

	/// <summary>
	/// アイコンクリック
	/// </summary>
	void OnClickIconInUnitList(UnitIconData icon)
	{
		// One icon stays selected: the previous one is cleared on its data and in the view before
		// the new one is set.
		if(current != null)
		{
			current.IsSelect = false;
			listView.NotifySelect(current, false);
		}

		UnitIconData data = icon;
		data.IsSelect = true;
		current = data;
		
		listView.NotifySelect(current, true);
		
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D", null );
		
		detail.Set(icon.Data);
	}

	public void OnClickClose()
	{
		Hide();
	}
	
	public static void ShowDialog(Transform _parent, OnDialogHide _onHide)
	{
		// ダイアログ表示
		UnitListDialog result = ShowDialog<UnitListDialog>("Prefabs/UI/UnitListDialog", _parent, _onHide );
		if( null == result )
		{
			return;
		}
	}
}
