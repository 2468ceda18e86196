/*
 * Shows a league promotion or demotion notice. ShowDialog creates the dialog and then sets state
 * and leagueID. Start reads them through TextInit to pick the message and fill in the league name.
 * A screen tap sets a flag, which Update turns into a hide.
 */
using UnityEngine;
using UnityEngine.UI;


//PvP昇格・降格時のダイアログ
public class PvPClassChangeDialog : DialogBase {

	[SerializeField]
	private Text ChangeText;
    [SerializeField]
    private Text RewardText;

    public int state;                           //１：昇格　２：降格
    public int leagueID;                        //リーグＩＤ


    /// <summary>
    /// Set by TouchScreen and checked in Update, so the hide happens on the frame after the tap.
    /// </summary>
    private bool screenTouchFlag = false;


    protected override void Start()
    {
        base.Start();
        TextInit();
    }

    //テキスト初期化
    private void TextInit()
    {
        MasterTextTable tableText = PlayerData.Instance.
                                    GetMasterDataManager().
                                    GetMasterTextTable();
        MasterPvpTable pvpTable = PlayerData.Instance.
                                  GetMasterDataManager().
                                  GetMasterPvpMasterTable();
        MasterPvpRecord pvpRecord = pvpTable.Find(leagueID);
        // The league name is substituted into the {X} placeholder of the promote or demote text.
        string leagueName = tableText.GetText(pvpRecord.text_id);           //現在の所在リーグを調べる。
        //昇格
        if (state == 1)
        {
            string description = UIUtility.GetTextReplaceX(tableText.GetText("DESCRIPTION_PVPPROMOTE"),leagueName);
            ChangeText.text = description;
            RewardText.text = tableText.GetText("DESCRIPTION_PVPPROMOTEMESSAGE");

        }
        //降格
        else if (state == 2)
        {
            string description = UIUtility.GetTextReplaceX(tableText.GetText("DESCRIPTION_PVPDEMOTE"), leagueName);

            ChangeText.text = description;
            RewardText.text = tableText.GetText("DESCRIPTION_PVPDEMOTEMESSAGE");

        }
        //それ以外の値が入っていた場合
        else
            Debug.Log("PvPClassChange:昇格・降格以外の数値が渡された。");

    }

    protected override void Update()
    {
        base.Update();

        //画面タップで消す
        if (screenTouchFlag)
        {
            OnHideClick();
        }
    }

    public void TouchScreen()
    {
        screenTouchFlag = true;
    }


	public void OnHideClick()
	{
        AudioPlayer.PlaySe2D("SFX_button_push", "Se2D", null);
        Hide();
	}


    public static void ShowDialog(Transform _parent, OnDialogHide _onHide,int state,int leagueID)
    {
        var _dialog = ShowDialog<PvPClassChangeDialog>("Prefabs/UI/PvPClassChangeDialog", _parent, _onHide, DialogAnimeType.Scaling);
        if (null == _dialog) return;
        // These are set after creation, and Unity calls Start later, before the first Update, so
        // TextInit reads these values.
        _dialog.state = state;
        _dialog.leagueID = leagueID;
    }

}
