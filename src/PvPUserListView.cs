/*
 * Feeds PvP user rows to the ListViewSystem. Initialize must store the user array before
 * CreateDataCollection runs, because that method reads it to wrap each PvPUserContainer in a
 * PvPUserNodeData. CreateContentObject builds a PvPUserNode under cRoot for each item. The Find
 * overloads look rows up by container reference or by index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using api_json;

// 要素のデータ
public class PvPUserListViewDataCollection : ListViewDataCollectionTmpl<PvPUserNodeData>
{

}

/// <summary>
/// Class：要素一覧
/// </summary>
public class PvPUserListView : ListViewSystem
{
    private PvPUserContainer[] pvpUserList;
    public PvPUserContainer[] PvpUserList { get { return pvpUserList; } }
    protected override ListViewDataCollection CreateDataCollection()
    {
        ListViewDataCollection ret = new PvPUserListViewDataCollection();

        // Creates one node data per user in array order, so data index i corresponds to
        // pvpUserList[i].
        for (int i = 0; i < pvpUserList.Length; i++)
        {
            ret.Add(new PvPUserNodeData(pvpUserList[i]));
        }

        return ret;
    }

    protected override ListViewItem CreateContentObject(int index, ListViewItemData data)
    {
        return CreateNode(index, data as PvPUserNodeData);
    }
    
    private PvPUserNode CreateNode(int index, PvPUserNodeData data)
    {
        return PvPUserNode.Create(cRoot.transform, data);
    }
    /// <summary>
    /// Method：初期化
    /// </summary>
    /// <param name="List">表示ユーザー一覧</param>
    /// <param name="gridLayout">グリッドレイアウト</param>
    /// <param name="scrollType">スクロール方向</param>
    public void Initialize(PvPUserContainer[] List, GridLayout gridLayout, ScrollType scrollType)
    {
        PEDebug.Test.Assert(List != null, "Listがnullです");
        
        pvpUserList = List;

        Initialize(gridLayout, scrollType);
    }

    // 一覧から指定した要素を検索
    public PvPUserNodeData Find(PvPUserContainer data)
    {
        return Find(item => {
            var castData = item as PvPUserNodeData;
            // Matches by reference on the wrapped container, not by field values.
            return castData.Data == data;
        }) as PvPUserNodeData;
    }
    public PvPUserNodeData Find(int index)
    {
        // Indexes dataList directly, so the index must lie within the collection.
        return dataList[index] as PvPUserNodeData;
    }

}
