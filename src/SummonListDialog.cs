/*
 * Unit collection dialog. A race tab picks which entries of the player's unit book are shown.
 * UpdateTabView filters the book by the mapped RaceType, lays the units out in a vertically
 * scrolling UnitListView grid and sorts them by name, then rarity. Clicking an icon opens
 * SummonDetailsDialog as a child of this dialog. All setup happens in Start rather than
 * ShowDialog, and each tab click rebuilds the list from scratch.
 */
using System;
using System.Timers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 仲魔一覧用ダイアログ.
/// </summary>
public class SummonListDialog : DialogBase
{


	/// <summary>
	/// 仲魔アイコン同士の間隔
	/// </summary>
	private const float ICON_INTERVAL = 120.0f;
	
	/// <summary>
	///  横に並べられるアイコンの数
	/// </summary>
	private const int COLUMN_NUM = 8;
	
	/// <summary>
	/// 縦に並べられるアイコンの数
	/// </summary>
	private const int ROW_NUM = 5;
	
	
	/// <summary>
	/// スクロール領域の横幅
	/// </summary>
	private const float SCROLL_RANGE_WIDTH = 1050.0f;
	
	/// <summary>
	/// スクロール領域の縦幅
	/// </summary>
	private const float SCROLL_RANGE_HEIGHT = 750.0f;
	
	/// <summary>
	/// Adapts a UnitListView.OnClickEvent delegate to the list view's ClickEventHandler type. A
	/// null delegate makes clicks do nothing.
	/// </summary>
	public class SummonListSelectableEvent : UnitListView.ClickEventHandler
	{
		
		private UnitListView.OnClickEvent onSelect;
		
		public SummonListSelectableEvent(UnitListView.OnClickEvent onselect)
		{
			this.onSelect = onselect;
		}
		
		public override void OnClickEvent(UnitIconData Data)
		{
			if (this.onSelect != null)
				this.onSelect.Invoke(Data);
		}

	}

	/// <summary>
	/// タブ選択中.
	/// </summary>
	[SerializeField]
	private Sprite TabON;
	/// <summary>
	/// タブ 未選択.
	/// </summary>
	[SerializeField]
	private Sprite TabOFF;
	/// <summary>
	/// タブボタン群.
	/// </summary>
	[SerializeField]
	private Button[] TabBtn;

	/// <summary>
	/// 仲魔部分のコンテンツ親.
	/// </summary>
	[SerializeField]
	private Transform ContentsRoot;
	/// <summary>
	/// 仲魔部分のRectTransform.
	/// </summary>
	[SerializeField]
	private RectTransform Contents;

	/// <summary>
	/// ユニット一覧
	/// </summary>
	[SerializeField]
	private UnitListView listView;

	/// <summary>
	/// 仲魔種別.
	/// </summary>
	public enum ViewRaceType : int
	{
		/// <summary>
		/// Tab i corresponds to value i, both for OnClickTab's argument and for highlighting in
		/// UpdateTabView.
		/// </summary>
		Champions = 0,
		GodGroups = 1,
		Eidolons = 2,
		Asmodians = 3,
		Dragons = 4,
	}
	/// <summary>
	/// 選択中の仲魔種別.
	/// </summary>
	private ViewRaceType currentSelect;

	/// <summary>
	/// 仲魔図鑑のパネル.
	/// </summary>
	private List<UserUnitBook> unitBookPanel;

	/// 初期化済みフラグ	
	private bool initializeView = false;
	
	/// <summary>
	/// タブ更新.
	/// </summary>
	private void UpdateTabView()
	{
		
		// The list is destroyed only after a first build. The flag is false on the first call, so
		// nothing is destroyed then.
		if( this.initializeView )
			this.listView.Destroy();
		
		//----１、タブ掃除---Start

		for (var i = 0; i < TabBtn.Length; i++)
		{
			Button tabBtn = TabBtn[i];
			Text tabText = tabBtn.transform.Find("Text").GetComponent<Text>();
			Sprite tabSprite = TabOFF;
			Color textColor = Color.white;
			if (currentSelect == (ViewRaceType)i)
			{
				tabSprite = TabON;
				textColor = Color.black;
			}

			tabBtn.image.sprite = tabSprite;
			tabText.color = textColor;
		}
		//----１、タブ掃除---End


		//----２、対象選出---Start
		// 所持仲魔数
		UserUnitManager userUnitMg = PlayerData.Instance.GetUserUnitManager();
		
		//出力配置定義
		float IconSpaceWidth  = ICON_INTERVAL;
		int placeCountWidth	 =	COLUMN_NUM ;
		int placeCountHeight =	ROW_NUM ;
		
		//選択イベント処理抽象
		SummonListSelectableEvent selectable = new SummonListSelectableEvent(new UnitListView.OnClickEvent(this.OnSelectUnitIcon));
		
		//図鑑のすべてのユニット情報を保存
		List<UserUnitBook> unitData = userUnitMg.GetBookList();
		List<UnitContainer> unit = new List<UnitContainer>();
		for (int i = 0; i < unitData.Count; i++)
		{
			UserUnitBook userUnitBook = unitData[i];
			UnitContainer baseData = userUnitBook.UnitData;
			// Keeps only book entries whose race equals the tab's mapped RaceType. An unmapped tab
			// value maps to RaceType.None.
			if (baseData.UnitStatus.RaceType == this.getRaceType(this.currentSelect)) // 図鑑ページの種族を判定
			{

				unit.Add(baseData);
			}
		}
		
		//----２、対象選出---End
		
		
		
		
		//グリッドオブジェクトを生成
		ListViewSystem.GridLayout gridLayout = new ListViewSystem.GridLayout(
				placeCountWidth, placeCountHeight,
				IconSpaceWidth,
				ListViewSystem.Anchor.TopLeft);
				
		// The grid holds 8 columns by 5 rows, spaced 120 apart and anchored top-left. A fresh
		// SummonListSelectableEvent routes clicks to OnSelectUnitIcon.
		this.listView.Initialize(unit.ToArray(), gridLayout, selectable, null, ListViewSystem.ScrollType.Vertical);

		// Sorting runs after Initialize, using BookSortFunction on the icon data.
		this.listView.Sort(BookSortFunction);
		
		this.initializeView = true;
		
		return;
		

	}

