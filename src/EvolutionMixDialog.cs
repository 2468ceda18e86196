/*
 * Runs the evolution mix screen. The grid lists only level-capped units that can still gain
 * rarity. The first pick becomes the base and cuts the list down to units that can serve as the
 * single material, and a second pick fills the material slot. Picks live in an EvolutionMixData
 * with one material slot, while BaseUnit, MaterialUnit and EraseUnit hold the matching icons and
 * removed entries so a deselect can restore them. UpdateView recomputes gold, cost and the evolve
 * button after each change, and the evolve button hands the pair to LevelUpCheckDialog, whose
 * callback clears the picks and rebuilds the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;



/// <summary>
/// 進化合成ダイアログ.
/// </summary>
public class EvolutionMixDialog : DialogBase
{
	//============================================================
	// Constants.

	private const int		MAX_LEVEL				= 100;	
	/// <summary>
	/// Together with MAX_LEVEL, this bounds the list: a unit is shown only at level 100 or more and
	/// rarity below 6.
	/// </summary>
	private const int		MAX_RARITY				= 6;

	/// <summary>
	/// This is the number of material slots given to EvolutionMixData. The selection code reads and
	/// writes only slot 0.
	/// </summary>
	private const int		MATERIAL_NUM			= 1;


	/// <summary>ユニットアイコンの位置 X.</summary>
	private const float		ICON_POSITION_X			= -180.0f;
	/// <summary>ユニットアイコンの位置 Y.</summary>
	private const float		ICON_POSITION_Y			=   -55.0f;
	/// <summary>ユニットアイコンの間隔.</summary>
	private const float		ICON_INTERVAL			=  115.0f;
	/// <summary>アイコンの縦列数.</summary>
	private const int		 COLUMN_NUM				= 4;
	/// <summary>アイコンの横列数.</summary>
	private const int		 ROW_NUM				= 4;

	/// <summary>スクロール領域 横幅.</summary>
	private const float		SCROLL_RANGE_WIDTH		= 490.0f;
	/// <summary>スクロール領域 縦幅.</summary>
	private const float		SCROLL_RANGE_HEIGHT		= 450.0f;


	//============================================================
	// Serialize Fields.


	[SerializeField] private UnitListView		listView		= null;
	[SerializeField] private UnitMaterialView	materialView	= null;
	[SerializeField] private EvolutionUnitInfoView	evolUnitInfo;
	[SerializeField] private Button				evolButton		= null;
	[SerializeField] private Text				cost			= null;
	[SerializeField] private Text				haveGold		= null;	// 所持ゴールド.

	[SerializeField] private GameObject		NoSummon			= null;
	[SerializeField] private GameObject		NoughGold			= null;	// ゴールドが足りない.

	//============================================================
	// Variables.

	private EvolutionMixData	evolutionMixData;

	/// <summary>
	/// These are the icon objects for the current base and material picks. They are kept so their
	/// selected mark can be cleared and the base can be reinserted into the list.
	/// </summary>
	private UnitIconData BaseUnit;
	private UnitIconData MaterialUnit;



	/// <summary>
	/// Holds the units removed from the list when a base is chosen. They are reinserted when that
	/// base is deselected.
	/// </summary>
	private ListViewDataCollection EraseUnit;


	/// <summary>
	/// Set at the end of Start. Any later Start destroys the old list view before building a new
	/// one.
	/// </summary>
	private bool				initializeView;
	

	//============================================================
	// [MonoBehaviour Functions].



	/// <summary><see cref="MonoBehaviour.Start()"/>.</summary>
	protected override void Start()
	{
		base.Start();

		if(initializeView)
		{
			this.listView.Destroy();
		}

		Vector2 scrollRange = new Vector2(
										 SCROLL_RANGE_WIDTH,
			SCROLL_RANGE_HEIGHT
			);
		float intervalX = ICON_INTERVAL;
		int columnNum = COLUMN_NUM;
		int rowNum = ROW_NUM;

		// A new selection object is created on each Start, so any earlier picks are dropped.
		evolutionMixData = new EvolutionMixData( MATERIAL_NUM );

		// This handler routes list selections to OnSelectUnitList and deselections to
		// OnRemoveUnitList, and it is also given the mix data.
		LevelUpMixDialog.SelectableEvent	localHandler	= new LevelUpMixDialog.SelectableEvent(
			evolutionMixData ,
			OnSelectUnitList , OnRemoveUnitList );

		LevelUpMixDialog.LongSelectableEvent longHandler = new LevelUpMixDialog.LongSelectableEvent(this.OnLongSelectUnitIcon);
		List<UnitContainer> unitListData = PlayerData.Instance.GetUserUnitManager().GetSummonList();
		List<UnitContainer> unitListFilter = new List<UnitContainer>();

		// Filtering examples: a unit at level 100 and rarity 3 is listed, while one at level 99 or
		// at rarity 6 is not.
		for (int i = 0; i < unitListData.Count; i++)
		{
			if(ExprLevelMaxUnit(unitListData[i]))
			{
				unitListFilter.Add(unitListData[i]);
			}
		}

		// Builds a grid of four columns by four rows, 115 units apart, scrolling vertically.
		ListViewSystem.GridLayout grid = new ListViewSystem.GridLayout(columnNum, rowNum, intervalX, ListViewSystem.Anchor.TopLeft);
		this.listView.Initialize(unitListFilter.ToArray(), grid, localHandler, longHandler, ListViewSystem.ScrollType.Vertical);
		this.materialView.Initialize(evolutionMixData, OnClickIconInMaterial, OnLongSelectUnitIcon);
		// The remembered icons are cleared so that the next pick is treated as a base.
		this.BaseUnit = null;
		this.MaterialUnit = null;
		this.EraseUnit = null;
 		UpdateView();
		this.initializeView = true;

    }

	/// <summary>
	/// Returns true for a level of 100 or more with a rarity below 6. This is the condition for a
	/// unit to appear in the list at all.
	/// </summary>
	private bool ExprLevelMaxUnit(UnitContainer data)
	{
		return data.UnitStatus.Level >= MAX_LEVEL && data.UnitStatus.Rarity < MAX_RARITY;
	}

	/// <summary>
	/// Matches the units to drop once a base is set: anything under level 100, or with a rarity
	/// different from the base. It reads BaseUnit, so it may only run after BaseUnit is assigned.
	/// </summary>
	private bool ExprMaterialUnit(UnitIconData arg)
	{
		return arg.Data.UnitStatus.Level < MAX_LEVEL ||
			BaseUnit.Data.UnitStatus.Rarity != arg.Data.UnitStatus.Rarity;
	}

    private void OnSelectUnitList(UnitIconData icon)
    {
		EvolutionMixData mixData = evolutionMixData;

		// With no base yet, the pick becomes the base. Otherwise it fills the material slot if
		// that is empty, and with both slots filled the pick is ignored.
		if (mixData.BaseUnitData == null)
		{
			// ベースユニットに追加する.階級が素の状態のユニットは選択出来ないので、演算する必要が無い.
                mixData.BaseUnitData = icon.Data;

                // BaseUnit must be set before RemoveList runs, because ExprMaterialUnit compares
                // against it.
                BaseUnit = icon;

                // The base leaves the list first, then every unit that ExprMaterialUnit matches,
                // and the removed units are kept in EraseUnit. For example, a base at rarity 3
                // leaves only rarity-3 units in the list.
                this.listView.Remove(icon.Data);
                this.EraseUnit = this.listView.RemoveList<UnitListViewDataCollection, UnitIconData>(ExprMaterialUnit);
			    this.listView.Reposition();

				UpdateView();

				AudioPlayer.PlaySe2D("SFX_button_push", AudioPlayer.AudioBusType.Se2D);;

		}
		else if (mixData.MaterialData[0] == null)
		{
			// 素材ユニットに追加
			mixData.MaterialData[0] = icon.Data;

			MaterialUnit = icon;

			UpdateView();

			AudioPlayer.PlaySe2D("SFX_button_push", AudioPlayer.AudioBusType.Se2D);;
		}
    }

    private void OnRemoveUnitList(UnitIconData icon)
    {
        EvolutionMixData mixData = evolutionMixData;

        // Only the material can be deselected here. Any other icon, the base included, leaves the
        // state unchanged.
        if (mixData.MaterialData[0] == icon.Data)
        {
            mixData.MaterialData[0] = null;

			// The icon's selected mark is cleared before the reference to it is dropped.
			MaterialUnit.IsSelect = false;

			MaterialUnit = null;

			UpdateView();
			AudioPlayer.PlaySe2D("SFX_button_push", AudioPlayer.AudioBusType.Se2D);
        }
		
    }

	private void OnClickIconInMaterial(UnitIconData icon)
	{
		EvolutionMixData mixData = evolutionMixData;

		// Clicks in the material view do nothing until a base has been chosen.
		if (mixData.BaseUnitData == null)
		{
			return;
		}

		// Clicking the base undoes the whole pick. The material is cleared as well, the base and
		// every unit removed with it go back into the list, and the base is shown as unselected.
		if (mixData.BaseUnitData == icon.Data)
		{
			mixData.BaseUnitData = null;

			if (mixData.MaterialData[0] != null)
			{
				mixData.MaterialData[0] = null;

                MaterialUnit.IsSelect = false;

                MaterialUnit = null;

			}
            listView.Insert(BaseUnit);
			listView.InsertList(EraseUnit);
 

             this.listView.NotifySelect(BaseUnit, false);
            this.listView.Reposition();

            BaseUnit = null;
            // EraseUnit is emptied once its units are back in the list.
            EraseUnit.Clear();
			UpdateView();

			AudioPlayer.PlaySe2D("SFX_button_push", AudioPlayer.AudioBusType.Se2D);
			return;
        }
        else if (mixData.MaterialData[0] != null)
        {
            // Any other click while a material is set goes to OnRemoveUnitList, which clears the
            // slot only when the icon is the material.
            OnRemoveUnitList(icon);
            return;
        }
        return;
	}



	/// <summary>
	/// Long presses in both the list and the material view open this unit's detail dialog over the
	/// mix dialog.
	/// </summary>
	private void OnLongSelectUnitIcon(UnitIconData icon)
	{
		// ダイアログを表示する.
		SummonDetailsDialog.ShowDialog(
			this.transform,		// parent
			null,		// onHide
			icon						// icon
		);
	}


	/// <summary>
	/// 進化合成ダイアログを更新
	/// </summary>
	private void UpdateView()
	{
		Player      player       = PlayerData.Instance.GetPlayer();
		EvolutionMixData mixData  = evolutionMixData;

		// The gold text set here is parsed again below for the cost check, so it must stay a plain
		// integer string.
		this.haveGold.text     = player.GetHaveGold().ToString();


		// The no-unit notice shows whenever the list is empty, including when a base pick has
		// removed every other unit.
		this.NoSummon.SetActive(this.listView.Count <= 0);

		this.evolUnitInfo.Set(mixData.BaseUnitData, mixData.MaterialData[0], listView, MixType.Evolution);
		
		this.cost.text = mixData.Cost + " Gold";
		// canEvolve is false only when both slots are filled and the cost is more than the gold
		// shown. Example: cost 5000 with 3000 gold gives false, which disables the button and shows
		// the gold warning.
		bool canEvolve = !(
			mixData.BaseUnitData != null &&
			mixData.MaterialData[0] != null &&
			mixData.Cost > int.Parse(haveGold.text) );

		// The button is tinted with its disabled colour by hand, and its enabled flag is also set
		// to false.
		Color color = this.evolButton.colors.normalColor;
		
		if (!canEvolve)
		{
			color = this.evolButton.colors.disabledColor;
		}

		this.NoughGold.SetActive(!canEvolve);

		// The button stays hidden until both base and material are picked. The gold check then
		// only decides whether the button can be used.
		this.evolButton.gameObject.SetActive(mixData.BaseUnitData != null && mixData.MaterialData[0] != null);

		this.evolButton.enabled = canEvolve;
		this.evolButton.image.color = color;
	}




	public void OnClickEvolButton()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", AudioPlayer.AudioBusType.Se2D);

		LevelUpCheckDialog.Args args = new LevelUpCheckDialog.Args();
		// The base and each material are wrapped in new UnitIconData for the confirmation dialog.
		// The current mix cost and EvolutionCallback are passed along with them.
		args.baseUnit = new UnitIconData(evolutionMixData.BaseUnitData);
		args.selectUnitList = new List<UnitIconData>();

		for (int i = 0; i < evolutionMixData.MaterialData.Length; i++)
		{
			args.selectUnitList.Add(new UnitIconData(evolutionMixData.MaterialData[i]));
		}

		args.cost = evolutionMixData.Cost;
		args.type = MixType.Evolution;
		args.callback = EvolutionCallback;

		LevelUpCheckDialog.ShowDialog(this.transform, null, args);
	}

	public void EvolutionCallback(UnitIconData baseData)
	{
		EvolutionMixData mixData = evolutionMixData;
		// Empties both slots after the mix. The summon list is then fetched again and filtered
		// with ExprLevelMaxUnit, so the list reflects the player's units as they are after the
		// mix.
		mixData.BaseUnitData = null;
		mixData.MaterialData[0]  = null;

		List<UnitContainer> unitListData = PlayerData.Instance.GetUserUnitManager().GetSummonList();
		List<UnitContainer> unitListFilter = new List<UnitContainer>();

		for (int i = 0; i < unitListData.Count; i++)
		{
			if (ExprLevelMaxUnit(unitListData[i]))
			{
				unitListFilter.Add(unitListData[i]);
			}
		}

		// Reset replaces the list contents in place, rather than destroying the view as Start
		// does.
		this.listView.Reset(unitListFilter.ToArray());
		UpdateView();

	}



	/// <summary>
	/// 閉じるへ
	/// </summary>
	public void OnClickBack()
	{
		this.Hide(null);
	}
    


	//============================================================
	// [Class/Initializing Functions].


	/// <summary>
	/// ダイアログを表示.
	/// </summary>
	public static void ShowDialog(
		Transform			  _parent ,
		DialogBase.OnDialogHide  _onHide )
	{
		// The tutorial check below needs the created instance, because it uses that instance as
		// its parent.
		EvolutionMixDialog dialog = DialogBase.ShowDialog<EvolutionMixDialog>(
			"Prefabs/UI/EvolutionMixDialog",
			_parent, _onHide
		);
		// The first time, the mix's explanation opens over it (TutorialMixDialog saves the flag).
		if(null != dialog && TutorialFlagValue.OFF == (TutorialFlagValue)PlayerData.Instance.GetTutorialFlag(TutorialFlagKey.SummonRankUp))
			TutorialMixDialog.ShowDialog(dialog.transform, null, TutorialFlagKey.SummonRankUp);
	}
}
