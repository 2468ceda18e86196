/*
 * Binds one reusable list item to a grid cell (column, row) of a ListViewSystem. On each Update it
 * works out from the scroll offset which data entry that cell should show. The constructor caches
 * the scroll direction and links the item's BoundingBox if it has one. Update turns the
 * two-dimensional layout into a single data index, calls Set on the item and makes the item
 * visible only when the result is non-empty.
 */
using UnityEngine;

/// <summary>
/// Class：スクロールオブジェクトデータ(リストのスクロールNode)
/// </summary>
public class ScrollContent
{
    private ListViewItem item;
    private int column;
    private int row;
    private Vector2 scrollValue = Vector2.zero;
    private int index;
    private ListViewSystem view;
    private ListViewSystem.ScrollType scrollType;
    /// <summary>
    /// Method：初期化
    /// </summary>
    /// <param name="column">列</param>
    /// <param name="row">行</param>
    /// <param name="view">リストデリゲート</param>
    public ScrollContent(int column, int row, ListViewSystem view, ListViewItem item)
    {
        this.column = column;
        this.row = row;
        this.view = view;
        this.item = item;
        scrollType = this.view.GetScrollType();
        BoundingBox BoundingBox = item.GetComponentInChildren<BoundingBox>();
        if (BoundingBox != null)
        {
            BoundingBox.SetContent(item);
        }
    }

    /// <summary>
    /// Method：更新
    /// </summary>
    public void Update()
    {
        // デリゲートが解除されていたら復帰
        if (view == null)
        {
            return;
        }
        Vector2 scrollSize = view.GetScrollSize();
        Vector3 localPos = view.ScrollValueObject.anchoredPosition3D;

        // スクロール位置を取得
        scrollValue.x = -1 * (localPos.x - scrollSize.x / 2);
        scrollValue.y = localPos.y + scrollSize.y / 2;

        int numV = 0;
        int numH = 0;
        int id = 0;
        // 全てのレイアウトを1Dに変換する
        ListViewSystem.GridLayout gridLayout = view.gridLayout;

        if (scrollType == ListViewSystem.ScrollType.Vertical)
        {
            // Vertical example: scrollValue.y = 130 with IntervalY = 65 gives numV = 2. In a
            // 3-column grid, the cell at column 1, row 0 then maps to id = 2*3 + 1 = 7.
            numV = (int)(scrollValue.y / view.IntervalY);
            numH = column + gridLayout.column * row;
            id = numV * gridLayout.column + numH;
        }
        if (scrollType == ListViewSystem.ScrollType.Horizontal)
        {
            // The horizontal case mirrors this, with rows and columns swapping roles.
            numH = (int)(scrollValue.x / view.IntervalX);
            numV = row + gridLayout.row * column;
            id = numH * gridLayout.row + numV;
        }
        
        // ゲーム内容取得.
        var data = view.GetDataCollection()[id];
        bool isActive = true;
        // Set runs before the emptiness check, so an empty entry still replaces the item's
        // previous data.
        item.Set(data);
        if (item.IsEmpty())
        {
            isActive = false;
        }

        item.Visible = isActive;
        this.index = id;
    }
}
