/*
 * Lets the player pick a base unit and one material unit, shows the cost against their gold, and
 * hands the pair to a confirmation dialog. Start fills the list with units at level 100–149 and
 * rarity 6 or more. Choosing one as base swaps the list to units with the same prefab name and
 * rarity, and the next choice fills the single material slot. arousalMixData holds both choices
 * for the material view and cost, while BaseUnit and MaterialUnit keep the icons so they can be
 * deselected or put back. Each change of choice ends in UpdateView, which sets cost, gold and the
 * button state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class ArousalMixDialog : DialogBase
{
	/// <summary>
	/// A unit is listed as a base only if its level lies in [MAX_LEVEL, AROUSAL_MAX_LEVEL) and its
	/// rarity is at least MAX_RARITY.
	/// </summary>
	private const int	MAX_LEVEL = 100;
	private const int   AROUSAL_MAX_LEVEL = 150;
	private const int	MAX_RARITY = 6;

	/// <summary>
	/// Size of the material slot array; the code below reads and writes only slot 0.
	/// </summary>
	private const int   MATERIAL_NUM = 1;

	private const float ICON_POSITION_X = -180f;
	private const float ICON_POSITION_Y = -55f;
	private const float ICON_INTERVAL   = 115f;
	private const int   COLUMN_NUM      = 4;
	private const int   ROW_NUM         = 4;
	private const float SCROLL_RANGE_WIDTH = 490f;
	private const float SCROLL_RANGE_HEIGHT = 450f;


	[SerializeField]
	private UnitListView listView;
	[SerializeField]
	private UnitMaterialView materialView;
	[SerializeField]
	private EvolutionUnitInfoView arousalUnitInfo;
	[SerializeField]
	private Button arousalButton;
	[SerializeField]
	private Text cost;
	[SerializeField]
	private Text haveGold;

	[SerializeField]
	private GameObject NoSummon;
	[SerializeField]
	private GameObject NoughGold;
	
	private ArousalMixData arousalMixData;
	
	/// <summary>
	/// Icon objects for the chosen units, kept so their selection can be cleared and the base icon
	/// reinserted when it is taken back.
	/// </summary>
	private UnitIconData BaseUnit;
	private UnitIconData MaterialUnit;

	private ListViewDataCollection EraseUnit;
	private ListViewDataCollection AppendUnit;
	
	private bool initializeView = false;
	
	protected override void Start()
	{
		base.Start();
		
		if (initializeView)
		{
			listView.Destroy();
		}
		
		Vector2 ScrollView = new Vector2(SCROLL_RANGE_WIDTH, SCROLL_RANGE_HEIGHT);
		float itemOffeset = ICON_INTERVAL;		
		int   column = COLUMN_NUM;
		int   row = ROW_NUM;

		arousalMixData = new ArousalMixData(MATERIAL_NUM);

		LevelUpMixDialog.SelectableEvent selectEvent = new LevelUpMixDialog.SelectableEvent(arousalMixData, OnSelectUnitList, OnRemoveUnitList);
		LevelUpMixDialog.LongSelectableEvent longSelectEvent = new LevelUpMixDialog.LongSelectableEvent(OnLongSelectUnitIcon);
		
		UserUnitManager userManager = PlayerData.Instance.GetUserUnitManager();
		List<UnitContainer> summonList = userManager.GetSummonList();

		List<UnitContainer> data = new List<UnitContainer>();
		for (int i=0; i<summonList.Count; ++i)
		{
			if (ExprLevelMaxUnit(summonList[i]))
			{
				data.Add(summonList[i]);
			}
		}

		ListViewSystem.GridLayout layout = new ListViewSystem.GridLayout(column, row, itemOffeset, ListViewSystem.Anchor.TopLeft);
		listView.Initialize(data.ToArray(), layout, selectEvent, longSelectEvent, ListViewSystem.ScrollType.Vertical);
		materialView.Initialize(arousalMixData, OnClickIconInMaterial, OnLongSelectUnitIcon);
		
		BaseUnit     = null;
		MaterialUnit = null;
		
		EraseUnit    = null;
		AppendUnit   = null;
		
		UpdateView();
		initializeView = true;
	}
	
	/// <summary>
	/// Example: level 100 with rarity 6 qualifies; level 150, or rarity 5, does not.
	/// </summary>
	private bool ExprLevelMaxUnit(UnitContainer data) { return (data.UnitStatus.Level >= MAX_LEVEL && data.UnitStatus.Level < AROUSAL_MAX_LEVEL) && (data.UnitStatus.Rarity >= MAX_RARITY);}
	/// <summary>
	/// True when the unit differs from the base in prefab name or rarity, so its negation keeps
	/// units of the same kind and rarity; it reads BaseUnit and so needs a base chosen. Level is
	/// not checked for materials.
	/// </summary>
	private bool ExprMaterialUnit(UnitContainer data) { return (BaseUnit.Data.UnitBaseRecord._UnitPrefabName != data.UnitBaseRecord._UnitPrefabName) || (BaseUnit.Data.UnitStatus.Rarity != data.UnitStatus.Rarity); }

	private void OnSelectUnitList(UnitIconData icon)
	{
		ArousalMixData param = arousalMixData;
		
		// The first pick becomes the base: it leaves the list, and the list is rebuilt with
		// candidate materials only.
		if (param.BaseUnitData == null)
		{
			param.BaseUnitData = icon.Data;
			BaseUnit = icon;
			listView.Remove(icon.Data);
			
			List<UnitContainer> summonList = PlayerData.Instance.GetUserUnitManager().GetSummonList();
			List<UnitContainer> data = new List<UnitContainer>();
			for( int i=0; i<summonList.Count; ++i)
			{
				if (BaseUnit.Data == summonList[i]) continue;
				if (!ExprMaterialUnit(summonList[i]))
				{
					data.Add(summonList[i]);
				}
			}

			listView.Reset(data.ToArray());
			listView.Reposition();
			
			UpdateView();
			AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
			return;
		}
		else
		{
			// The second pick fills the material slot; further picks while it is full are ignored,
			// without a sound.
			if (param.MaterialData[0] == null)
			{
				param.MaterialData[0] = icon.Data;
				MaterialUnit = icon;
				
				UpdateView();
				AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
				return;
			}
		}
	}
	
	private void OnRemoveUnitList(UnitIconData icon)
	{
		ArousalMixData param = arousalMixData;
		
		// Only the unit in the material slot is removed this way; any other icon is ignored.
		if (param.MaterialData[0] == icon.Data)
		{
			param.MaterialData[0] = null;
			MaterialUnit.IsSelect = false;
			MaterialUnit = null;
			
			UpdateView();
			AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
			return;
		}
	}
	
	private void OnClickIconInMaterial(UnitIconData icon)
	{
		ArousalMixData param = arousalMixData;

		if (param.BaseUnitData == null)
		{
			return;
		}
		
		// Taking back the base also clears the material, since it was chosen to match that base.
		if (param.BaseUnitData == icon.Data)
		{
			param.BaseUnitData = null;
			
			if (param.MaterialData[0] != null)
			{
				param.MaterialData[0] = null;
				MaterialUnit.IsSelect = false;
				MaterialUnit = null;
			}
			
			List<UnitContainer> summonList = PlayerData.Instance.GetUserUnitManager().GetSummonList();
			List<UnitContainer> data = new List<UnitContainer>();
			for( int i=0; i<summonList.Count; ++i)
			{
				if (BaseUnit.Data == summonList[i]) continue;

				if (ExprLevelMaxUnit(summonList[i]))
				{
					data.Add(summonList[i]);
				}
			}
			
			// The base is left out of the rebuilt list and reinserted as its old icon, so it
			// appears once and shows as unselected.
			listView.Reset(data.ToArray());
			
			listView.Insert(BaseUnit);
			listView.NotifySelect(BaseUnit, false);
			listView.Reposition();
			
			BaseUnit = null;
			
			UpdateView();
			AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		}
		else if (param.MaterialData[0] != null)
		{
			// Any other click clears the material only when it is the material unit itself.
			OnRemoveUnitList(icon);
		}
	}

	private void OnLongSelectUnitIcon(UnitIconData icon)
	{
		SummonDetailsDialog.ShowDialog(transform, null, icon);
	}
	
	private void UpdateView()
	{	
		Player player = PlayerData.Instance.GetPlayer();
		ArousalMixData info = arousalMixData;

		haveGold.text = player.GetHaveGold().ToString();
		
		NoSummon.SetActive(listView.Count <= 0);
		
		arousalUnitInfo.Set(info.BaseUnitData, info.MaterialData[0], listView, MixType.Arousal);
		cost.text = info.Cost + " Gold";
		
		// The button is blocked only when both slots are filled and the cost exceeds the gold,
		// read back from the text just set; e.g. cost 5000 against 3000 gold blocks it, while with
		// an empty slot isExecute stays true and the not-enough-gold notice is hidden.
		bool isExecute = !(info.BaseUnitData != null && info.MaterialData[0] != null && info.Cost > int.Parse(haveGold.text));
		
		Color normalColor = arousalButton.colors.normalColor;
		if (!isExecute) normalColor = arousalButton.colors.disabledColor;
		
		NoughGold.SetActive(!isExecute);
		
		// Shown only with both slots filled; disabled and given the disabled colour when gold is
		// short.
		arousalButton.gameObject.SetActive((info.BaseUnitData != null) && (info.MaterialData[0] != null));
		arousalButton.enabled          = isExecute;
		arousalButton.image.color = normalColor;
	}
	
	public void OnClickArousalButton()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		
		LevelUpCheckDialog.Args args = new LevelUpCheckDialog.Args();
		
		args.baseUnit = new UnitIconData(arousalMixData.BaseUnitData);
		
		args.selectUnitList = new List<UnitIconData>();
		for (int i=0; i<arousalMixData.MaterialData.Length; ++i)
		{
			args.selectUnitList.Add(new UnitIconData(arousalMixData.MaterialData[i]));
		}
		
		// The result is shown as ten levels above the base's current level, e.g. 100 gives 110.
		args.nextLevel      = BaseUnit.Data.UnitStatus.Level + 10;
		args.cost           = arousalMixData.Cost;
		args.type           = MixType.Arousal;
		args.callback       = ArousalCallback;
		
		LevelUpCheckDialog.ShowDialog(transform, null, args);
	}
	
	/// <summary>
	/// Called back from the confirmation dialog: both slots are cleared and the list returns to
	/// base candidates, read again from the unit manager.
	/// </summary>
	public void ArousalCallback(UnitIconData baseData)
	{
		ArousalMixData info = arousalMixData;
		
		info.BaseUnitData = null;
		info.MaterialData[0] = null;
		
		List<UnitContainer> summonList = PlayerData.Instance.GetUserUnitManager().GetSummonList();
		List<UnitContainer> data = new List<UnitContainer>();
		
		for (int i=0; i<summonList.Count; ++i)
		{		
			if (ExprLevelMaxUnit(summonList[i]))
			{
				data.Add(summonList[i]);
			}
		}
		
		listView.Reset(data.ToArray());
		listView.Reposition();
		
		UpdateView();
	}
	
	public void OnClickBack()
	{
		Hide();
	}
	
	
	public static void ShowDialog(Transform _parent, OnDialogHide _onHide)
	{
		ArousalMixDialog ctrl = ArousalMixDialog.ShowDialog<ArousalMixDialog>("Prefabs/UI/ArousalMixDialog", _parent, _onHide);
		// The first time, the mix's explanation opens over it (TutorialMixDialog saves the flag).
		if(null != ctrl && TutorialFlagValue.OFF == (TutorialFlagValue)PlayerData.Instance.GetTutorialFlag(TutorialFlagKey.SummonLimitBreak))
			TutorialMixDialog.ShowDialog(ctrl.transform, null, TutorialFlagKey.SummonLimitBreak);
	}
}
