/*
 * Compares the progress saved on this device with the progress tied to the player's Facebook
 * account and lets the player choose which one overwrites the other. Start creates the Result and
 * requests the Facebook-linked data. The response fills two columns with user id, registration
 * time, last login, and quest stage and map names from master data. Each data button asks for
 * confirmation in a WarningDialog. On OK it sends a set request that differs only in its numeric
 * argument, and its completion records the choice and hides the dialog. Closing records Cancel.
 */
using NetworkHelper;
using UnityEngine;
using UnityEngine.UI;

public class InheritingDialog : DialogBase
{
	/// <summary>
	/// The caller reads resultType from this object after the dialog hides.
	/// </summary>
	public class Result : DialogResult
	{
		public ResultType resultType;
	}

	public enum ResultType
	{
		Cancel,
		OverWriteFacebookData,
		OverWriteDeviceData
	}

	[SerializeField]
	private Text nowQuestStageText;

	[SerializeField]
	private Text nowQuestMapText;

	[SerializeField]
	private Text nowRegistrationText;

	[SerializeField]
	private Text nowLastLoginTimeText;

	[SerializeField]
	private Text facebookQuestStageText;

	[SerializeField]
	private Text facebookQuestMapText;

	[SerializeField]
	private Text facebookRegistrationText;

	[SerializeField]
	private Text facebookLastLoginTimeText;

	[SerializeField]
	private Text nowUserId;

	[SerializeField]
	private Text fbUserId;

	private Result GetResult()
	{
		// Null until Initialize has assigned base.result, so no handler may call this earlier.
		return base.result as Result;
	}

	protected override void Start()
	{
		base.Start();
		Initialize();
	}

	private void Initialize()
	{
		// Assigned before the request is sent, so the Result exists for every later button path.
		base.result = new Result();
		string id = FacebookManager.Instance.MyInfo.Id;
		ApiConnection.OnCompleteDelegate onComplete = delegate(ResponseRoot.Result result)
		{
			FacebookGet.Result result2 = result as FacebookGet.Result;
			SetDialogText(result2);
		};
		ApiConnector.Instance.AddConnection(new FacebookGetConnection(base.transform, onComplete, id));
	}

	/// <summary>
	/// The f part fills the Facebook column and the p part fills the current-device column.
	/// </summary>
	private void SetDialogText(FacebookGet.Result result)
	{
		fbUserId.text = result.f_id.ToString();
		nowUserId.text = PlayerData.Instance.GetPlayer().GetUserId().ToString();
		facebookRegistrationText.text = result.f.t.ToString();
		nowRegistrationText.text = result.p.t.ToString();
		facebookLastLoginTimeText.text = result.f.l.ToString();
		nowLastLoginTimeText.text = result.p.l.ToString();
		// The stage record is needed first because its map_type selects the map record whose
		// text_id names the map.
		MasterQuestStageRecord masterQuestStageRecord = PlayerData.Instance.GetMasterDataManager().GetMasterQuestStageTable().Find(result.f.s);
		facebookQuestStageText.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(masterQuestStageRecord.text_id);
		int text_id = PlayerData.Instance.GetMasterDataManager().GetMasterQuestMapTable().Find(masterQuestStageRecord.map_type).text_id;
		facebookQuestMapText.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(text_id);
		MasterQuestStageRecord masterQuestStageRecord2 = PlayerData.Instance.GetMasterDataManager().GetMasterQuestStageTable().Find(result.p.s);
		nowQuestStageText.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(masterQuestStageRecord2.text_id);
		int text_id2 = PlayerData.Instance.GetMasterDataManager().GetMasterQuestMapTable().Find(masterQuestStageRecord2.map_type).text_id;
		nowQuestMapText.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(text_id2);
	}

	public void OnClickTerminalData()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		WarningDialog.Args args = new WarningDialog.Args(PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_SAVEDEVICEDATA"), PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_RETURNTOPREVIOUS"), PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_OVERWRITEFACEBOOKDATA"), true);
		WarningDialog.ShowDialog(base.transform, OnHideTerminalDataWarningDialog, args, DialogAnimeType.Scaling);
	}

	public void OnClickFacebookData()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		WarningDialog.Args args = new WarningDialog.Args(PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_DOWNLOADFACEBOOKDATA"), PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_RETURNTOPREVIOUS"), PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_OVERWRITEDEVICEDATA"), true);
		WarningDialog.ShowDialog(base.transform, OnHideFacebookDataWarningDialog, args, DialogAnimeType.Scaling);
	}

	/// <summary>
	/// On OK, sends the set request with 1 and records OverWriteDeviceData once the server replies.
	/// Cancel leaves this dialog open.
	/// </summary>
	public void OnHideTerminalDataWarningDialog(DialogResult result)
	{
		WarningDialog.Result result2 = result as WarningDialog.Result;
		switch (result2.resultType)
		{
		case WarningDialog.ResultType.Ok:
		{
			string id = FacebookManager.Instance.MyInfo.Id;
			string userAccessToken = FacebookManager.Instance.UserAccessToken;
			ApiConnection.OnCompleteDelegate onComplete = delegate
			{
				GetResult().resultType = ResultType.OverWriteDeviceData;
				// Hide waits for the server reply, so the dialog stays up until the overwrite is
				// confirmed.
				Hide();
			};
			ApiConnector.Instance.AddConnection(new FacebookSetConnection(base.transform, onComplete, id, 1, userAccessToken));
			break;
		}
		case WarningDialog.ResultType.Cancel:
			break;
		}
	}

	/// <summary>
	/// On OK, sends the set request with 2 and records OverWriteFacebookData once the server
	/// replies. Cancel leaves this dialog open.
	/// </summary>
	public void OnHideFacebookDataWarningDialog(DialogResult result)
	{
		WarningDialog.Result result2 = result as WarningDialog.Result;
		switch (result2.resultType)
		{
		case WarningDialog.ResultType.Ok:
		{
			string id = FacebookManager.Instance.MyInfo.Id;
			string userAccessToken = FacebookManager.Instance.UserAccessToken;
			ApiConnection.OnCompleteDelegate onComplete = delegate
			{
				GetResult().resultType = ResultType.OverWriteFacebookData;
				Hide();
			};
			ApiConnector.Instance.AddConnection(new FacebookSetConnection(base.transform, onComplete, id, 2, userAccessToken));
			break;
		}
		case WarningDialog.ResultType.Cancel:
			break;
		}
	}

	public void OnClickClose()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		// The close button is the only path that records Cancel.
		GetResult().resultType = ResultType.Cancel;
		Hide();
	}

	public static void ShowDialog(Transform _parent, OnDialogHide _onHide)
	{
		InheritingDialog dialog = ShowDialog<InheritingDialog>("Prefabs/UI/InheritingDialog", _parent, _onHide, DialogAnimeType.Scaling);
		if (!(null == dialog))
		{
		}
	}
}
