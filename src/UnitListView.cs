/*
 * A scrollable grid of unit icons built over a UnitContainer array. Initialize stores the array,
 * the optional click and long-press handlers and a comparison, then runs the inherited setup. The
 * overrides wrap each container in a UnitIconData and create a Small UnitIcon per item. Each
 * icon's callbacks are wired to this view, which forwards them to the handler objects. Reposition
 * sorts the data list with the stored comparison after the inherited layout. Find, Remove and
 * NotifySelect look items up by container or by serial ID.
 */
using System;
using UnityEngine;

public class UnitListView : ListViewSystem
{
    public delegate void OnClickEvent(UnitIconData Data);
    public delegate void OnLongPressEvent(UnitIconData baseData);

    /// <summary>
    /// The handler classes let callers pass either a no-op base instance or a wrapper around a
    /// delegate; a null delegate is ignored.
    /// </summary>
    public class ClickEventHandler
    {
        public virtual void OnClickEvent(UnitIconData Data)
        {
        }
    }

    public class ClickableEvent : ClickEventHandler
    {
        private OnClickEvent onClick;

        public ClickableEvent(OnClickEvent onclick)
        {
            onClick = onclick;
        }

        public override void OnClickEvent(UnitIconData Data)
        {
            if (onClick != null)
            {
                onClick(Data);
            }
        }
    }

    public class LongPressEventHandler
    {
        public virtual void OnLongPressEvent(UnitIconData Data)
        {
        }
    }

    public class LongPressableEvent : LongPressEventHandler
    {
        private OnLongPressEvent onLongPress;

        public LongPressableEvent(OnLongPressEvent onlongpress)
        {
            onLongPress = onlongpress;
        }

        public override void OnLongPressEvent(UnitIconData baseData)
        {
            if (onLongPress != null)
            {
                onLongPress(baseData);
            }
        }
    }

    #region ---- define ----

    /// <summary>
    /// Both may stay null, in which case clicks and long presses are dropped.
    /// </summary>
    private ClickEventHandler clickEvent = null;
    private LongPressEventHandler longPressEvent;

    #endregion

    #region ---- member ----

    //元のuniDataList
    private UnitContainer[] originalUnitDataList;

    //関数ポインタ
    private Comparison<UnitIconData> sortFunc;

    #endregion

    //データコレクションを作成
    protected override ListViewDataCollection CreateDataCollection()
    {
        var dataCollection = new UnitListViewDataCollection();

        // Creates one UnitIconData per container, in array order; null entries become empty icons.
        for (int i = 0; i < originalUnitDataList.Length; i++)
        {
            dataCollection.Add(new UnitIconData(originalUnitDataList[i]));
        }

        return dataCollection;
    }

    //中身のデータを作る
    protected override ListViewItem CreateContentObject(int index, ListViewItemData data)
    {
        return CreateIcon(index, data as UnitIconData);
    }

    //データの並び替え
    int CompareIcon(UnitIconData a, UnitIconData b)
    {
        // Null or empty icons first; two of them compare as equal.
        bool aEmpty = a == null || a.Data == null;
        bool bEmpty = b == null || b.Data == null;
        if (aEmpty && bEmpty) return 0;
        if (aEmpty) return -1;
        if (bEmpty) return 1;

        //レアリティの降順
        if (a.Data.UnitBaseRecord._Rarity > b.Data.UnitBaseRecord._Rarity) return -1;
        // Ranking uses the base record's _Rarity and _Level, not UnitStatus. For example, rarity 5
        // at level 10 sorts before rarity 4 at level 80.
        if (a.Data.UnitBaseRecord._Rarity < b.Data.UnitBaseRecord._Rarity) return 1;

        //レベルの降順
        if (a.Data.UnitBaseRecord._Level > b.Data.UnitBaseRecord._Level) return -1;
        // Remaining ties fall to a culture-sensitive string.Compare of the prefab names.
        if (a.Data.UnitBaseRecord._Level < b.Data.UnitBaseRecord._Level) return 1;

        //名前の辞書順
        return string.Compare(a.Data.UnitBaseRecord._UnitPrefabName, b.Data.UnitBaseRecord._UnitPrefabName);
    }

