/*
 * Base class for one API request, with subclasses overriding CreateApiParams to supply the request
 * object. The connector calls ConnectionCallback with the result. Any returned server time resets
 * the shared clock. Success invokes the completion callback, marks the request done and tells the
 * connector it finished. Errors are routed by HTTP status and server error code to handlers that
 * show warning dialogs, wait on coroutines run by the connector, retry through the connector,
 * reboot, or finish. retryCount and parent are shared by these handlers, and retryCount is reset
 * by Initialize.
 */
using System.Collections;
using UnityEngine;

namespace NetworkHelper
{
	public class ApiConnection
	{
		/// <summary>
		/// Receives the value the request object builds in GetResult once the call succeeds.
		/// </summary>
		public delegate void OnCompleteDelegate(ResponseRoot.Result result);

		public delegate void OnErrorDelegate();

		/// <summary>
		/// Pause before the manual retry dialog (ST_256).
		/// </summary>
		private const float WAIT_TIME = 3f;

		/// <summary>
		/// Pause before an automatic retry after a connection failure (HttpConnectProcess).
		/// </summary>
		private const float HTTPCONNECT_WAIT_TIME = 10f;

		protected OnCompleteDelegate OnComplete;

		protected OnErrorDelegate OnErrorEvent;

		/// <summary>
		/// Dialogs are shown under this transform. When it is null, most handlers show nothing.
		/// </summary>
		protected Transform parent;

		protected bool showLoading;

		protected bool isDone;

		protected ApiResultParam result;

		/// <summary>
		/// Shared by HttpConnectProcess and ST_256, so failures on either path count toward the
		/// same limit.
		/// </summary>
		protected int retryCount;

		protected ConnectionEffectType connectionEffectType;

		public bool ShowLoading
		{
			get
			{
				return this.showLoading;
			}
		}

		/// <summary>
		/// A new connection defaults to showing the standard loading effect.
		/// </summary>
		public ApiConnection()
		{
			this.OnComplete = null;
			this.parent = null;
			this.showLoading = true;
			this.isDone = false;
			this.result = null;
			this.retryCount = 0;
			this.connectionEffectType = ConnectionEffectType.Effect_loading;
		}

		public ConnectionEffectType GetConnectionEffectType()
		{
			return this.connectionEffectType;
		}

		public void SetConnectionEffectType(ConnectionEffectType type)
		{
			this.connectionEffectType = type;
		}

		public bool IsDone
		{
			get
			{
				return this.isDone;
			}
		}

		public virtual HttpConnector.Method GetMethod()
		{
			return HttpConnector.Method.Post;
		}

		/// <summary>
		/// Subclasses override this. The base returns an Echo request.
		/// </summary>
		public virtual ApiRequest CreateApiParams()
		{
			return new Echo();
		}

		public void Initialize(OnCompleteDelegate callback, Transform parent, bool showLoading)
		{
			this.Initialize(callback, null, parent, showLoading);
		}

		/// <summary>
		/// Re-initialising resets the done flag and retryCount, which the retry paths compare
		/// against 3.
		/// </summary>
		public void Initialize(OnCompleteDelegate callback, OnErrorDelegate onerror, Transform parent, bool showLoading)
		{
			this.OnComplete = callback;
			this.OnErrorEvent = onerror;
			this.parent = parent;
			this.showLoading = showLoading;
			this.isDone = false;
			this.retryCount = 0;
		}

		/// <summary>
		/// Every path that ends the request must reach this so the connector is told the request is
		/// complete.
		/// </summary>
		public void FinishConnect()
		{
			ApiConnector.Instance.RequestComplete();
		}

