/*
 * Shows one present entry in a list view. The static Create overloads instantiate the
 * ItemReceiveBox prefab under a parent and call Initialize, which hooks up the receive button and
 * hands the data to SetupView. SetupView is the only place that stores the data, and the list
 * system's Set call goes through it as well. It fills the message, reward, button label and
 * remaining-time texts from the master text table, then shows or hides the object depending on
 * IsEmpty. A button press reports the stored data through the OnClick callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class PresentNode : ListViewItem
{
    public enum PresentItemType
    {
        Item = 0,
        Unit = 1
    }

    /// <summary>
    /// Holds the row data last passed to SetupView. OnClickEvent and Contains read it, so both
    /// refer to whatever the row currently shows.
    /// </summary>
    private PresentNodeData data;
    private const string NODE_PREFAB_PATH = "Prefabs/UI/ItemReceiveBox";
    /// <summary>
    /// This is the object SetupView activates or deactivates, so Initialize has to assign it before
    /// any Set call reaches SetupView.
    /// </summary>
    private GameObject presentObj;

    [SerializeField]
    private Button button_Receive = null;

    [SerializeField]
    private Text messageText = null;
    
    [SerializeField]
    private Text rewardText = null;

    [SerializeField]
    private Text RemainingText = null;

    [SerializeField]
    private Text TimeText = null;

    private bool visible;
    /// <summary>
    /// Empty means either there is no node data or the node data holds a null Data. SetupView hides
    /// the object in both cases.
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
        // An argument that is not a PresentNodeData becomes null through the as-cast, so the row
        // is treated as empty and hidden.
        PresentNodeData thisdata = newData as PresentNodeData;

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
            // Only the message and reward texts follow the flag. The button label and the
            // remaining-time texts keep their enabled state.
            visible = value;
            messageText.enabled = visible;
            rewardText.enabled = visible;
        }
    }

    public override ListViewItemData Data
    {
        get { return data; }
    }

    public System.Action<PresentNodeData> OnClick
    {
        get;
        set;
    }
    
    /// <summary>
    /// This is a reference comparison. It is true only when this node currently shows that exact
    /// instance, and false for null input or an empty node.
    /// </summary>
    public bool Contains(PresentNodeData data)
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

    private void Initialize(PresentNodeData data, GameObject prefab)
    {
        this.presentObj = prefab;
        this.presentObj.transform.SetParent(this.transform);
        this.presentObj.transform.localScale = Vector3.one;
        this.presentObj.transform.localPosition = Vector3.zero;

        // The listener is added once, at creation. Later Set calls reuse the node without adding
        // it again, so each press raises OnClickEvent once.
        button_Receive.onClick.AddListener(OnClickEvent);

        SetupView(data);
    }

    private void OnClickEvent()
    {
        // If no handler is assigned, the press is ignored.
        if (this.OnClick != null)
        {
            OnClick(data);
        }
    }

    private void SetupView(PresentNodeData newData)
    {
        this.data = newData;
        bool isActive = !IsEmpty();

        if (isActive)
        {
            // The node data's inner Data holds the present record whose fields drive every text
            // below.
            api_json.present_data presentData = newData.Data.Data;
            MasterTextTable masterTextTable = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable();

            string displayText = string.Empty;

            // When f_id is set, it fills the X placeholder of the text_id template and arg_tid and
            // arg_txt are not used. Otherwise a non-zero arg_tid fills X with another master text,
            // and an arg_txt other than the empty string fills Y.
            if (!string.IsNullOrEmpty(presentData.f_id))
            {
                displayText = UIUtility.GetTextReplaceX(masterTextTable.GetText(presentData.text_id), presentData.f_id );
            }
            else
            {
                displayText = masterTextTable.GetText(presentData.text_id);

                if (presentData.arg_tid != 0)
                    displayText = UIUtility.GetTextReplaceX(displayText, masterTextTable.GetText(presentData.arg_tid));

                if (presentData.arg_txt != string.Empty)
                    displayText = UIUtility.GetTextReplaceY(displayText, presentData.arg_txt);
            }

            this.messageText.text = displayText;

            // item_type is compared against the PresentItemType values. Any other value leaves
            // rewardText with its previous contents.
            if( presentData.item_type == (int)PresentItemType.Item )
            {
                rewardText.text = UIUtility.GetItemText(presentData.item_id, presentData.n);
            }
            else if (presentData.item_type == (int)PresentItemType.Unit)
            {
                rewardText.text = UIUtility.GetUnitText(presentData.item_id, presentData.n);
            }

            button_Receive.transform.FindChild("Text").gameObject.GetComponent<Text>().text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_RECEIVEACHIEVE");
            RemainingText.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_TIMEREMAINING");

            // The remaining time is etime minus the TimeKeeper's current time, taken once per
            // SetupView. For example, an etime two hours ahead gives a two-hour span, and TimeText
            // changes only when the row is set again.
            System.TimeSpan remainedTime = presentData.etime - TimeKeeper.GetInstance().GetNow();
            TimeText.text = UIUtility.GetTimeSpanText(remainedTime);
        }

        // This also runs for empty data, which hides the object when a recycled row has nothing to
        // show.
        presentObj.SetActive(isActive);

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
    public static PresentNode Create(Transform parent)
    {
        // Creates a node with no data, so it starts hidden until Set supplies some.
        return Create(null, parent, null);
    }

    public static PresentNode Create(Transform parent, PresentNodeData data)
    {
        return Create(null, parent, data);
    }

    /// <param name="objectName">GameObject名</param>
    /// <param name="parent">親</param>
    public static PresentNode Create(string objectName, Transform parent, PresentNodeData data)
    {
        // The PresentNode component is taken from the instantiated object itself. That same object
        // is then passed to Initialize as the object SetupView shows or hides.
        var prefab = ReplacementResources.XLoad(NODE_PREFAB_PATH , false) as GameObject;
        var obj = Instantiate(prefab);

        if (!string.IsNullOrEmpty(objectName))
        {
            obj.name = objectName;
        }

        RectTransform rt = obj.GetComponent<RectTransform>();
        PresentNode node = obj.GetComponent<PresentNode>();

        // Position, rotation and scale are reset after parenting, so the node sits at the parent's
        // origin whatever transform the prefab stored.
        rt.SetParent(parent);
        rt.anchoredPosition3D = Vector3.zero;
        rt.localRotation = Quaternion.identity;
        rt.localScale = Vector3.one;

        // The object is activated before Initialize, and SetupView may deactivate it again if the
        // data is empty.
        obj.SetActive(true);
        
        node.Initialize(data, obj);
        
        return node;
    }
    string GetMissionText(int textid, int value)
    {
        return string.Empty;
    }

}
