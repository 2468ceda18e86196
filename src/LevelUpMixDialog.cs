/*
 * Lets the player choose a base unit and up to five material units from their owned units, then
 * starts a level-up through the confirmation dialog. The first tap on the list sets the base, and
 * later taps fill the first empty material slot. Removals shift later slots forward so the filled
 * slots stay at the front. Each change refreshes the level-up button, cost and gold labels in
 * UpdateView. When the mix finishes, LevelUpCallback starts a fresh selection with the updated
 * unit as base, unless it has reached the level cap.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelUpMixDialog : DialogBase {

	/// <summary>
	/// Without a base, units at or above this level are left out of the list; a base reaching it
	/// after a mix is dropped.
	/// </summary>
	const int MAX_LEVEL = 100;
	/// <summary>
	/// Number of material slots given to LevelUpMixData.
	/// </summary>
	const int MATERIAL_NUM = 5;

	const float ICON_POSITION_X = -180.0f;
	const float ICON_POSITION_Y = -55.0f;
	const float ICON_INTERVAL = 115.0f;

	const int COLUMN_NUM = 4;
	const int ROW_NUM = 4;

	const float SCROLL_RANGE_WIDTH = 490f;
	const float SCROLL_RANGE_HEIGHT = 450.0f;

	[SerializeField] UnitListView listView;
	[SerializeField] UnitMaterialView materialView;

	[SerializeField] GameObject alertText1;
	[SerializeField] Text alertText2;

	[SerializeField] Text cost;
	[SerializeField] Text haveGold;

	[SerializeField]Button levelUpButton;

	//レベルアップ、進化、開発の対象


	[SerializeField] UnitInfoView baseInfoView;

	private LevelUpMixData levelUpData;

	/// <summary>
	/// BUnit is the icon of the chosen base, taken from the list when selected; MUnit holds the
	/// material icons in the order they were added.
	/// </summary>
	UnitIconData BUnit;
	List<UnitIconData> MUnit;

	UnitIconData storageBUnit;

	//選出リストの持つイベント
	SelectableEvent eventHandler;


	/// <summary>
	/// Set once the list has been built so that each later rebuild destroys the old list first.
	/// </summary>
	bool initializeView = false;
	
	[SerializeField]
	GameObject NoughGold;


	public static LevelUpMixDialog GetInstance()
    {
		return DialogBase.GetInstance<LevelUpMixDialog>();
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		// The selection data must exist before UpdateView reads it, so PossessUnitInit runs first.
		PossessUnitInit();
		UpdateView();
	}

	protected override void Update()
	{
		base.Update();
	}

	private void UpdateListView()
    {
		//リスト作り直すとき、一回削除！
		if ( initializeView ) {
			listView.Destroy();
		}
		UserUnitManager UnitManager = PlayerData.Instance.GetUserUnitManager();

		float Interval = ICON_INTERVAL;

		int ColumnNum = COLUMN_NUM;
		int RowNum = ROW_NUM;

		//リストに入っている要素を選択したときのイベント登録
		eventHandler = new SelectableEvent( levelUpData, OnSelectUnitList, OnRemoveUnitList );

		List<UnitContainer> HaveUnitList = UnitManager.GetSummonList();



		//リストに入っている要素を長押ししたときのイベント登録
		LongSelectableEvent LongEventHandler = new LongSelectableEvent( OnLongSelectUnitIcon );

		List<UnitContainer> UnitList = new List<UnitContainer>();
		// With a base chosen, candidates are the other units whose rarity lies between the base's
		// rarity minus three and the base's rarity. For example, a 5-star base accepts 2 to 5
		// stars. Without a base, any unit below MAX_LEVEL can become the base.
		if ( levelUpData.BaseUnitData != null ) {
			for ( int i = 0; i < HaveUnitList.Count; i++ ) {
				//Base自身は入らない
				if ( levelUpData.BaseUnitData == HaveUnitList[ i ] ) continue;

				//ベースよりレア度が高い要素は入らない
				if ( levelUpData.BaseUnitData.UnitStatus.Rarity < HaveUnitList[i].UnitStatus.Rarity ) continue;

				//ベースと☆差３の要素は入らない
				if ( levelUpData.BaseUnitData.UnitStatus.Rarity - 3 > HaveUnitList[ i ].UnitStatus.Rarity ) continue;

				UnitList.Add( HaveUnitList[ i ] );
			}
		} 
		else {
			for ( int i = 0; i < HaveUnitList.Count; i++ ) {
				//最大レベルの場合は入らない
				if(HaveUnitList[ i ].UnitStatus.Level >= MAX_LEVEL ) continue;

				UnitList.Add( HaveUnitList[ i ] );
			}
		}

		//***** リスト初期化 *****

		ListViewSystem.GridLayout layout = new ListViewSystem.GridLayout( ColumnNum,RowNum, Interval, ListViewSystem.Anchor.TopLeft );

		// Selection events go to eventHandler, which was just built around the current
		// levelUpData.
		listView.Initialize( UnitList.ToArray(), layout, eventHandler, LongEventHandler, ListViewSystem.ScrollType.Vertical );

		initializeView = true;
	}


	/**
	 * 所持召喚獣リストの初期化
	 */	 
	private void PossessUnitInit()
	{
		// Starts an empty selection. The list is built from it before the material view is bound
		// to the same data.
		levelUpData = new LevelUpMixData( MATERIAL_NUM );

		UpdateListView();

		//マテリアルの初期化
		materialView.Initialize( levelUpData, OnClickMaterialIcon, OnLongSelectUnitIcon );

		BUnit = null;
		MUnit = new List<UnitIconData>();

	}

	/**
	 * レベルアップボタンの有効、無効
	 */	 
	private void LevelUpButtonEnable( bool enable )
	{
		ColorBlock colors = levelUpButton.colors;
		Color color = colors.normalColor;

		// When disabled, the image takes the button's disabled colour as well as the component
		// being turned off.
		if ( !enable ) {
			color = colors.disabledColor;
		}

		levelUpButton.image.color = color;
		levelUpButton.enabled = enable;
	}

	/**
	 * ビューの更新
	 */	 
	private void UpdateView()
    {

		// The button is enabled only when there is a base, at least one material, a non-empty list
		// and enough gold for levelUpData.Cost. Only the gold check also shows the not-enough-gold
		// notice.
		Player player = PlayerData.Instance.GetPlayer();

		//所持ゴールドチェック
		bool possessGold = true;

		//レベルアップできるかチェック
		bool activeLevelUp = true;

		//マテリアルが空かチェック(素材が１つもなければボタンを無効に)
		if ( levelUpData.EmptyMaterial() ) {
			activeLevelUp = false;
		}

		//リストが空か
		if ( listView.IsEmpty() ) {
			activeLevelUp = false;
		}

		//ゴールドが足りない
		if ( levelUpData.Cost > player.GetHaveGold() ) {
			activeLevelUp = false;
			possessGold = false;
		}

		//ベースユニットがない
		if ( levelUpData.BaseUnitData == null ) {
			activeLevelUp = false;
		}


		LevelUpButtonEnable( activeLevelUp );

		UnitContainer BUnit = levelUpData.BaseUnitData;
		UnitContainer[] MUnit = levelUpData.MaterialData;
		baseInfoView.Set( BUnit, MUnit );

		// The hint to pick a base shows while no base is chosen.
		alertText2.gameObject.SetActive( BUnit == null );


		NoughGold.SetActive( !possessGold );

		//所持金
		haveGold.text = player.GetHaveGold().ToString();

		//必要ゴールド
		cost.text = levelUpData.Cost.ToString() + " Gold";

		// Shows the empty-list notice when the filtered list has no units.
		alertText1.SetActive( listView.Count == 0 );



			
	}

	/**
	 * 召喚獣のリストを選択した時のイベント
	 */	 
	private void OnSelectUnitList( UnitIconData icon )
	{
		InsertMaterial( icon );

		UpdateView();
	}

	/**
	 * 召喚獣のリストを選択解除した時のイベント
	 */	 
	private void OnRemoveUnitList( UnitIconData icon )
	{
		// Finds the slot holding this unit by reference and removes only the first match.
		for ( int i = 0; i < levelUpData.MaterialData.Length; i++ ) {
			if(levelUpData.MaterialData[i] == icon.Data)
            {
				RemoveMaterial( icon, i );
				break;
            }
		}

		UpdateView();
	}

	/**
	 * 召喚獣の詳細情報
	 */	 
	private void OnLongSelectUnitIcon( UnitIconData icon )
	{
		SummonDetailsDialog.ShowDialog(transform, null, icon );
	}

	/**
	 * 素材をINSERT
	 */	 
	private void InsertMaterial( UnitIconData icon )
	{
		// With no base yet, the tapped unit becomes the base and leaves the list. The list is then
		// rebuilt with the rarity filter for that base.
		if ( levelUpData.BaseUnitData == null ) {

			levelUpData.BaseUnitData = icon.Data;
			BUnit = listView.Remove( icon.Data );

			UpdateListView();

            AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

			return;
		}

		// Otherwise the first empty slot is filled; when every slot is taken, nothing happens.
		for ( int i = 0; i < levelUpData.MaterialData.Length; i++ ) {
			if ( levelUpData.MaterialData[ i ] == null ) {
				levelUpData.MaterialData[ i ] = icon.Data;

				MUnit.Add( icon );

                AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

                return;
			}
		}
	}

	/**
	 * 素材を破棄
	 */	 
	private void RemoveMaterial( UnitIconData icon, int index )
	{
        AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

        //召喚獣を削除
        levelUpData.MaterialData[ index ] = null;

		//詰める
		for ( int i = index; i < levelUpData.MaterialData.Length - 1; i++ ) {
			// One pass moves each gap one step toward the end. For example, slots
			// A,null,C,null,null after clearing index 1 become A,C,null,null,null.
			if ( levelUpData.MaterialData[ i ] == null && levelUpData.MaterialData[ i + 1 ] != null ) {
				levelUpData.MaterialData[ i ] = levelUpData.MaterialData[ i + 1 ];
				levelUpData.MaterialData[ i + 1 ] = null;
			}
		}


		MUnit.Remove( icon );

		// Clears the selected mark on this icon in the list.
		listView.NotifySelect( icon, false );

	}

	/**
	 * ベースユニットを破棄
	 */	 
	private void RemoveBaseUnit( UnitIconData icon )
	{
        AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

        levelUpData.BaseUnitData = null;

		// The base icon goes back into the list before the rebuild below.
		listView.Insert( BUnit );
		listView.NotifySelect( BUnit, false );

		listView.Reposition();

		BUnit = null;

		// Goes from the last added material back to the first, passing the list position as the
		// slot index.
		for ( int i = MUnit.Count - 1; i >= 0; i-- ) {
			RemoveMaterial( MUnit[ i ], i );
		}

		// Rebuilding without a base brings back the candidate list without the rarity filter.
		UpdateListView();
	}

	/**
	 * マテリアルの召喚獣を選択した時のイベント
	 */	 
	private void OnClickMaterialIcon( UnitIconData icon )
	{

		// Tapping the base clears the base and then every material.
		if ( levelUpData.BaseUnitData == icon.Data ) {
			RemoveBaseUnit( icon );
		}

		for ( int i = 0; i < levelUpData.MaterialData.Length; i++ ) {
			if ( levelUpData.MaterialData[ i ] == icon.Data ) {
				RemoveMaterial( icon, i );
			}
		}


		UpdateView();
	}

	/**
	 * レベルアップボタン
	 */	 
	public void OnLevelupClick()
	{
		// Keeps the base icon chosen before the mix.
		storageBUnit = BUnit;

    	LevelUpCheckDialog.Args args = new LevelUpCheckDialog.Args();
		args.baseUnit = BUnit;
		args.selectUnitList = new List<UnitIconData>();
		for ( int i = 0; i < levelUpData.MaterialData.Length; i++ ) {
			if ( levelUpData.MaterialData[ i ] != null ) {
				// Only filled slots are sent, each wrapped in new icon data, in slot order.
				args.selectUnitList.Add( new UnitIconData( levelUpData.MaterialData[ i ] ) );
			}
		}
		args.nextLevel = baseInfoView.GetNextLevel();
		args.cost = levelUpData.Cost;
		args.type = MixType.LevelUp;

		args.callback = LevelUpCallback;

		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

		LevelUpCheckDialog.ShowDialog(transform, null, args );
    }

	public void LevelUpCallback( UnitIconData baseData )
    {
		Debug.LogWarning("baseData:" + baseData.Data.__dump__);

		// The mixed unit becomes the new base with empty materials, unless its level is at
		// MAX_LEVEL or above, in which case no base is chosen.
		levelUpData = new LevelUpMixData( MATERIAL_NUM );
		levelUpData.BaseUnitData = baseData.Data;
		if ( baseData.Data.UnitStatus.Level >= MAX_LEVEL )
			levelUpData.BaseUnitData = null;


		// The material view is pointed at the new data before the list is rebuilt with that base's
		// filter.
		materialView.Reset( levelUpData );

		UpdateListView();

		MUnit = new List<UnitIconData>();
		BUnit = baseData;

		//最大レベルに達していれば選択できない
		if(baseData.Data.UnitStatus.Level >= MAX_LEVEL )
			BUnit = null;

		UpdateView();
	}

	/**
	 * 閉じるボタン
	 */	 
	public void OnHideClick()
	{
        AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

        Hide( null );
	}

	/**
	 * ディアログシーン表示関数
	 */	 
	public static void ShowDialog( Transform _parent, OnDialogHide _onHide )
	{
		LevelUpMixDialog dialog = ShowDialog<LevelUpMixDialog>("Prefabs/UI/LevelUpMixDialog", _parent, _onHide, DialogAnimeType.None);
		if(null == dialog)
			return;
		// The first time, the mix's explanation opens over it (TutorialMixDialog saves the flag).
		if(TutorialFlagValue.OFF == (TutorialFlagValue)PlayerData.Instance.GetTutorialFlag(TutorialFlagKey.SummonLevelUp))
			TutorialMixDialog.ShowDialog(dialog.transform, null, TutorialFlagKey.SummonLevelUp);
	}

	public class SelectableEvent : UnitListView.ClickEventHandler
	{
		private UnitListView.OnClickEvent onSelect;
		private UnitListView.OnClickEvent onRemove;
		private LevelUpMixData data;

		public SelectableEvent( LevelUpMixData Data, UnitListView.OnClickEvent onselect, UnitListView.OnClickEvent onremove ) {
			onSelect = onselect;
			onRemove = onremove;

			data = Data;
		}

		public void SetData( LevelUpMixData d ) { data = d; }

		/// <summary>
		/// Tapping a unit already in a slot always removes it. Otherwise, full slots block the tap,
		/// and the icon's IsSelect decides between select and remove.
		/// </summary>
		public override void OnClickEvent( UnitIconData Data )
		{
			List<UnitContainer> materiallist = new List<UnitContainer>();
			materiallist.AddRange( data.MaterialData );

			//素材であれば外す
			if (materiallist.Contains(Data.Data))
			{
				Data.IsSelect = false;

				if ( onRemove != null )
					onRemove( Data );
				return;
			}

			//素材が満杯
			if ( data.IsFull() ) {
				Debug.Log("IsFull");
				return;
			}

			if ( !Data.IsSelect ) {
				Data.IsSelect = true;
				
				if ( onSelect != null )
					onSelect( Data );

			}
			else {
				Data.IsSelect = false;

				if ( onRemove != null )
					onRemove( Data );

			}
		}
	}

	public class LongSelectableEvent : UnitListView.LongPressEventHandler
	{
		private UnitListView.OnLongPressEvent onLongSelect;
		private LevelUpMixData data;

		public LongSelectableEvent( UnitListView.OnLongPressEvent onlongselect ) {
			onLongSelect = onlongselect;
		}

		/// <summary>
		/// Forwards the long press to the given handler when one is set.
		/// </summary>
		public override void OnLongPressEvent( UnitIconData Data )
		{
			if ( onLongSelect != null )
				onLongSelect( Data );
		}
	}


}
