/*
 * Feeds news entries to the shared ListViewSystem and routes clicks on them to a caller-supplied
 * handler. Initialize stores the raw NewsContainer array and the handler, then calls the base
 * Initialize. CreateDataCollection wraps each container in a NewsNodeData. CreateContentObject
 * builds a NewsNode for one entry under cRoot and wires its OnClick to this view's OnClick, which
 * plays a sound and forwards to the handler.
 */
using UnityEngine;

/// <summary>
/// お知らせ一覧クラス
/// </summary>
public class NewsListViewDataCollection : ListViewDataCollectionTmpl<NewsNodeData>
{
}

/// <summary>
/// お知らせ一覧クラス
/// </summary>
public class NewsListView : ListViewSystem
{
    [SerializeField]
    private RectTransform tabButtonImage;

    /// <summary>
    /// While this is null, item clicks do nothing and play no sound.
    /// </summary>
    private ClickEventHandler clickEvent = null;

    //　データ
    private NewsContainer[] newsList = null;

    #region クリックイベント
    public delegate void OnClickEvent(NewsNodeData Data);

    /// <summary>
    /// The base handler ignores clicks; behaviour comes from an override such as ClickableEvent.
    /// </summary>
    public class ClickEventHandler
    {
        virtual public void OnClickEvent(NewsNodeData Data)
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

        /// <summary>
        /// A null delegate turns the click into a no-op.
        /// </summary>
        public override void OnClickEvent(NewsNodeData Data)
        {
            if (onClick != null)
            {
                onClick(Data);
            }
        }
    }
    #endregion

    /// <summary>
    /// Makes one NewsNodeData per container, in array order. It reads newsList, so Initialize must
    /// have stored the array first.
    /// </summary>
    protected override ListViewDataCollection CreateDataCollection()
    {
        ListViewDataCollection collection = new NewsListViewDataCollection();

        //　生データからNodeDataを作る
        for (int i = 0; i < newsList.Length; ++i)
        {
            collection.Add(new NewsNodeData(newsList[i]));
        }

        return collection;
    }

    protected override ListViewItem CreateContentObject(int index, ListViewItemData data)
    {
        return CreateNewsNode(index, data as NewsNodeData);
    }

    //　Nodeを作る
    private NewsNode CreateNewsNode(int index, NewsNodeData data)
    {
        NewsNode news = NewsNode.Create(cRoot.transform, data);
        news.OnClick = OnClick;

        return news;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="list"></param>
    /// <param name="gridLayout"></param>
    public void Initialize(NewsContainer[] list, ClickEventHandler clickEvent, GridLayout gridLayout, ScrollType scrollType)
    {
        this.clickEvent = clickEvent;

        //　データの格納
        newsList = list;

        //　マスターデータ作成
        Initialize(gridLayout, scrollType);
    }

    /// <summary>
    /// NewsNodeDataを探す
    /// </summary>
    public NewsNodeData Find(int index)
    {
        // The as-cast yields null if the entry at index is not a NewsNodeData.
        return dataList[index] as NewsNodeData;
    }

    /// <summary>
    /// クリックイベント
    /// </summary>
    private void OnClick(NewsNodeData data)
    {
        // The sound plays only when a handler exists to receive the click.
        if (clickEvent != null)
        {
            AudioPlayer.PlaySe2D("SFX_scalein_open", "Se2D", null);

            clickEvent.OnClickEvent(data);
        }
    }
}
