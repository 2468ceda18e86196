/*
 * Shows a message with an OK button and, when asked, a cancel button, and records which one closed
 * it in a Result held by the base dialog. The static ShowDialog overloads load the prefab and call
 * Initialize, which writes the texts and creates a fresh Result. Each click handler sets
 * resultType and then hides. ShowNotEnoughCurrencyDialog builds a single-button warning from text
 * table entries, and BattleEffectDebug forwards to XDebug only where BED_TRACE_ON is defined.
 */
#define XDEBUG_TRACE_ON

using UnityEngine;
using UnityEngine.UI;

public class WarningDialog : DialogBase
{
	public class Args
	{
		public string OkText;
		public string CancelText;
		public string Message;
		/// <summary>
		/// When true, the cancel button is activated and the OK button is moved to the side
		/// opposite it.
		/// </summary>
		public bool IsSelect;

		public Args(string okText, string cancelText, string text, bool isSelect)
		{
			this.OkText = okText;
			this.CancelText = cancelText;
			this.Message = text;
			this.IsSelect = isSelect;
		}
	}

	public class Result : DialogResult
	{
		public ResultType resultType;
	}

	public enum ResultType
	{
		Ok,
		Cancel,
	}

	[SerializeField]
	private GameObject okButton;

	[SerializeField]
	private GameObject cancelButton;

	[SerializeField]
	private Text okText;

	[SerializeField]
	private Text cancelText;

	[SerializeField]
	private Text message;

	[SerializeField]
	private Text showMessage;

	static DialogBase.OnDialogHide my;

	/// <summary>
	/// Returns null when the base result is not a Result.
	/// </summary>
	Result GetResult()
	{
		return result as Result;
	}

	void Initialize(Args args)
	{
		okText.text = args.OkText;
		cancelText.text = args.CancelText;
		message.text = args.Message;
		// showMessage always carries the same text as message.
		showMessage.text = message.text;

        if(args.IsSelect)
        {
            // 交換する お断りする
            // 「交換する」を左側に置く
            okButton.transform.localPosition = new Vector3(-cancelButton.transform.localPosition.x, okButton.transform.localPosition.y, okButton.transform.localPosition.z);
            cancelButton.SetActive(true);
        }

		// Replaced on every Initialize, so the click handlers rely on Initialize having run, or
		// GetResult yields null.
		result = new Result();
	}

	public void OnClickOk()
	{
		GetResult().resultType = ResultType.Ok;

		ButtonEnabled(false);

		Hide(null);
	}

	public void OnClickCancel()
	{
		GetResult().resultType = ResultType.Cancel;

		ButtonEnabled(false);

		Hide(null);
	}

	public static void ShowDialog(Transform _parent, DialogBase.OnDialogHide _onHide, Args args, DialogAnimeType type = DialogAnimeType.None)
	{
		WarningDialog dialog = ShowDialog<WarningDialog>("Prefabs/UI/WarningDialog", _parent, _onHide, type);

		if (null == dialog)
		{
			return;
		}

		dialog.Initialize(args);
	}

	/// <summary>
	/// Same as the overload above, but with separate show and hide animations.
	/// </summary>
	public static void ShowDialog(Transform _parent, DialogBase.OnDialogHide _onHide, Args args, DialogAnimeType showtype, DialogAnimeType hidetype)
	{
		WarningDialog dialog = ShowDialog<WarningDialog>("Prefabs/UI/WarningDialog", _parent, _onHide, showtype, hidetype);

		if (null == dialog)
		{
			return;
		}

		dialog.Initialize(args);
	}

	/// <summary>
	/// The {X} placeholder in the text is replaced by the localized name for currencyTextKey. The
	/// cancel text is empty and IsSelect is false, so the cancel button is not activated here, and
	/// the hide callback does nothing.
	/// </summary>
	public static void ShowNotEnoughCurrencyDialog(UnityEngine.Transform _parent, string currencyTextKey)
	{
		string text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_NOTENOUGHCURRENCY");
		string replacedText = text.Replace("{X}", PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(currencyTextKey));
		WarningDialog.Args warningArgs = new WarningDialog.Args(
		PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_OK"),
		string.Empty,
		replacedText,
		false);

		WarningDialog.ShowDialog(_parent, result =>
		{
		}, warningArgs, DialogBase.DialogAnimeType.None);

	}
}



public class BattleEffectDebug
{
	/// <summary>
	/// Calls to these methods are removed at compile time unless BED_TRACE_ON is defined where the
	/// call is made.
	/// </summary>
	[System.Diagnostics.Conditional("BED_TRACE_ON")]
	public static void Log(object msg)
	{
		XDebug.Log(msg);
	}

	[System.Diagnostics.Conditional("BED_TRACE_ON")]
	public static void LogWarning(string msg)
	{
		XDebug.LogWarning(msg);
	}

	[System.Diagnostics.Conditional("BED_TRACE_ON")]
    public static void LogError(string msg)
	{
		XDebug.LogError(msg);
	}
}
