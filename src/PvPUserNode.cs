/*
 * Displays one PvP user row with name, rank and score inside a list view. Create instantiates the
 * PvPUser prefab, resets its transform under the parent and calls Initialize. Initialize records
 * that object and passes the data to SetupView, and the list system later reuses the node through
 * Set. SetupView stores the data, fills the three texts when the data is non-empty and shows or
 * hides the object to match.
 */
using UnityEngine;
using UnityEngine.UI;
using api_json;

public class PvPUserNode : ListViewItem
{
    /// <summary>
    /// Holds the row data last given to SetupView. Contains and OnClickEvent read it.
    /// </summary>
    private PvPUserNodeData data;
    private GameObject userListObj;

    [SerializeField]
    private Text RankText = null;

    [SerializeField]
    private Text NameText = null;

    [SerializeField]
    private Text PointText = null;

    private bool visible;
    /// <summary>
    /// Empty covers both missing node data and node data with no container.
    /// </summary>
    public override bool IsEmpty()
    {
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

    public override void Set(ListViewItemData newData)
    {
        // Data of any other type becomes null through the as-cast and leaves the row hidden.
        PvPUserNodeData thisdata = newData as PvPUserNodeData;

        SetupView(thisdata);
    }
    
    public override bool Visible
    {
        get
        {
            return visible;
        }
        set
        {
            // This setter only records the flag and does not enable or disable any text.
            visible = value;
        }
    }

    public override ListViewItemData Data
    {
        get { return data; }
    }

    public System.Action<PvPUserNodeData> OnClick
    {
        get;
        set;
    }

    /// <summary>
    /// True only for the exact instance currently shown. Null input or an empty node gives false.
    /// </summary>
    public bool Contains(PvPUserNodeData data)
    {
        if (data == null)
        {
            return false;
        }
        else if (IsEmpty())
        {
            return false;
        }

        return this.data == data;
    }

    private void Initialize(PvPUserNodeData data, GameObject prefab)
    {
        this.userListObj = prefab;
        this.userListObj.transform.SetParent(this.transform);
        this.userListObj.transform.localScale = Vector3.one;
        this.userListObj.transform.localPosition = Vector3.zero;

        SetupView(data);
    }

    private void OnClickEvent()
    {
        if (this.OnClick != null)
        {
            OnClick(data);
        }
    }

    private void SetupView(PvPUserNodeData newData)
    {
        this.data = newData;
        bool isActive = !IsEmpty();

        if (isActive)
        {
            PvPUserContainer userData = newData.Data;
			
            // The name is the first and last name joined by one space, so "A" and "B" give "A B".
            // Rank and score are shown as their plain ToString values.
            NameText.text = userData.FirstName +" "+ userData.LastName;
            RankText.text = userData.Rank.ToString();
            PointText.text = userData.Score.ToString();
        }

        // This also runs for empty data, so recycled rows without a user are hidden.
        userListObj.SetActive(isActive);
    }

    private void Update()
    {
        if (!Visible)
        {
            return;
        }

        if (IsEmpty())
        {
            return;
        }
    }

    /// <param name="parent">親</param>
    public static PvPUserNode Create(Transform parent)
    {
        return Create(null, parent, null);
    }

    public static PvPUserNode Create(Transform parent, PvPUserNodeData data)
    {
        return Create(null, parent, data);
    }

    public static PvPUserNode Create(string objectName, Transform parent, PvPUserNodeData data)
    {
        // The node component comes from the instantiated object itself, and that object is handed
        // to Initialize as the one SetupView shows or hides.
        var prefab = ReplacementResources.XLoad("Prefabs/UI/PvPUser", false ) as GameObject;
        var obj = Instantiate(prefab);

        if (!string.IsNullOrEmpty(objectName))
        {
            obj.name = objectName;
        }

        RectTransform rt = obj.GetComponent<RectTransform>();
        PvPUserNode node = obj.GetComponent<PvPUserNode>();

        rt.SetParent(parent);
        rt.anchoredPosition3D = Vector3.zero;
        rt.localRotation = Quaternion.identity;
        rt.localScale = Vector3.one;

        obj.SetActive(true);
        
        node.Initialize(data, obj);
        
        return node;
    }
}
