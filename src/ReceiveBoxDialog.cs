/*
 * Shows the player's inbox of presents and lets them claim one present or all of them through the
 * server. ShowDialog loads the prefab and calls Initialize, which resets the labels and queues a
 * list request. That request's callback fills PresentAPIList, may swap sender ids for Facebook
 * names, and sets connectState to CONNECT. Update keeps calling UpdateListView while
 * initializeView is false, but the list is only built once the state is CONNECT; after that,
 * UPDATE and initializeView stop the polling. A claim sets the state back to NONE, queues a
 * receive request and shows the result in a warning dialog, and closing that dialog calls
 * Initialize to reload the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

//
// 受取BOXダイアログクラス！
//

public class ReceiveBoxDialog : DialogBase
{
    /// <summary>
    /// Spacing handed to the grid layout for each row of present icons.
    /// </summary>
    private const float ICON_INTERVAL = 130.0f;
    private const int COLUMN_NUM = 1;
    private const int ROW_NUM = 4;
    private const float SCROLL_RANGE_WIDTH = 550.0f;
    private const float SCROLL_RANGE_HEIGHT = 1000.0f;
    
    [SerializeField]
    private Text                ReceiveBoxTitle = null;

    [SerializeField]
    private Text                AllReceiveText = null;

    [SerializeField]
    private Text                CautionText = null;

    [SerializeField]
    private Text                ReceiveCountText = null;

    [SerializeField]
    private Transform           ContentsRoot = null;

    [SerializeField]
    private RectTransform       Contents = null;

    /// <summary>
    /// Scrolling list with one row per PresentContainer; UpdateListView rebuilds it from scratch on
    /// each reload.
    /// </summary>
    [SerializeField]
    private PresentListView     listView = null;

    [SerializeField]
    private GameObject          NoPresent = null;

    [SerializeField]
    private Button              AllReceiveBtn = null;

    /// <summary>
    /// While false, Update calls UpdateListView every frame. It becomes true only after the list
    /// has been drawn, and Initialize or the list-request callback set it back to false to ask for
    /// a redraw.
    /// </summary>
    private bool                initializeView = false;
    /// <summary>
    /// Progress of the network round trip: NONE while a request is pending, CONNECT once data is
    /// ready to draw, UPDATE after drawing.
    /// </summary>
    private STATE               connectState = STATE.NONE;

    [SerializeField]
    private readonly int        ReceiveCountMax = 200;

    /// <summary>
    /// Presents from the last list response, in server order. Entries may be null, and every loop
    /// over the list skips them.
    /// </summary>
    private List<api_json.present_data> PresentAPIList = new List<api_json.present_data>();

    private void UpdateListView()
    {
        // Nothing is drawn until the list request and any Facebook lookup have finished. Returning
        // here leaves initializeView false, so Update tries again next frame.
        if (connectState != STATE.CONNECT)
        {
            return;
        }

        // A view built earlier is destroyed first so reloading after a claim does not stack a
        // second set of rows. initializeView is already false on a reload, so the built list is asked.
        if (listView.GetDataCollection() != null)
        {
            listView.Destroy();
        }

        ReceiveBoxTitle.gameObject.SetActive(true);

        float iconInterval = ICON_INTERVAL;
        // COLUMN_NUM (1) is the column count and ROW_NUM (4) the row count passed to GridLayout.
        int columnNum = COLUMN_NUM;
        int rowNum = ROW_NUM;

        // Row clicks are routed through this adapter to OnSelectPresentReceive.
        PresentSelectableEvent ClickEvent = new PresentSelectableEvent(new PresentListView.OnClickEvent(OnSelectPresentReceive));

        List<PresentContainer> Datas = new List<PresentContainer>();

        for (int i = 0; i < PresentAPIList.Count; i++)
        {
            api_json.present_data wkdata = PresentAPIList[i];

            if (wkdata != null)
            {
                PresentContainer container = PresentContainer.CreateInstance(wkdata);
                Datas.Add(container);
            }
        }

        // With presents, the list is shown and claim-all is enabled. With none, the empty-inbox
        // message replaces the list and claim-all is disabled.
        if (Datas.Count != 0)
        {
            listView.gameObject.SetActive(true);
            ListViewSystem.GridLayout grid = new ListViewSystem.GridLayout(columnNum, rowNum, iconInterval, ListViewSystem.Anchor.TopLeft);
            listView.Initialize(Datas.ToArray(), grid, ClickEvent, ListViewSystem.ScrollType.Vertical);
            AllReceiveBtn.interactable = true;
            NoPresent.SetActive(false);
        }
        else
        {
            NoPresent.SetActive(true);
            listView.gameObject.SetActive(false);
            // The empty-inbox message is written into the child named "Text" under NoPresent.
            NoPresent.transform.FindChild("Text").GetComponent<Text>().text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_EMPTYINBOX");
            AllReceiveBtn.interactable = false;
        }

        // Counts only non-null entries, since nulls were skipped when Datas was built.
        ReceiveCountText.text = Datas.Count.ToString() + "/" + ReceiveCountMax.ToString();

        // Marking the view as drawn stops Update from calling this method until the next reload.
        connectState = STATE.UPDATE;
        initializeView = true;
    }
    /// <summary>
    /// Resets the dialog to its loading state and starts a fresh fetch. It runs when the dialog
    /// opens and again each time a claim result dialog closes.
    /// </summary>
    private void Initialize()
    {
        ReceiveBoxTitle.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("TITLE_INBOX");
        AllReceiveText.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_RECEIVEALL");
        CautionText.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_SAVENOMORE");
        // Shows 0 until the list arrives.
        ReceiveCountText.text = "0/" + ReceiveCountMax.ToString();

        initializeView = false;
        listView.gameObject.SetActive(false);

        connectState = STATE.NONE;

        // A new list is made, so each reload appends the response to an empty list.
        PresentAPIList = new List<api_json.present_data>();

        NetworkHelper.ApiConnection.OnCompleteDelegate onComplete = delegate (NetworkHelper.ResponseRoot.Result result)
        {
            NetworkHelper.PresentListGet.Result _result = result as NetworkHelper.PresentListGet.Result;

            foreach (api_json.present_data present in _result.present)
            {
                PresentAPIList.Add(present);
            }

            Debug.Log(string.Format(" presentlist max = {0} , connect sucess!", PresentAPIList.Count));
            
            // Runs after the Facebook lookup returns. Each present whose f_id matches a friend's
            // id has its f_id overwritten with that friend's name, so later code finds the name in
            // that field. It then releases the list for drawing.
            FacebookManager.OnCallbackDelegate OnGetOtherInfoCallback = delegate ()
            {
                List<FacebookInfo> fbInfoList = FacebookManager.Instance.OtherInfo;
                if (fbInfoList != null && fbInfoList.Count != 0)
                {
                    foreach (api_json.present_data present in PresentAPIList)
                    {
                        api_json.present_data datas = present;
                        if (datas != null && datas.f_id != string.Empty)
                        {
                            FacebookInfo fbInfo = fbInfoList.Find(f => f.Id == datas.f_id);
                            if (fbInfo != null)
                            {
                                datas.f_id = fbInfo.Name;
                            }
                        }
                    }
                }
                connectState = STATE.CONNECT;
                initializeView = false;
            };

            // Only presents with a non-empty f_id are sent to Facebook. If there are none, the
            // list is released for drawing straight away without a Facebook call.
            List<string> idList = new List<string>();

            foreach (api_json.present_data pre in PresentAPIList)
            {
                if (pre != null && pre.f_id != string.Empty)
                {
                    idList.Add(pre.f_id);
                }
            }

            if (idList.Count != 0)
            {
                FacebookManager.Instance.GetOtherInfo(idList.ToArray(), OnGetOtherInfoCallback);
            }
            else
            {
                connectState = STATE.CONNECT;
                initializeView = false;
            }
        };

        ApiConnector ApiConn = ApiConnector.Instance;
        ApiConn.AddConnection(new NetworkHelper.PresentListGetConnection(onComplete, transform));

        // Called here, this normally returns at once because connectState is NONE; the drawing
        // happens later from Update.
        UpdateListView();
    }


    /// <summary>
    /// Polls each frame until a pending reload has been drawn.
    /// </summary>
    protected override void Update ()
    {
        if (initializeView == false)
        {
            UpdateListView();
        }

        base.Update();
	}

    public void OnClickClose()
    {
        AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
        ButtonEnabled(false);
        Hide();
    }
   
    /// <summary>
    /// Adapter that lets the list view hand a clicked row to a plain delegate; with a null
    /// delegate, clicks do nothing.
    /// </summary>
    public class PresentSelectableEvent : PresentListView.ClickEventHandler
    {
        private PresentListView.OnClickEvent onSelect;
        private PresentNodeData data;

        public PresentSelectableEvent(PresentListView.OnClickEvent onselect)
        {
            onSelect = onselect;
        }

        public override void OnClickEvent(PresentNodeData Data)
        {
            if (onSelect != null)
            {
                onSelect(Data);
            }
        }
    }

    /// <summary>
    /// Claims a single present by its serial id. The response gives n, the number that could not be
    /// received, and g, the number received. n is checked first, so the limit message takes
    /// precedence over the success message.
    /// </summary>
    private void OnSelectPresentReceive(PresentNodeData data)
    {
        api_json.present_data present = data.Data.Data;

        string buttontext = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_OK");

        // Going back to NONE keeps UpdateListView idle while the request is in flight.
        connectState = STATE.NONE;

        NetworkHelper.ApiConnection.OnCompleteDelegate onComplete = delegate (NetworkHelper.ResponseRoot.Result result)
        {
            NetworkHelper.PresentReceive.Result _result = result as NetworkHelper.PresentReceive.Result;

            if (_result.n > 0)
            {
                string message = string.Empty;

                // The message names the item or unit and its amount. For any other item_type it
                // stays empty, and the dialog shows only the button.
                if (present.item_type == (int)PresentNode.PresentItemType.Item)
                {
                    message = UIUtility.GetItemText(present.item_id, present.n) + PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_ITEMRECEIVEDLIMIT");
                }
                else if (present.item_type == (int)PresentNode.PresentItemType.Unit)
                {
                    message = UIUtility.GetUnitText(present.item_id, present.n) + PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_ITEMRECEIVEDLIMIT");
                }

                WarningDialog.Args args = new WarningDialog.Args(buttontext, string.Empty, message, false);
                WarningDialog.ShowDialog(transform, OnHideWarning, args, DialogAnimeType.Scaling);

                Debug.Log(string.Format("プレゼント受け取れなかった数 = {0}", _result.n));
            }
            else if (_result.g > 0)
            {
                string message = string.Empty;

                if (present.item_type == (int)PresentNode.PresentItemType.Item)
                {
                    message = UIUtility.GetItemText(present.item_id, present.n) + PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_RECEIVEITEM");
                }
                else if (present.item_type == (int)PresentNode.PresentItemType.Unit)
                {
                    message = UIUtility.GetUnitText(present.item_id, present.n) + PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_RECEIVEITEM");
                }

                WarningDialog.Args args = new WarningDialog.Args(buttontext, string.Empty, message, false);
                WarningDialog.ShowDialog(transform, OnHideWarning, args, DialogAnimeType.Scaling);
                Debug.Log(string.Format("プレゼント受け取れた数 = {0} , connect sucess!", _result.g));
            }
            else 
            {
                // Neither count is above zero, so no dialog appears and the list is reloaded
                // directly.
                Initialize();
                Debug.Log(string.Format("ASSERT:プレゼント受け取れた数と受け取れなかった数が０です。"));
            }

            connectState = STATE.CONNECT;
        };

        int[] serialIdList = new int[]{ present.serial_id };

        ApiConnector ApiConn = ApiConnector.Instance;
        ApiConn.AddConnection(new NetworkHelper.PresentReceiveConnection(transform, onComplete, serialIdList));
    }

    /// <summary>
    /// Claims every listed present with one request, where g is the number received. When n is
    /// above zero, the limit text is used and the dialog appears without animation; otherwise the
    /// received text is used with scaling. For example, g = 5 and n = 2 show "5" followed by the
    /// limit text.
    /// </summary>
    public void OnClickAllReceive()
    {
        string buttontext = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_OK");

        connectState = STATE.NONE;

        NetworkHelper.ApiConnection.OnCompleteDelegate onComplete = delegate (NetworkHelper.ResponseRoot.Result result)
        {
            NetworkHelper.PresentReceive.Result _result = result as NetworkHelper.PresentReceive.Result;

            if (_result.n > 0)
            {
                
                string message = _result.g.ToString() + PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_ITEMSRECEIVEDLIMIT");
                WarningDialog.Args args = new WarningDialog.Args(buttontext, string.Empty, message, false);
                WarningDialog.ShowDialog(transform, OnHideWarning, args, DialogAnimeType.None);
            }
            else
            {
                string message = _result.g.ToString() + PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_ITEMSRECEIVED");
                WarningDialog.Args args = new WarningDialog.Args(buttontext, string.Empty, message, false);
                WarningDialog.ShowDialog(transform, OnHideWarning, args, DialogAnimeType.Scaling);
            }
            
            Debug.Log(string.Format(" presentlist max = {0} , connect sucess!", PresentAPIList.Count));
            connectState = STATE.CONNECT;
        };

        // Serial ids are taken in list order, skipping any entry that was null when the list was
        // drawn.
        List<int> serialIds = new List<int>();

        for (int i = 0; i < PresentAPIList.Count; i++)
        {
            if (PresentAPIList[i] != null)
            {
                serialIds.Add(PresentAPIList[i].serial_id);
            }
        }

        int[] serialIdList = serialIds.ToArray();

        ApiConnector ApiConn = ApiConnector.Instance;
        ApiConn.AddConnection(new NetworkHelper.PresentReceiveConnection(transform, onComplete, serialIdList));
    }

    /// <summary>
    /// Closing any claim result dialog reloads the inbox from the server.
    /// </summary>
    public void OnHideWarning(object result)
    {
        Initialize();
    }

    /// <summary>
    /// Loads the dialog prefab and starts the first fetch. If the prefab could not be shown,
    /// nothing is initialized.
    /// </summary>
    public static void ShowDialog(Transform _parent, OnDialogHide _onHide)
    {
        ReceiveBoxDialog dialog = DialogBase.ShowDialog<ReceiveBoxDialog>("Prefabs/UI/ReceiveBoxDialog", _parent, _onHide, DialogAnimeType.Scaling);

        if (null == dialog)
        {
            return;
        }

        dialog.Initialize();
    }

    /// <summary>
    /// Steps of the load cycle held in connectState.
    /// </summary>
    public enum STATE
    {
        NONE,
        CONNECT,
        CONNECT_ERR,
        UPDATE
    }
}