		/// <summary>
		/// The server time is applied before the error check, so a response carrying an error still
		/// resets the clock. On success, OnComplete runs before isDone is set and before
		/// FinishConnect.
		/// </summary>
		public virtual void ConnectionCallback(ApiResultParam result)
		{
			this.result = result;
			ApiErrorInfo error = this.result.error;
			ApiRequest apiObject = this.result.apiObject;
			if (this.result.response != null)
			{
				TimeKeeper.GetInstance().Reset(this.result.response.now);
			}
			if (error.IsError())
			{
				// The loading effect is hidden before error handling, and the retry coroutines
				// show it again while they wait.
				if (ApiConnector.Instance.IsLoadingActive(this.connectionEffectType))
				{
					ApiConnector.Instance.LoadingShow(false, this.connectionEffectType);
				}
				this.OnError(error);
			}
			else
			{
				if (this.OnComplete != null)
				{
					this.OnComplete(apiObject.GetResult());
				}
				this.isDone = true;
				this.FinishConnect();
			}
		}

		protected virtual void OnError(ApiErrorInfo error)
		{
			// Any HTTP status other than Ok goes down the timed retry path. Error codes are
			// only examined on a successful HTTP exchange.
			switch (error.httpStatus)
			{
			case HttpConnector.Status.Ok:
				switch (error.errorCode)
				{
				case 0:
					break;
				case 515:
				case 517:
				case 519:
				case 500:
					this.ST_500();
					break;
				// Run as a coroutine on the connector's MonoBehaviour because ST_256 waits before
				// showing its dialog.
				case 256:
				case 264:
				{
					MonoBehaviour monoBehaviour = ApiConnector.GetInstance();
					monoBehaviour.StartCoroutine(this.ST_256());
					break;
				}
				case 257:
				case 258:
				case 259:
				case 261:
				case 262:
				case 512:
				case 514:
				case 518:
					this.ST_257(error.errorCode);
					break;
				case 266:
					this.ST_266();
					break;
				// Finishes the request without a dialog and without calling OnComplete or the
				// error callback.
				case 516:
					this.FinishConnect();
					break;
				case 521:
					this.ST_521();
					break;
				default:
					this.RetryProcess();
					break;
				}
				break;
			default:
			{
				MonoBehaviour monoBehaviour2 = ApiConnector.GetInstance();
				monoBehaviour2.StartCoroutine(this.HttpConnectProcess());
				break;
			}
			}
		}

		/// <summary>
		/// Ok sends the request again through the connector. Cancel invokes the error callback and
		/// finishes. Other result types do nothing.
		/// </summary>
		private void DialogCallback_RETRY_or_GIVEUP(DialogBase.DialogResult result)
		{
			WarningDialog.Result result2 = result as WarningDialog.Result;
			if (result2 != null)
			{
				switch (result2.resultType)
				{
				case WarningDialog.ResultType.Ok:
					ApiConnector.Instance.Retry();
					break;
				case WarningDialog.ResultType.Cancel:
					if (this.OnErrorEvent != null)
					{
						this.OnErrorEvent();
					}
					this.FinishConnect();
					break;
				}
			}
		}

		/// <summary>
		/// Waits with the loading effect shown, then counts the failure. Counts 1 and 2 retry
		/// automatically, and the third failure resets the count to 0 and asks the user. From that
		/// dialog, Retry starts a fresh cycle of up to three attempts, and Give up reboots.
		/// </summary>
		private IEnumerator HttpConnectProcess()
		{
			ApiConnector.Instance.LoadingShow(true, this.connectionEffectType);
			yield return new WaitForSeconds(HTTPCONNECT_WAIT_TIME);
			ApiConnector.Instance.LoadingShow(false, this.connectionEffectType);
			this.retryCount++;
			if (this.retryCount < 3)
			{
				ApiConnector.Instance.Retry();
			}
			else
			{
				this.retryCount = 0;
				DialogBase.OnDialogHide onHide = delegate(DialogBase.DialogResult result)
				{
					WarningDialog.Result result2 = result as WarningDialog.Result;
					if (result2 != null)
					{
						switch (result2.resultType)
						{
						case WarningDialog.ResultType.Ok:
							ApiConnector.Instance.Retry();
							break;
						case WarningDialog.ResultType.Cancel:
							Boot.Reboot();
							break;
						}
					}
				};
				WarningDialog.Args args = new WarningDialog.Args(PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_RETRY"), PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_ERRORGIVEUP"), PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("ERROR_NOINTERNET"), true);
				// With no parent no dialog is shown, so the request is given up and finished here.
				if (this.parent != null)
				{
					WarningDialog.ShowDialog(this.parent, onHide, args, DialogBase.DialogAnimeType.None);
				}
				else
				{
					if (this.OnErrorEvent != null)
					{
						this.OnErrorEvent();
					}
					this.FinishConnect();
				}
			}
		}

