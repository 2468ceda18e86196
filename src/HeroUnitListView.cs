/*
 * Builds a list view of hero unit icons from a UnitContainer array. Initialize stores the array
 * and the click handler before running the base initialization. CreateDataCollection wraps each
 * unit in a HeroUnitIconData, and CreateContentObject creates a HeroUnitIcon for each item. Icon
 * clicks go through OnClick to the handler. Selection is changed on the data through NotifySelect,
 * and each icon shows it in its own Update.
 */
using UnityEngine;

public class HeroUnitListViewDataCollection : ListViewDataCollectionTmpl<HeroUnitIconData> {
	public HeroUnitListViewDataCollection() { }
}

public class HeroUnitListView : ListViewSystem
{
	/// <summary>
	/// Override OnClickEvent to react to icon clicks, or use ClickableEvent to wrap a plain
	/// delegate.
	/// </summary>
	public class ClickEventHandler
	{
		public virtual void OnClickEvent(HeroUnitIconData Data) { }
	}

	public delegate void OnClickEvent(HeroUnitIconData Data);

	public class ClickableEvent : ClickEventHandler
	{
		OnClickEvent onClick;
		public ClickableEvent(OnClickEvent onclick)
		{
			this.onClick = onclick;
		}

		public override void OnClickEvent(HeroUnitIconData Data)
		{
			if (onClick != null)
			{
				onClick(Data);
			}
		}
	}

	private ClickEventHandler  clickEvent     = null;
	UnitContainer[]            originalUnitDataList;

	protected override ListViewDataCollection CreateDataCollection() {
		ListViewDataCollection collec = new HeroUnitListViewDataCollection();
		// Needs originalUnitDataList, which only Initialize assigns. One data item is created per
		// unit, in array order.
		for(int i = 0; i < originalUnitDataList.Length; i++) {
			collec.Add(new HeroUnitIconData(originalUnitDataList[i]));
		}
		return(collec);
	}
	protected override ListViewItem CreateContentObject(int index, ListViewItemData data) {
		return(CreateIcon(index, data as HeroUnitIconData));
	}
	public override void Reposition()
	{
		base.Reposition();

		//ソートを行う
		dataList.Sort(((ListViewItemData a, ListViewItemData b) =>
		              {
			HeroUnitIconData HeroA = a as HeroUnitIconData;
			HeroUnitIconData HeroB = b as HeroUnitIconData;

					  int AMasterId = HeroA.MasterID;
					  int BMasterId = HeroB.MasterID;

					  return AMasterId - BMasterId;
		}
		              ));
	}

	private HeroUnitIcon CreateIcon(int index, HeroUnitIconData data) {
		HeroUnitIcon  icon = HeroUnitIcon.Create(cRoot.transform, data);
		icon.OnClick    = OnClick;
		icon.SetSize(IconSizeType.Normal);
		return(icon);
	}

	public void Initialize(UnitContainer[] unitList, ListViewSystem.GridLayout gridLayout,ClickEventHandler clickEvent,ListViewSystem.ScrollType scrollType) {
		PEDebug.Test.Assert(unitList != null, "unitListがnullです");
		originalUnitDataList = unitList;
		this.clickEvent      = clickEvent;
		Initialize(gridLayout, scrollType);
	}
	public HeroUnitIconData Find(UnitContainer data) {
		return(Find(delegate(ListViewItemData item) {
			HeroUnitIconData icon  = item as HeroUnitIconData;
			// Items with no unit count as ID 0, so a unit whose ID is 0 can match an empty item.
			int              item1 = 0;
			int              item2 = data.ID;
			if(icon.Data != null) {
				item1 = icon.Data.ID;
			}
			return(item1 == item2);
		}) as HeroUnitIconData);
	}
	public HeroUnitIconData Remove(UnitContainer data) {
		return(Remove(delegate(ListViewItemData item) {
			HeroUnitIconData icon = item as HeroUnitIconData;
			// Unlike Find, this matches the UnitContainer by reference.
			return(icon.Data == data);
		}) as HeroUnitIconData);
	}

	public void NotifySelect(HeroUnitIconData data, bool isselect) {
		// Looks the item up by unit ID instead of using the passed object, so the flag is set on
		// the item the list actually holds.
		HeroUnitIconData icon = Find(data.Data);
		icon.IsSelect = isselect;
	}

	private void OnClick(HeroUnitIconData icon) {
		if (clickEvent != null) {
			clickEvent.OnClickEvent(icon);
		}
	}
}