	/// <summary>
	/// リストのソート方法の定義
	/// </summary>
	private int BookSortFunction(UnitIconData a, UnitIconData b)
	{
		MasterUnitRecord unitInfoA = a.Data.MasterUnitRecord;
		MasterUnitRecord unitInfoB = b.Data.MasterUnitRecord;
		
		// Orders by name with String.Compare, which compares culture-sensitively. Ties fall back
		// to ascending rarity: rarity 3 against 5 returns -2, so the rarity 3 unit comes first.
		int ret = String.Compare(unitInfoA.name, unitInfoB.name);
		
		if (ret == 0)
		{
			//レアリティでソート（同じユニットの場合）
			UnitBaseRecord unitBaseA = a.Data.UnitBaseRecord;
			UnitBaseRecord unitBaseB = b.Data.UnitBaseRecord;

			ret = unitBaseA._Rarity - unitBaseB._Rarity;
		}
		return ret;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	private void Initialize()
	{
		currentSelect = ViewRaceType.Champions;		// 最初の仲魔種別
		// Start calls this before base.Start, so the Champions tab is built before the base
		// class's Start logic runs.
		UpdateTabView();								// タブを更新
	}

	/// <summary>
	/// A method called on the first Update frame.
	/// </summary>
	protected override void Start()
	{
		// 初期化
		Initialize();
		base.Start();
	}

	/// <summary>
	/// A method called on every Update frame.
	/// </summary>
	protected override void Update()
	{
	}

	/// <summary>
	/// タブ切り替え.
	/// </summary>
	/// <param name="raceType">仲魔種別.</param>
	public void OnClickTab(int raceType)
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		// The button's int is cast directly, so it must be a ViewRaceType value for highlighting
		// and race mapping to match.
		currentSelect = (ViewRaceType)raceType;
		// タブ押されたときに更新
		UpdateTabView();
	}

	/// <summary>
	///  仲魔アイコンをクリックした際に反応する
	/// </summary>
	/// <param name="icon"></param>
	private void OnSelectUnitIcon(UnitIconData icon)
	{
		// Opens the details as a child of this dialog, with no hide callback.
		SummonDetailsDialog.ShowDialog( this.transform , null,  icon );
	}
	
	/// <summary>
	/// ダイアログを閉じる.
	/// </summary>
	public void OnClickClose()
	{
		Hide();
	}

	/// <summary>
	/// ダイアログを開く.
	/// </summary>
	public static new void ShowDialog(Transform _parent, OnDialogHide _onHide)
	{
		// The returned dialog is not used; the list fills in when Start runs.
		SummonListDialog dialog = ShowDialog<SummonListDialog>("Prefabs/UI/SummonListDialog", _parent, _onHide, DialogAnimeType.None, null);
	}

	/// <summary>
	/// RaceTypeをMasterTableで使えるように変換して返す
	/// </summary>
	/// <param name="viewtype"></param>
	/// <returns></returns>
    private RaceType getRaceType(ViewRaceType viewtype)
    {
        // Maps each tab value to the master RaceType. Any other value yields RaceType.None, which
        // matches only units whose race is None.
        switch (viewtype)
        {
	        case ViewRaceType.Champions:
	        	return RaceType.Champion;
	        case ViewRaceType.Asmodians:
	        	return RaceType.Asmodian;
	        case ViewRaceType.Eidolons:
	        	return RaceType.Eidolon;
	        case ViewRaceType.GodGroups:
	        	return RaceType.GodGroup;
	        case ViewRaceType.Dragons:
	        	return RaceType.Dragon;
			default:
	        	return RaceType.None;
        }
    }
}
