/*
 * Feeds present entries to ListViewSystem and forwards item clicks to a handler, using the same
 * pattern as the news list. Initialize asserts the array is non-null, stores it and the handler,
 * then calls the base Initialize. CreateDataCollection wraps each PresentContainer in
 * PresentNodeData. CreateNode builds a PresentNode under cRoot whose OnClick routes back here.
 * Unlike the news list, a click plays no sound, and Initialize takes the grid layout before the
 * handler.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレゼント一覧クラス
/// </summary>
public class PresentListViewDataCollection : ListViewDataCollectionTmpl<PresentNodeData>
{
}

/// <summary>
/// プレゼント一覧クラス
/// </summary>
public class PresentListView : ListViewSystem
{
    /// <summary>
    /// While this is null, item clicks are ignored.
    /// </summary>
    private ClickEventHandler clickEvent = null;

    //　データ
    private PresentContainer[] presentList = null;

    #region クリックイベント
    public delegate void OnClickEvent(PresentNodeData Data);

    /// <summary>
    /// The base handler ignores clicks; pass a ClickableEvent or a subclass to act on them.
    /// </summary>
    public class ClickEventHandler
    {
        virtual public void OnClickEvent(PresentNodeData Data)
        {
        }
    }

    /// <summary>
    /// アイテムクリックイベント
    /// </summary>
    public class ClickableEvent : ClickEventHandler
    {
        private OnClickEvent onClick;

        public ClickableEvent(OnClickEvent onclick)
        {
            onClick = onclick;
        }

        public override void OnClickEvent(PresentNodeData Data)
        {
            if (onClick != null)
            {
                onClick(Data);
            }
        }
    }
    #endregion

    /// <summary>
    /// Makes one PresentNodeData per container, in array order; presentList must already be set by
    /// Initialize.
    /// </summary>
    protected override ListViewDataCollection CreateDataCollection()
    {
        ListViewDataCollection collection = new PresentListViewDataCollection();

        //　生データからNodeDataを作る
        for (int i = 0; i < presentList.Length; ++i)
        {
            collection.Add(new PresentNodeData(presentList[i]));
        }

        return collection;
    }

    protected override ListViewItem CreateContentObject(int index, ListViewItemData data)
    {
        return CreateNode(index, data as PresentNodeData);
    }

    //　Nodeを作る
    private PresentNode CreateNode(int index, PresentNodeData data)
    {
        PresentNode node = PresentNode.Create(cRoot.transform, data);
        node.OnClick = OnClick;

        return node;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="list"></param>
    /// <param name="gridLayout"></param>
    public void Initialize(PresentContainer[] List, GridLayout gridLayout, ClickEventHandler clickEvent, ScrollType scrollType)
    {
        // Checks the array before it is stored, since CreateDataCollection reads its Length.
        PEDebug.Test.Assert(List != null, "Listがnullです");

        //　データの格納
        presentList = List;

        this.clickEvent = clickEvent;

        //　マスターデータ作成
        Initialize(gridLayout, scrollType);
    }

    /// <summary>
    /// PresentNodeDataを探す
    /// </summary>
    public PresentNodeData Find(int index)
    {
        // The as-cast yields null if the entry at index is not a PresentNodeData.
        return dataList[index] as PresentNodeData;
    }

    /// <summary>
    /// クリックイベント
    /// </summary>
    private void OnClick(PresentNodeData data)
    {
        // Forwards the clicked node's data unchanged.
        if (clickEvent != null)
        {
            clickEvent.OnClickEvent(data);
        }
    }
}
