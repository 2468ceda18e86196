/*
 * Shows friends in a list built on ListViewSystem, with name search and selection flags.
 * Initialize stores the container array and a click handler before base setup.
 * CreateDataCollection wraps each container in a FriendNodeData, and each FriendNode's click is
 * routed back through this list to the handler. NotifySelect finds the list's own entry for a
 * container and sets its IsSelect flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// フレンドリストデータ
/// </summary>
public class FriendListViewDataCollection : ListViewDataCollectionTmpl<FriendNodeData>
{
}

public class FriendListView : ListViewSystem
{
	#region clickという名称はつけない

	private ClickEventHandler clickEvent;

	public class ClickEventHandler
	{
		/// <summary>
		/// onclick
		/// </summary>
		/// <param name="Data"></param>
		public virtual void OnClickEvent(FriendNodeData Data)
		{

		}
	}

	public class ClickableEvent : ClickEventHandler
	{
		OnClickEvent _onClick;

		public ClickableEvent(OnClickEvent onclick)
		{
			_onClick = onclick;
		}

		public override void OnClickEvent(FriendNodeData Data)
		{
			if (_onClick != null)
				_onClick(Data);
		}
	}


	public delegate void OnClickEvent(FriendNodeData Data);

	#endregion

	/// <summary>
	/// リストをゲット
	/// </summary>
	public FriendContainer[] FriendList
	{
		get { return friendList; }
	}

	/// <summary>
	/// リスト全体
	/// </summary>
	private FriendContainer[] friendList;

	/// <summary>
	/// 検索（名前）
	/// </summary>
	/// <param name="name"></param>
	/// <returns></returns>
	public List<FriendContainer> FindByName(string name)
	{
		// A null or empty name returns null rather than an empty list. Otherwise the match is a
		// case-sensitive substring search, so "ar" matches "Mari".
		if (string.IsNullOrEmpty(name))
			return null;
		List<FriendContainer> ret = new List<FriendContainer>();
		for (int i = 0; i < friendList.Length; i++)
		{
			if (friendList[i].Info.Name.IndexOf(name) >= 0)
				ret.Add(friendList[i]);
		}
		return ret;
	}

	protected override ListViewDataCollection CreateDataCollection()
	{
		ListViewDataCollection ret = new FriendListViewDataCollection();
		for (int i = 0; i < friendList.Length; i++)
		{
			// Makes one data entry per container, in the same order as the array.
			ret.Add(new FriendNodeData(friendList[i]));
		}
		return ret;
	}

	protected override ListViewItem CreateContentObject(int index, ListViewItemData data)
	{
		return CreateNode(index, data as FriendNodeData);
	}

	/// <summary>
	/// ノードの作成
	/// </summary>
	/// <param name="index"></param>
	/// <param name="data"></param>
	/// <returns></returns>
	private FriendNode CreateNode(int index, FriendNodeData data)
	{
		FriendNode node = FriendNode.Create(cRoot.transform, data);
		// Every node reports clicks to this list's OnClick, which forwards them to the handler
		// from Initialize; a null handler ignores them.
		node.OnClick = OnClick;
		return node;
	}

	/// <summary>
	/// リストビューデータの初期化
	/// </summary>
	/// <param name="List"></param>
	/// <param name="gridLayout"></param>
	/// <param name="clickEvent"></param>
	/// <param name="scrollType"></param>
	public void Initialize(FriendContainer[] List, GridLayout gridLayout, ClickEventHandler clickEvent, ListViewSystem.ScrollType scrollType)
	{
		PEDebug.Test.Assert(List != null, "Listがnullです");
		// CreateDataCollection reads this array, so it is assigned before base.Initialize is
		// called.
		friendList = List;
		this.clickEvent = clickEvent;
		base.Initialize(gridLayout, scrollType);
	}

	/// <summary>
	/// 指定した要素を返す
	/// </summary>
	/// <param name="data">検索情報</param>
	/// <returns></returns>
	public FriendNodeData Find(FriendContainer data)
	{
		// Matches entries by reference to the wrapped container, not by the contents of the
		// container.
		return Find((item) =>
		 {
			 FriendNodeData node = item as FriendNodeData;
			 return node.Data == data;
		 }) as FriendNodeData;
	}

	/// <summary>
	/// 指定した要素を返す
	/// </summary>
	/// <param name="index">インデックス</param>
	/// <returns></returns>
	public FriendNodeData Find(int index)
	{
		// There is no bounds check, and the as cast yields null for an entry of another type.
		return dataList[index] as FriendNodeData;
	}

	/// <summary>
	/// 選択したか知らせる
	/// </summary>
	/// <param name="data">選択項目</param>
	/// <param name="isSelect">選択したかどうか</param>
	public void NotifySelect(FriendNodeData data, bool isSelect)
	{
		if (data == null)
			return;
		// Looks up the list's stored entry through the container, so the flag lands on that entry
		// even when a different wrapper of the same container is passed in.
		FriendNodeData found = Find(data.Data);
		if (found != null)
			found.IsSelect = isSelect;
	}

	private void OnClick(FriendNodeData data)
	{
		if (clickEvent != null)
			clickEvent.OnClickEvent(data);
	}
}