		/// <summary>
		/// Shows the error code in parentheses after the header text, for example "(404)". Without
		/// a parent no dialog appears and nothing further happens here.
		/// </summary>
		private void RetryProcess()
		{
			ApiErrorInfo errorInfo = this.result.error;
			WarningDialog.Args args = new WarningDialog.Args(PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_RETRY"), PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_ERRORGIVEUP"), PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("HEADER_NOINTERNET") + " (" + errorInfo.errorCode + ")", true);
			if (this.parent != null)
			{
				WarningDialog.ShowDialog(this.parent, DialogCallback_RETRY_or_GIVEUP, args, DialogBase.DialogAnimeType.None);
			}
		}

		/// <summary>
		/// Adds the server's error message below the header when one exists, and otherwise uses the
		/// header alone.
		/// </summary>
		private void UnknownProcess()
		{
			ApiErrorInfo errorInfo = this.result.error;
			ApiRequest apiObject = this.result.apiObject;
			string text = errorInfo.GetErrorMessage();
			text = ((!string.IsNullOrEmpty(text)) ? (PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("HEADER_NOINTERNET") + "\n\n(" + text + ")") : PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("HEADER_NOINTERNET"));
			WarningDialog.Args args = new WarningDialog.Args(PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_RETRY"), PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_ERRORGIVEUP"), text, true);
			if (this.parent != null)
			{
				WarningDialog.ShowDialog(this.parent, DialogCallback_RETRY_or_GIVEUP, args, DialogBase.DialogAnimeType.None);
			}
		}

		/// <summary>
		/// Shows an OK-only dialog whose handler does nothing and finishes the request at once,
		/// without waiting for the dialog. For code 500 with message "x" the body becomes the
		/// header, then "(Error 500)", then "x". For paymentBuy the "(Error n)" part is dropped and
		/// only the message follows.
		/// </summary>
		private void ST_500()
		{
			ApiErrorInfo error = this.result.error;
			ApiName apiName = this.result.apiObject.GetApiName();
			int errorCode = error.GetErrorCode();
			string text = error.GetErrorMessage();
			string text2 = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("HEADER_NOINTERNET");
			if (!string.IsNullOrEmpty(text))
			{
				text = "\n" + text;
			}
			string text3 = "(Error " + errorCode + ")" + text;
			if (apiName == ApiName.paymentBuy)
			{
				text2 = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("HEADER_NOINTERNET");
				text3 = text;
			}
			WarningDialog.Args args = new WarningDialog.Args(PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_OK"), string.Empty, text2 + "\n" + text3, false);
			if (this.parent != null)
			{
				WarningDialog.ShowDialog(this.parent, delegate
				{
				}, args, DialogBase.DialogAnimeType.None);
			}
			this.FinishConnect();
		}

		/// <summary>
		/// retryCount is checked before it is incremented here, so counts 0, 1 and 2 each offer a
		/// retry dialog. The fourth arrival shows ERROR_OTHER and reboots when that dialog closes.
		/// </summary>
		private IEnumerator ST_256()
		{
			ApiConnector.Instance.LoadingShow(true, this.connectionEffectType);
			yield return new WaitForSeconds(WAIT_TIME);
			ApiConnector.Instance.LoadingShow(false, this.connectionEffectType);
			Debug.Log("ST_256 Count: " + this.retryCount);
			MasterTextTable masterTextTable = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable();
			if (this.retryCount < 3)
			{
				this.retryCount++;
				WarningDialog.Args args = new WarningDialog.Args(masterTextTable.GetText("BUTTON_RETRY"), string.Empty, masterTextTable.GetText("HEADER_NOINTERNET"), false);
				if (this.parent != null)
				{
					WarningDialog.ShowDialog(this.parent, DialogCallback_RETRY_or_GIVEUP, args, DialogBase.DialogAnimeType.None);
				}
			}
			else
			{
				WarningDialog.Args args2 = new WarningDialog.Args(masterTextTable.GetText("BUTTON_OK"), string.Empty, masterTextTable.GetText("ERROR_OTHER"), false);
				if (this.parent != null)
				{
					WarningDialog.ShowDialog(this.parent, delegate
					{
						Boot.Reboot();
					}, args2, DialogBase.DialogAnimeType.None);
				}
			}
		}

		/// <summary>
		/// Every code here ends in a dialog whose dismissal reboots. Code 258 takes its text id
		/// from the response's maintenance data and appends eTime minus the server's now unless the
		/// maintenance is flagged as an emergency.
		/// </summary>
		private void ST_257(int errorCode)
		{
			string message = string.Empty;
			switch (errorCode)
			{
			case 257:
			case 259:
			case 262:
			case 512:
			case 514:
			case 518:
				message = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("ERROR_OTHER");
				break;
			case 258:
			{
				bool isEmergency = this.result.response.mainte.isEmergency;
				message = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(this.result.response.mainte.textId);
				if (!isEmergency)
				{
					message += (this.result.response.mainte.eTime - this.result.response.now).ToString();
				}
				break;
			}
			case 261:
				message = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("ERROR_SESSIONEXPIRED");
				break;
			default:
				message = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("ERROR_OTHER");
				break;
			}
			WarningDialog.Args args = new WarningDialog.Args(PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_OK"), string.Empty, message, false);
			if (this.parent != null)
			{
				WarningDialog.ShowDialog(this.parent, delegate
				{
					Boot.Reboot();
				}, args, DialogBase.DialogAnimeType.None);
			}
		}

		/// <summary>
		/// The only button opens the URL given in the handler and then quits the application.
		/// </summary>
		private void ST_266()
		{
			WarningDialog.Args args = null;
			DialogBase.OnDialogHide onHide = null;
			args = new WarningDialog.Args(PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_GOTOSTORE"), string.Empty, PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("ERROR_NEEDAPPUPDATE"), false);
			onHide = delegate
			{
				string text = "https://play.google.com/store/apps/details?id=YOUR_APP_ID";
				Application.OpenURL(text);
				Application.Quit();
			};
			if (this.parent != null)
			{
				WarningDialog.ShowDialog(this.parent, onHide, args, DialogBase.DialogAnimeType.None);
			}
		}

		/// <summary>
		/// The request is finished before the dialog opens, and the choice made in the dialog is
		/// handled afterwards in OnHideInheritingDialog.
		/// </summary>
		private void ST_521()
		{
			Debug.Log("ST_521");
			this.FinishConnect();
			InheritingDialog.ShowDialog(this.parent, OnHideInheritingDialog);
		}

		/// <summary>
		/// Cancel logs out through the manager with a null argument, OverWriteFacebookData reboots,
		/// and OverWriteDeviceData hands the stored result to OnComplete.
		/// </summary>
		public void OnHideInheritingDialog(object result)
		{
			InheritingDialog.Result result2 = result as InheritingDialog.Result;
			switch (result2.resultType)
			{
			case InheritingDialog.ResultType.Cancel:
				FacebookManager.Instance.Logout(null);
				break;
			case InheritingDialog.ResultType.OverWriteFacebookData:
				Boot.Reboot();
				break;
			case InheritingDialog.ResultType.OverWriteDeviceData:
				this.OnComplete(this.result.apiObject.GetResult());
				break;
			}
		}
	}
}
