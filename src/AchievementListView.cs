/*
 * Shows achievements in a list built on ListViewSystem. Initialize stores the container array and
 * a click handler, then passes layout setup to the base class. CreateDataCollection wraps each
 * container in an AchievementNodeData, and CreateContentObject builds an AchievementNode for each
 * entry. Each node's click is routed back through this list to the stored handler.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アチーブメントリストデータ
/// </summary>
public class AchievementListViewDataCollection : ListViewDataCollectionTmpl<AchievementNodeData>
{
}

public class AchievementListView : ListViewSystem
{
	#region clickという名称はつけない

	private ClickEventHandler clickEvent;

	/// <summary>
	/// The base handler does nothing, so callers either override OnClickEvent or use ClickableEvent
	/// to wrap a delegate.
	/// </summary>
	public class ClickEventHandler
	{
		/// <summary>
		/// onclick
		/// </summary>
		/// <param name="Data"></param>
		public virtual void OnClickEvent(AchievementNodeData Data)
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
		public override void OnClickEvent(AchievementNodeData Data)
		{
			if (_onClick != null)
				_onClick(Data);
		}
	}


	public delegate void OnClickEvent(AchievementNodeData Data);

	#endregion

	/// <summary>
	/// リスト全体
	/// </summary>
	private AchievementContainer[] achievementList;

	protected override ListViewDataCollection CreateDataCollection()
	{
		ListViewDataCollection ret = new AchievementListViewDataCollection();
		for (int i = 0; i < achievementList.Length; i++)
		{
			// Makes one data entry per container, in the same order as the array passed to
			// Initialize.
			ret.Add(new AchievementNodeData(achievementList[i]));
		}
		return ret;
	}

	protected override ListViewItem CreateContentObject(int index, ListViewItemData data)
	{
		return CreateNode(index, data as AchievementNodeData);
	}

	/// <summary>
	/// ノードの作成
	/// </summary>
	/// <param name="index"></param>
	/// <param name="data"></param>
	/// <returns></returns>
	private AchievementNode CreateNode(int index, AchievementNodeData data)
	{
		AchievementNode node = AchievementNode.Create(cRoot.transform, data);
		// Every node reports clicks to this list's OnClick, which forwards them to the handler
		// from Initialize; with a null handler, clicks have no effect.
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
	public void Initialize(AchievementContainer[] List, GridLayout gridLayout, ClickEventHandler clickEvent, ListViewSystem.ScrollType scrollType)
	{
		PEDebug.Test.Assert(List != null, "Listがnullです");
		// CreateDataCollection reads this array, so it is assigned before base.Initialize is
		// called.
		achievementList = List;
		this.clickEvent = clickEvent;
		base.Initialize(gridLayout, scrollType);
	}

	/// <summary>
	/// 指定した要素を返す
	/// </summary>
	/// <param name="index">インデックス</param>
	/// <returns></returns>
	public AchievementNodeData Find(int index)
	{
		// There is no bounds check, and the as cast yields null for an entry of another type.
		return dataList[index] as AchievementNodeData;
	}

	private void OnClick(AchievementNodeData data)
	{
		if (clickEvent != null)
			clickEvent.OnClickEvent(data);
	}
}
