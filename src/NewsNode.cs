/*
 * List item that shows one news entry as a banner with title, date and description. Create loads
 * and instantiates the banner prefab, parents it, resets its transform and calls Initialize.
 * Initialize hooks the tab button and fills the view, and recycled nodes are refilled later
 * through Set. SetupView stores the data and hides the node object whenever IsEmpty is true. A
 * click passes OnClick whatever data is stored at that moment.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// お知らせ一覧画面のノードに設定されるViewに適応させるUnityコンポーネント
/// </summary>
public class NewsNode : ListViewItem
{
    //　プレハブパス
    private const string NODE_PREFAB_PATH = "Prefabs/UI/NewsBanner";

    //　お知らせているNodeObject
    private GameObject newsListNode = null;

    //　テキスト
    [SerializeField]
    private Image banner = null;
    [SerializeField]
    private Text title = null;        //　タイトル
    [SerializeField]
    private Text openTime = null;
    [SerializeField]
    private Text descriptText = null;
    //　タブボタン
    [SerializeField]
    private Button tabButton = null;

    //　保持データ
    private NewsNodeData data = null;

    //　更新するかどうか
    private bool visible = false;

    /// <summary>
    /// データが空であるかの検査
    /// </summary>
    public override bool IsEmpty()
    {
        // Empty means there is no wrapper, or the wrapper holds no container.
        if (data == null)
        {
            return true;
        }

        if (data.Data == null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A non-news item turns into null through the as-cast, which leaves the node empty and hidden.
    /// </summary>
    public override void Set(ListViewItemData newData)
    {
        NewsNodeData d = newData as NewsNodeData;

        SetupView(d);
    }

    public override bool Visible
    {
        get
        {
            return visible;
        }
        set
        {
            visible = value;
        }
    }

    public override ListViewItemData Data
    {
        get
        {
            return data;
        }
    }

    /// <summary>
    /// クリック時処理
    /// </summary>
    public Action<NewsNodeData> OnClick
    {
        get;
        set;
    }

    /// <summary>
    /// データが含まれているか
    /// </summary>
    public bool Contains(NewsNodeData data)
    {
        if (data == null)
        {
            return false;
        }

        if (IsEmpty())
        {
            return false;
        }

        // Reference comparison: only the same NewsNodeData instance matches, not an equal copy.
        return this.data == data;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Initialize(NewsNodeData data, GameObject prefab)
    {
        // 生成したプレハブを紐づける
        newsListNode = prefab;
        newsListNode.transform.SetParent(transform);
        newsListNode.transform.localScale = Vector3.one;
        newsListNode.transform.localPosition = Vector3.zero;

        // ボタンにイベントを追加する
        tabButton.onClick.AddListener(() => { OnClickEvent(); });


        SetupView(data);
    }

    /// <summary>
    /// クリック時の処理
    /// </summary>
    private void OnClickEvent()
    {
        // クリックイベントを発火させる
        if (OnClick != null)
        {
            // Reads the field at click time, so after Set replaces the data the click reports the
            // new entry.
            OnClick(data);
        }
    }

    /// <summary>
    /// データをセットする
    /// </summary>
    private void SetupView(NewsNodeData newData)
    {
        data = newData;
        bool setup = !IsEmpty();

        if (setup)
        {
            // Title and description are text ids resolved through the master text table; the
            // banner sprite is looked up by name in the event banner atlas.
            api_json.news_data n_data = newData.Data.Data;
            title.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(n_data.title_text);
            openTime.text =n_data.open_time.Date.ToString();
            descriptText.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(n_data.descript_text);
            banner.sprite = ResourceLoader.Instance.GetAtlasManager().GetEventBannerAtlas().GetImgbyString(n_data.banner);
        }

        // newsListNode is the instance built in Create, so this shows or hides the whole node.
        newsListNode.SetActive(setup);
    }

    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {
        if (!Visible) return;
        if (IsEmpty()) return;
    }

    /// <summary>
    /// 生成
    /// </summary>
    public static NewsNode Create(Transform parent)
    {
        // A null name keeps the default name Unity gives the instance.
        return Create(null, parent, null);
    }

    /// <summary>
    /// 生成
    /// </summary>
    public static NewsNode Create(Transform parent, NewsNodeData data)
    {
        return Create(null, parent, data);
    }

    /// <summary>
    /// 生成
    /// </summary>
    public static NewsNode Create(string objectName, Transform parent, NewsNodeData data)
    {
        var go = ReplacementResources.XLoad(NODE_PREFAB_PATH, false) as GameObject;

        var newObject = GameObject.Instantiate(go);

        if (!string.IsNullOrEmpty(objectName))
        {
            newObject.name = objectName;
        }
            

        var newRect = newObject.GetComponent<RectTransform>();
        // The prefab must carry a NewsNode component on its root.
        var newNode = newObject.GetComponent<NewsNode>();
        newRect.SetParent(parent);

        newRect.anchoredPosition3D = Vector3.zero;
        newRect.localRotation = Quaternion.identity;
        newRect.localScale = Vector3.one;

        newObject.SetActive(true);

        // Runs after parenting and activation, so SetupView decides the final active state.
        newNode.Initialize(data, newObject);

        return newNode;
    }
}
