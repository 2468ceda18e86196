/*
 * Base type for the data a list view cell shows; it has no members of its own.
 */
using UnityEngine;

public class ListViewItemData
{
	public ListViewItemData() { }
}
