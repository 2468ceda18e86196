/*
 * Defines the item storage behind a list view: an abstract collection of ListViewItemData, plus a
 * generic implementation backed by a List<T> that converts incoming items with an as T cast.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


public class ListViewDataCollectionTmpl<T> : ListViewDataCollection where T : ListViewItemData {
	List<T>  dataList;

	public ListViewDataCollectionTmpl() {
		this.Initialize(new List<T>());
	}
	private void Initialize(List<T> data) {
		dataList = data;
	}
	public override int Count {
		get{ return(dataList.Count); }
	}
	public override ListViewItemData GetData(int index) {
		// Out-of-range indices, including negative ones, return null instead of throwing.
		if (0 <= index && index < dataList.Count) {
			return(dataList[index]);
		}
		return(null);
	}
	public override bool Contains(ListViewItemData item) {

		return(dataList.Contains(item as T));
	}
	public override void Add(ListViewItemData item) {
		// An item that is not a T is stored as null because of the as cast.
		dataList.Add (item as T);
	}
	public override void Remove(ListViewItemData item) {
		dataList.Remove(item as T);
	}
	public override void Clear() {
		dataList.Clear();
	}
	public override void Copy(ListViewDataCollection source) {
		// Replaces the contents with the source's items in source order, reading them through the
		// indexer.
		dataList.Clear();
		for(int i = 0; i < source.Count; i++) {
			dataList.Add(source[i] as T);
		}
	}
	public override void Sort(Comparison<ListViewItemData> expr)
	{
		// Wraps the base-typed comparison so List<T>.Sort can use it; any T converts to
		// ListViewItemData.
		Comparison<T>  expr2 = ((T a, T b) => { return expr(a, b); });
		dataList.Sort(expr2);
	}
}

public abstract class ListViewDataCollection  {
	public virtual ListViewItemData this[int index] {
		get { return(GetData(index)); }
	}
	public abstract int   Count { get; }
	public abstract ListViewItemData GetData(int index);
	public abstract bool  Contains(ListViewItemData item);
	public abstract void  Add(ListViewItemData item);
	public abstract void  Remove(ListViewItemData item);
	public abstract void  Clear();
	public abstract void  Copy(ListViewDataCollection source);
	public abstract void Sort(Comparison<ListViewItemData> expr);
}
