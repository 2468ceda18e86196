/*
 * Shows the preparation dialog for a PvP battle, built on the shared quest-prepare dialog. Init
 * reads the league record for the selected stage, fills whichever labels are assigned with its
 * point rewards and token cost, and keeps the record. The start click uses that record to check
 * the player's league tokens. It then sends a PvP start request, and only when the response
 * arrives does it load the opponent's team and fade to the next scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class PvPPrepareDialog : QuestPrepareDialog
{
    [SerializeField] private Text       LeagueName;     //現在リーグ
    [SerializeField] private Text       WinPt;          //勝利時リーグポイント
    [SerializeField] private Text       WinCpt;         //勝利時チャンプスポイント
    [SerializeField] private Text       LosePt;         //敗北時リーグポイント
    [SerializeField] private Text       LoseCpt;        //敗北時チャンプスポイント
    [SerializeField] private Text       Stamina;        //現在所持リーグトークン
    [SerializeField] private Text       NeedStamina;    //必要リーグトークン

    private MasterPvpRecord currentMasterPvPRecord;

	// 初期化
	protected override void Awake()
	{

	    base.Awake();
	}

    // Use this for initialization
    protected override void Start () 
	{
        base.Start();
	}


    // Update is called once per frame
    protected override void Update () 
	{
	    base.Update();
	}

    protected override void Init()
    {
        base.Init();
        PlayerData playerData = PlayerData.Instance;
        Player player = playerData.GetPlayer();

        // The selected stage ID picks the league record here, while the start callback uses the
        // same ID minus one to index the stage container.
        MasterPvpRecord masterPvPRecord = SingletonMonoBehaviour<BattleStageInfoManager>.Instance.GetMasterPvpRecord(playerData.GetTemporaryVariables().GetSelectedStageID());
        MasterTextTable tableText       = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable();
        
        if (null != LeagueName)
        {
            LeagueName.text = playerData.GetMasterDataManager().GetMasterTextTable().GetText(masterPvPRecord.text_id);
        }
        if (null != WinPt)
        {
            // Only the win value gets an explicit "+", so win_point 30 shows as "+30" followed by
            // the point unit text. The loss and champions values print their stored number as is,
            // so any minus sign comes from the data.
            WinPt.text = string.Format("+{0}{1}",masterPvPRecord.win_point,tableText.GetText("CURRENCY_PT"));
        }
        if (null != WinCpt)
        {
            WinCpt.text = string.Format("{0}{1}",masterPvPRecord.win_champions_point,tableText.GetText("CURRENCY_CHAMPIONSPOINT"));
        }
        if (null != LosePt)
        {
            LosePt.text = string.Format("{0}{1}", masterPvPRecord.lose_point, tableText.GetText("CURRENCY_PT"));
        }
        if (null != LoseCpt)
        {
            LoseCpt.text = string.Format("{0}{1}",masterPvPRecord.lose_champions_point,tableText.GetText("CURRENCY_CHAMPIONSPOINT"));
        }
        if (null != Stamina)
        {
            // Shows current and maximum league tokens as "current/max", for example 3/5.
            Stamina.text = string.Format("{0}/{1}", player.GetPvpStamina(), player.GetPvpMaxStamina());
        }
        if (null != NeedStamina)
        {
            NeedStamina.text = string.Format("{0}", masterPvPRecord.stamina);
        }

        // The click handler reads this cached record, so Init must have run before a start click
        // can succeed.
        currentMasterPvPRecord = masterPvPRecord;

    }

    public void OnStartBattleStageClick(string nextSceneName)
    {
        PlayerData playerData = PlayerData.Instance;
        // Clears the earlier quest start result before this attempt begins.
        playerData.GetTemporaryVariables().ClearQuestStartResult();

        PlayStartButtonSE();

        // The comparison is strict, so having exactly the required number of tokens is enough.
        // With a cost of 3 and 3 tokens held, the battle proceeds; with 2 held, the warning
        // appears and no request is sent.
        if (currentMasterPvPRecord.stamina > playerData.GetPlayer().GetPvpStamina())
        {
            Debug.Log(string.Format("NeedLeagueToken : {0}",currentMasterPvPRecord.stamina));
            Debug.Log(string.Format("HaveLeagueToken : {0}",playerData.GetPlayer().GetPvpStamina()));
            WarningDialog.ShowNotEnoughCurrencyDialog(transform, "CURRENCY_LEAGUESTAMINA");
            return;
        }

        NetworkHelper.ApiConnection.OnCompleteDelegate onComplete = (NetworkHelper.ResponseRoot.Result result) =>
        {
            var _result = result as NetworkHelper.PvPStart.Result;

            // The selected stage's container (the one the battle reads) receives the opponent's
            // team from the start response before the scene changes.
            BattleStageInfoContainer container = SingletonMonoBehaviour<BattleStageInfoManager>.Instance.GetBattleStageInfoContainer(playerData.GetTemporaryVariables().GetSelectedStageID() - 1);
            container.SetPlatoon(_result.e_teddy, _result.e_vehicle, _result.e_summon);

            // Stores the opponent's e_f_id value in the FacebookID slot of the temporary variables
            // for use after the scene change.
            playerData.GetTemporaryVariables().FacebookID = _result.e_f_id;
            
            // The scene change waits for the response, so the battle scene finds the container
            // already holding the opponent's team.
            ParentScene.OnFadeChangeScene(nextSceneName, 1f, Color.black, 1f, Color.black);
        };

        ApiConnector.Instance.AddConnection(new NetworkHelper.PvPStartConnection(transform, onComplete));
    }

    public override void OnHideClick()
    {
        base.OnHideClick();
    }

    public static void ShowDialog(Transform _parent, OnDialogHide _onHide, SceneBase parentScene)
    {
        var _dialog = ShowDialog<PvPPrepareDialog>("Prefabs/UI/PvPPrepareDialog", _parent, _onHide, DialogAnimeType.None, parentScene);
        if (null == _dialog) return;

    }
}
