/*
 * Sets the contract each list view cell implements: taking data, reporting whether it is empty,
 * switching visibility and exposing its data.
 */
using UnityEngine;

public abstract class ListViewItem : MonoBehaviour {
	public abstract void  Set(ListViewItemData data);
	public abstract bool  IsEmpty();
	public abstract bool  Visible { get; set; }
	public abstract ListViewItemData Data { get; }
}
