/*
 * Keeps a fixed pool of item views laid out in a grid inside a ScrollRect, alongside a separate
 * collection of item data that subclasses supply. Awake looks up the ScrollView, Contents and
 * ContentsRoot children. Initialize must run next: it creates the data collection and one grid's
 * worth of items plus an extra line along the scroll axis, wrapping each item in a ScrollContent
 * that records its cell. CalcScroll sizes Contents to fit the data, and each Update shifts
 * ContentsRoot by the part of the scroll offset smaller than one cell, then refreshes every
 * ScrollContent. Insert, Find and the Remove methods edit only the data collection.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using UnityEngine.UI;

public abstract class ListViewSystem : MonoBehaviour {
    public enum Anchor {
        MiddleCenter,
        TopLeft,   TopCenter,   TopRight,
        MiddleLeft,MiddleRight,
        BottomLeft,BottomCenter,BottomRight,
    }
    public enum ScrollType {
        Vertical,Horizontal,
    }
    /// <summary>
    /// Cell counts and spacing for the grid: column and row give the visible cells, intervalX and
    /// intervalY the step between cells, and anchor the corner or edge the grid grows from.
    /// </summary>
    public class GridLayout {
        public int column;
        public int row;
        public float intervalX;
        public float intervalY;
        public Anchor anchor;
        public GridLayout(int column, int row, float interX ,Anchor anchor) {
            Init(column, row, interX, 0, anchor);
        }
        public GridLayout(int column, int row, float interX, float interY , Anchor anchor) {
            Init(column, row, interX, interY, anchor);
        }
        private void Init(int column, int row, float interX, float interY, Anchor anchor) {
            this.column = column;
            this.row = row;
            intervalX = interX;
            // A zero vertical interval means square cells, so GridLayout(3, 4, 100, anchor) ends
            // with intervalY 100; the four-argument constructor always passes 0 here.
            if(interY == 0) {
                interY = interX;
            }
            intervalY = interY;
            this.anchor = anchor;
        }
    }
    protected ScrollRect scrollRect;
    protected ScrollType scrollType;
    protected RectTransform cRoot;
    protected RectTransform contents;
    protected ListViewDataCollection dataList;
    protected List<ListViewItem> itemList;
    protected List<ScrollContent> scList;
    public List<ListViewItem> ItemList { get { return itemList; } }
    public GridLayout gridLayout { get; set; }
    public ScrollType GetScrollType() { return scrollType; }
    protected Anchor anchor { get { return gridLayout.anchor; } }


    public float IntervalX { get { return gridLayout.intervalX; } }
    public float IntervalY { get { return gridLayout.intervalY; } }
    public RectTransform ScrollValueObject { get { return contents; } }

    public ListViewDataCollection GetDataCollection() { return dataList; }


    protected abstract ListViewDataCollection CreateDataCollection();
    public int Count { get { return dataList.Count; } }
    /// <summary>
    /// Rows the data fills, rounded up: 7 items with 3 columns give 7/3 = 2, plus 1 for the
    /// remainder, so 3. grid.column is the divisor and must be nonzero.
    /// </summary>
    public int RowCount {
        get {
            GridLayout grid = gridLayout;
            int result = Count / grid.column;
            int part = Count % grid.column;
            if(part > 0) {
                result++;
            }
 
            return result;
        }
    }
    /// <summary>
    /// Same rounding over grid.row: 7 items with 4 rows give 1 plus 1, so 2 columns.
    /// </summary>
    public int ColumnCount {
        get {
            GridLayout grid = gridLayout;
            int result = Count / grid.row;
            int part = Count % grid.row;
            if(part > 0) {
                result++;
            }
 
            return result;
        }
    }

    /// <summary>
    /// Normalized point that Initialize sets as both anchorMin and anchorMax of each item, so item
    /// positions are measured from that point of the parent; unlisted values fall back to the
    /// centre.
    /// </summary>
    private Vector2 GetAnchorPos() {
        switch(anchor) {
            case Anchor.TopLeft: return new Vector2(0, 1);
            case Anchor.TopCenter: return new Vector2(0.5f, 1);
            case Anchor.TopRight: return new Vector2(1, 1);
            case Anchor.MiddleLeft: return new Vector2(0, 0.5f);
            case Anchor.MiddleCenter: return new Vector2(0.5f, 0.5f);
            case Anchor.MiddleRight: return new Vector2(1, 0.5f);
            case Anchor.BottomRight: return new Vector2(1, 0);
            case Anchor.BottomCenter: return new Vector2(0.5f, 0);
            case Anchor.BottomLeft: return new Vector2(0, 0);
        }
        return new Vector2(0.5f, 0.5f);
    }
    /// <summary>
    /// Offset of cell 0 from the anchor point. For TopLeft with both intervals 100 and a 400-wide
    /// scroll view it gives x = 200 - 50 = 150 and y = -50; with unequal intervals x is half of
    /// IntervalX and y is minus one and a half IntervalY. MiddleCenter and all bottom anchors leave
    /// it at zero.
    /// </summary>
    private Vector2 CalcAnchorPos() {
        RectTransform scrollTransform = scrollRect.GetComponent<RectTransform>();
        Vector2 newLocalPos = Vector2.zero;
        switch(anchor) {
            case Anchor.TopLeft: {
                    if(IntervalX == IntervalY) {
                        newLocalPos.x = 1f * (scrollTransform.sizeDelta.x / 2f - (IntervalX/2f));
                        newLocalPos.y = -1f * (IntervalY / 2f);
                    }
                    if(IntervalX != IntervalY) {
                        newLocalPos.x = 1f * (IntervalX / 2f);
                        newLocalPos.y = -1f * (IntervalY+IntervalY / 2f);
                    }
                    break;
                }
            case Anchor.TopCenter: {
                    newLocalPos.y = -1f * (IntervalY / 2f);
                    break;
                }
            case Anchor.TopRight: {
                    if(IntervalX == IntervalY) {
                        newLocalPos.x = -1f * (scrollTransform.sizeDelta.x / 2f) + (IntervalX / 2f);
                        newLocalPos.y = -1f * (IntervalY / 2f);
                    }
                    if(IntervalX != IntervalY) {
                        newLocalPos.x = -1f * (IntervalX / 2f);
                        newLocalPos.y = -1f * (IntervalY+IntervalY / 2f);
                    }
                    break;
                }
            case Anchor.MiddleLeft: {
                    newLocalPos.x = 1f * (IntervalX / 2f);
                    break;
                }
            case Anchor.MiddleCenter: {
                    break;
                }
            case Anchor.MiddleRight: {
                    newLocalPos.x = -1f * (IntervalX / 2f);
                    break;
                }
            case Anchor.BottomLeft: {
                    break;
                }
            case Anchor.BottomCenter: {
                    break;
                }
            case Anchor.BottomRight: {
                    break;
                }
        }

        return newLocalPos;
    }
    /// <summary>
    /// Sign of each grid step away from the anchor: top anchors step down and right anchors step
    /// left. MiddleCenter returns zero on both axes, so every index lands on the same spot.
    /// </summary>
    private Vector2 CalcAnchorDirection() {
        switch(anchor) {
            case Anchor.TopLeft:
            return new Vector2(1, -1);
            case Anchor.TopCenter:
            return new Vector2(0, -1);
            case Anchor.TopRight:
            return new Vector2(-1, -1);
            case Anchor.MiddleLeft:
            return new Vector2(1, 0);
            case Anchor.MiddleCenter:
            return new Vector2(0, 0);
            case Anchor.MiddleRight:
            return new Vector2(-1, 0);
            case Anchor.BottomRight:
            return new Vector2(-1, 1);
            case Anchor.BottomCenter:
            return new Vector2(0, 1);
            case Anchor.BottomLeft:
            return new Vector2(1, 1);
        }

        return new Vector2(0, 0);
    }
    /// <summary>
    /// Horizontal lists fill each column top to bottom; vertical lists fill each row left to right.
    /// With row 3, TopLeft and horizontal scrolling, index 7 is column 7/3 = 2 and row 7%3 = 1, so
    /// x = anchorPos.x + 2*IntervalX and y = anchorPos.y - IntervalY.
    /// </summary>
    protected Vector2 GetGridPosition(int index) {
        GridLayout grid = gridLayout;
        Vector2 newLocalPos = Vector2.zero;

        Vector2 anchorPos = CalcAnchorPos();
        Vector2 anchorDir = CalcAnchorDirection();

        switch(scrollType) {
            case ScrollType.Horizontal: {
                    newLocalPos.x = anchorPos.x + (anchorDir.x * (IntervalX * (index / grid.row)));
                    newLocalPos.y = anchorPos.y + (anchorDir.y * (IntervalY * (index % grid.row)));
                    break;
                }
            case ScrollType.Vertical: {
                    newLocalPos.x = anchorPos.x + (anchorDir.x * (IntervalX * (index % grid.column)));
                    newLocalPos.y = anchorPos.y + (anchorDir.y * (IntervalY * (index / grid.column)));
                    break;
                }
        }

        return newLocalPos;
    }
    /// <summary>
    /// The child paths are fixed, so the object needs ScrollView with ContentsRoot and Contents
    /// under it. dataList stays null until Initialize, so Count, IsEmpty, Destroy and the data
    /// methods need Initialize first.
    /// </summary>
    protected virtual void Awake() {
        itemList = new List<ListViewItem>();
        dataList = null;
        scList = new List<ScrollContent>();

        cRoot = transform.Find("ScrollView/ContentsRoot").GetComponent<RectTransform>();
        scrollRect = transform.Find("ScrollView").GetComponent<ScrollRect>();
        contents = scrollRect.transform.Find("Contents").GetComponent<RectTransform>();
    }

    protected abstract ListViewItem CreateContentObject(int index,ListViewItemData data);

    public bool ContainsContent(ListViewItem content) {
        return itemList.Contains(content);
    }
    /// <summary>
    /// Destroys every item GameObject through the static Object.Destroy overload, then empties the
    /// items, the data and the ScrollContent wrappers; gridLayout is kept.
    /// </summary>
    public void Destroy() {
        for(int i=0; i<itemList.Count; ++i){
            Destroy(itemList[i].gameObject);
            itemList[i] = null;
        }
        itemList.Clear();
        dataList.Clear();
        scList.Clear();
    }
    public bool IsEmpty() {
        return dataList.Count == 0;
    }
    /// <summary>
    /// Must follow Awake, which finds scrollRect, and only the chosen axis is left scrollable. The
    /// pool holds the visible grid plus one extra line along the scroll axis: 3 columns by 4 rows
    /// scrolling vertically gives 12 + 3 = 15 items.
    /// </summary>
    public void Initialize(GridLayout gridLayout,ScrollType scrollType) {
        this.scrollType = scrollType;
        this.gridLayout = gridLayout;
        dataList = CreateDataCollection();
        GridLayout grid = this.gridLayout;
         int createCount = 0;

        if(this.scrollType == ScrollType.Horizontal) {
            scrollRect.horizontal = true;
            scrollRect.vertical = false;
            createCount = grid.column * grid.row + grid.row;
        }
        if(this.scrollType == ScrollType.Vertical) {
            scrollRect.vertical = true;
            scrollRect.horizontal = false;
            createCount = grid.column * grid.row + grid.column;
        }

        for(int i = 0; i < createCount; ++i) {
            // Items beyond the entries the new collection already holds get null data.
            ListViewItemData data = null;
            if(i < dataList.Count) {
                data = dataList[i];
            }
            ListViewItem item = CreateContentObject(i,data);

            Vector2 newPos = GetGridPosition(i);
            RectTransform rt = item.GetComponent<RectTransform>();
            rt.anchorMin = GetAnchorPos();
            rt.anchorMax = GetAnchorPos();

            // Same column and row split as GetGridPosition, handed to the ScrollContent together
            // with the item.
            int gridColumn = 0;
            int gridRow = 0;

            if(this.scrollType == ScrollType.Horizontal) {
                gridColumn = i / grid.row;
                gridRow = i % grid.row;

            }
            if(this.scrollType == ScrollType.Vertical) {
                gridColumn = i  % grid.column;
                gridRow = i /grid.column;
            }
            scList.Add(new ScrollContent(gridColumn, gridRow, this, item));

            itemList.Add(item);

            item.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(newPos.x, newPos.y, 0);
        }
        // Sizes Contents for the current data, then places ContentsRoot and refreshes the wrappers
        // at once instead of waiting for the next frame.
        Reposition();
        Update();
    }

    /// <summary>
    /// Anchored position for Contents: half the scroll size to the right for horizontal lists, or
    /// half down for vertical ones.
    /// </summary>
    protected Vector3 GetScrollRectPosition() {
        Vector2 scrollSize = GetScrollSize();
        Vector3 scrollPos = Vector3.zero;

        switch(scrollType) {
            case ScrollType.Horizontal:
            scrollPos.x = scrollSize.x / 2;
            break;
            case ScrollType.Vertical:
            scrollPos.y = -1 * (scrollSize.y / 2);
            break;
        }

        return scrollPos;
    }
    /// <summary>
    /// Extent of all the data, but never smaller than the visible grid on either axis. With
    /// intervals of 100, 3 columns and 4 rows, 10 items give ColumnCount 3 and RowCount 4, so 300
    /// by 400. Two items give 1 and 1, both below the grid, so also 300 by 400.
    /// </summary>
    public Vector2 GetScrollSize() {
        GridLayout grid = gridLayout;
        Vector2 size = Vector2.zero;
        size.x = IntervalX * ColumnCount;
        size.y = IntervalY * RowCount;

        if(ColumnCount < grid.column) {
            size.x = IntervalX * grid.column;
        }
        if(RowCount < grid.row) {
            size.y = IntervalY * grid.row;
        }
        return size;
    }
    public virtual void Reposition() {
        CalcScroll();
    }
    /// <summary>
    /// Skips data already present, so Insert and InsertList never add the same entry twice.
    /// </summary>
    private void AddData(ListViewItemData data) {
        if(!dataList.Contains(data)) {
            dataList.Add(data);
        }
    }
    public void Insert(ListViewItemData data) {
        AddData(data);
    }
    /// <summary>
    /// A null collection is ignored; entries are added in order, and each is deduplicated.
    /// </summary>
    public void InsertList(ListViewDataCollection collection) {
        if(collection == null) {
            return;
        }
        for(int i = 0; i < collection.Count; ++i) {
            AddData(collection[i]);
        }
    }
    /// <summary>
    /// Returns the first entry in collection order that matches, or null when none does.
    /// </summary>
    public ListViewItemData Find(Predicate<ListViewItemData> expr) {
        ListViewItemData val = null;
        for(int i = 0; i < dataList.Count; ++i) {
            ListViewItemData dataObj = dataList[i];

            if(expr(dataObj)) {
                val = dataList[i];
                break;
            }
        }
        return val;
    }
    /// <summary>
    /// Removes only the first match; the return value is null when nothing matches.
    /// </summary>
    public ListViewItemData Remove(Predicate<ListViewItemData> expr) {
        ListViewItemData val = Find(expr);
        dataList.Remove(val);
        return val;
    }

    public ListViewItemData Remove(ListViewItemData data) {
        // Matches with ==, so the first entry equal to data under that operator is removed.
        return Remove(x => x == data);
    }

    /// <summary>
    /// Entries that are not a U reach expr as null through the as cast. Matches are gathered into
    /// val first and removed through a copy afterwards, so dataList is not changed while it is
    /// scanned, and val still holds every removed entry for the caller.
    /// </summary>
    public T RemoveList<T,U>(Predicate<U> expr)
        where T : ListViewDataCollection , new()
        where U : ListViewItemData {

        T val = new T();
 
        for(int i = 0; i < dataList.Count; ++i){
            if(expr(dataList[i] as U)){
                val.Add(dataList[i]);
            }
        }
        T tmp = new T();
        tmp.Copy(val);
        while(tmp.Count > 0) {
            ListViewItemData data = tmp[0];
            Remove(data);
            tmp.Remove(data);
        }
        return val;
    }
    /// <summary>
    /// Only the scroll axis of Contents is resized, and ContentsRoot receives the same size so the
    /// two stay matched.
    /// </summary>
    protected void CalcScroll() {
        RectTransform rectTransform = contents.GetComponent<RectTransform>();
        RectTransform cRootTransform = cRoot.GetComponent<RectTransform>();

        Vector2 scrollSize = GetScrollSize();
        Vector2 scrollPos = (Vector2)GetScrollRectPosition();
        Vector2 sizeNewDelta = rectTransform.sizeDelta;

        if(scrollType == ScrollType.Vertical) {
            sizeNewDelta.y = scrollSize.y;
        }
        if(scrollType == ScrollType.Horizontal) {
            sizeNewDelta.x = scrollSize.x;
        }

        rectTransform.anchoredPosition3D = scrollPos;
        rectTransform.sizeDelta = sizeNewDelta;
        cRootTransform.sizeDelta = sizeNewDelta;
    }
    /// <summary>
    /// Runs each frame and once from Initialize. The content position is shifted by half the scroll
    /// size, truncated to int and taken modulo the interval, which leaves an offset within one
    /// cell; ContentsRoot moves by that remainder plus the half-size offset. Vertical example:
    /// content y 250, height 1000 and IntervalY 100 give 750 % 100 = 50, then 50 - 500 = -450. Each
    /// interval must be at least 1, because it is truncated to an int and used as a divisor.
    /// </summary>
    protected virtual void Update() {
        Vector2 scrollSize = GetScrollSize();

        Vector2 newAdjPos = Vector2.zero;

        newAdjPos.x = (scrollRect.content.anchoredPosition3D.x-scrollSize.x/2);
        newAdjPos.y = (scrollRect.content.anchoredPosition3D.y+scrollSize.y/2);

            Vector2 interverReAdjPos = Vector3.zero;
        int intervalXStep = 0;
        int intervalYStep = 0;
        if(scrollRect.horizontal) {
            interverReAdjPos = new Vector2(scrollSize.x / 2, 0);
            intervalXStep = (int)newAdjPos.x % (int)IntervalX;
        }
        if(scrollRect.vertical) {
            interverReAdjPos = new Vector2(0,-1 * (scrollSize.y / 2));
            intervalYStep = (int)newAdjPos.y % (int)IntervalY;
        }

        float xOff = intervalXStep + interverReAdjPos.x;
        float yOff = intervalYStep + interverReAdjPos.y;
        cRoot.anchoredPosition3D = new Vector3(xOff, yOff, 0);

        // Wrappers are refreshed only after ContentsRoot has moved for this frame.
        for(int i = 0; i < scList.Count; ++i) {
            scList[i].Update();
        }
    }
}