    //整列（並び替え）
    public override void Reposition()
    {
        //継承元の整列関数呼ぶ
        base.Reposition();

        // base.Reposition runs first. With no comparison the order is left alone; otherwise
        // dataList is sorted in place through a casting wrapper.
        if (sortFunc == null) return;

        dataList.Sort(
            delegate(ListViewItemData a, ListViewItemData b)
            {
                UnitIconData tempA = a as UnitIconData;
                UnitIconData tempB = b as UnitIconData;
                return sortFunc(tempA, tempB);
            }
            );
    }

    //作成
    private UnitIcon CreateIcon( int index, UnitIconData data )
    {
        // Icons go under the inherited cRoot and are shrunk to Small after Create's Normal size.
        UnitIcon icon = UnitIcon.Create( cRoot.transform, data );

        //クリック時のイベント
        icon.OnClick = OnClick;
        icon.OnLongPress = OnLongPress;

        //アイコンのサイズ
        icon.SetSize(IconSizeType.Small);

        return icon;
    }

#region サンプル
    //指定した比較関数によるソート
    public void Sort( Comparison<UnitIconData> expression )
    {
        // The comparison is kept, so every later Reposition keeps using it.
        sortFunc = expression;
        Reposition();
    }
#endregion

    public void Reset(UnitContainer[] unitList)
    {
        // Only the data collection is replaced: handlers and sortFunc stay, and no icons are
        // created here.
        originalUnitDataList = unitList;

        dataList = CreateDataCollection();
    }

    //初期化
    public void Initialize( UnitContainer[] unitList, GridLayout gridLayout, ClickEventHandler clickEvent = null, LongPressEventHandler longPressEvent = null, ScrollType scrollType = ScrollType.Vertical )
    {
        PEDebug.Test.Assert( unitList != null, "unitListがnullです" );

        //生のユニットリスト
        originalUnitDataList = unitList;

        this.clickEvent = clickEvent;
        this.longPressEvent = longPressEvent;

        // This overload defaults to CompareIcon. The next overload takes sortFunc as given, so
        // passing null there disables sorting.
        sortFunc = CompareIcon;

        Initialize( gridLayout, scrollType );
    }

    public void Initialize( UnitContainer[] unitList, GridLayout gridLayout, ClickEventHandler clickEvent = null, LongPressEventHandler longPressEvent = null, ScrollType scrollType = ScrollType.Vertical, Comparison<UnitIconData> sortFunc = null)
    {
        PEDebug.Test.Assert( unitList != null, "unitListがnullです" );

        //生のユニットリスト
        originalUnitDataList = unitList;

        this.clickEvent = clickEvent;
        this.longPressEvent = longPressEvent;
        
        this.sortFunc = sortFunc;

        Initialize( gridLayout, scrollType );
    }

    //データ検索
    public UnitIconData Find( UnitContainer data )
    {
        return Find( item => ( item as UnitIconData ).Data == data ) as UnitIconData;
    }

    public UnitIconData Find( int index )
    {
        // Returns the item at this position in the current, possibly sorted, dataList.
        return dataList[ index ] as UnitIconData;
    }

    //データ削除
    public UnitIconData Remove( UnitContainer data )
    {
        return Remove( item => {
            //IConDataに直す
            UnitIconData icondata = item as UnitIconData;

            //シリアルIDで比較
            ulong SelectSerialID  = 0;
            // Matching is by serial ID alone. A null container and an empty icon both count as 0,
            // so Remove(null) matches empty items and any item whose serial ID is 0.
            ulong DataSerialID    = 0;

            if (icondata.Data != null)
            {
                SelectSerialID = icondata.Data.SerialID;
            }
            
            if( data != null )
            {
                DataSerialID = data.SerialID;
            }

            return SelectSerialID == DataSerialID;
        } ) as UnitIconData;
    }

    //選択状態を変えて
    public void NotifySelect( UnitIconData data, bool isselect )
    {
        if ( data == null ) return;

        // UnitIcon.Update picks up the flag set here on the next frame; a unit not in the list is
        // ignored.
        UnitIconData icondata = Find( data.Data );

        if ( icondata != null ) icondata.IsSelect = isselect;
    }

    #region 機能

    //クリック時のイベント
    private void OnClick( UnitIconData icon )
    {
        if ( clickEvent != null )
        {
            clickEvent.OnClickEvent( icon );
        }
    }

    private void OnLongPress(UnitIconData baseData)
    {
        if(longPressEvent != null)
        {
            longPressEvent.OnLongPressEvent(baseData);
        }
    }
#endregion
}
