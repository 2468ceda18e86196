/*
 * Shows the player's Facebook friends in tabbed, horizontally scrolling pages and lets the player
 * select friends to send presents to or to invite. ShowDialog calls Initialize. Initialize asks
 * FacebookManager for friends, then asks the server for each friend's user id, present state and
 * league. It fetches invitable friends when the friend total exceeds the known ids, and ends in
 * DownloadFriendsPicture, which rebuilds the tab view. Until a view has been built, Update calls
 * UpdateTabView every frame; that call returns early while friend info is missing or empty, and
 * sets initializeView once the player is logged out or the view is built.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkHelper;

public class FriendListDialog : DialogBase
{
	/// <summary>
	/// Horizontal and vertical spacing between friend nodes. Together with COLUMN_NUM and ROW_NUM
	/// they give a page of three columns by two rows.
	/// </summary>
	private const float ICON_INTERVAL_X = 425f;
	private const float ICON_INTERVAL_Y = 150f;
	private const int COLUMN_NUM = 3;
	private const int ROW_NUM = 2;

	private const float SCROLL_RANGE_WIDTH = 1025f;
	private const float SCROLL_RANGE_HEIGHT = 300f;

	/// <summary>
	/// Adapts a FriendListView click to the dialog's handler. With a null handler, clicks do
	/// nothing.
	/// </summary>
	public class SelectableEvent : FriendListView.ClickEventHandler
	{
		FriendListView.OnClickEvent onSelect = null;

		FriendNodeData data = null;

		public SelectableEvent( FriendListView.OnClickEvent onselect )
		{
			this.onSelect = onselect;
		}

		public override void OnClickEvent(FriendNodeData Data)
		{
			if (onSelect != null)
			{ 
				onSelect(Data);
			}
		}
	}

	#region Serialize
	[SerializeField]
	private Sprite		tabON = null;
	[SerializeField]
	private Sprite		tabOFF = null;
	[SerializeField]
	private UnityEngine.UI.Button[]	tabBtn = null;
	[SerializeField]
	private UnityEngine.UI.Text[]	titleText = null;
	[SerializeField]
	private GameObject[] actionBtn = null;
	[SerializeField]
	private UnityEngine.UI.Text[] descriptText = null;
	[SerializeField]
	private GameObject checkObj = null;
	[SerializeField]
	private UnityEngine.UI.InputField inputField = null;
	[SerializeField]
	private GameObject noLoginObj = null;
	[SerializeField]
	private GameObject noFriendObj = null;
	[SerializeField]
	private GameObject allCheckObj = null;
	[SerializeField]
	private GameObject searchObj = null;
		[SerializeField]
	private GameObject friendActionObj = null;
	[SerializeField]
	private Transform contentsRoot = null;
	[SerializeField]
	private RectTransform contents = null;
	[SerializeField]
	private FriendListView listView = null;
	#endregion //Serialize

	#region member
	/// <summary>
	/// Holds the open tab. Its integer value indexes tabBtn, titleText, actionBtn and descriptText,
	/// and it is passed to FindFriendAllbyType.
	/// </summary>
	private FriendListType currentSelect = FriendListType.Send;

	/// <summary>
	/// Stays false until UpdateTabView has built a view or shown the logged-out state. While it is
	/// false, Update retries every frame.
	/// </summary>
	private bool initializeView = false;
	#endregion member

	protected override void Update()
	{
		if (!initializeView)
		{
			UpdateTabView();
		}
		base.Update();
	}

	private void UpdateTabView( List<FriendContainer> _list = null)
	{
		// When logged out, only the login notice shows, and the flag is set so that Update stops
		// retrying.
		if ( !FacebookManager.Instance.IsLogined )
		{
			this.noLoginObj.SetActive( true );

			this.allCheckObj.SetActive( false );
			this.searchObj.SetActive( false );
			this.friendActionObj.SetActive( false );
			this.initializeView = true;
			return;
		}



		// If there is no friend info yet, this returns without setting the flag, so Update tries
		// again on the next frame.
		if (FacebookManager.Instance.FriendsInfo == null)
		{
			return;
		}

		if (FacebookManager.Instance.FriendsInfo.Count == 0)
		{
			return;
		}

		// When an existing list is visible, it is destroyed before being rebuilt.
		if (initializeView && this.listView.gameObject.activeSelf)
		{
			this.listView.Destroy();
		}




		Debug.Log("UpdateTabView");

		this.checkObj.SetActive(false);
		// A search passes its own list and keeps the search text, while a full tab rebuild clears
		// it.
		if (_list == null) { this.ResetInputField(); }

		// The other three arrays are indexed with the same i, so each must hold at least as many
		// entries as tabBtn. Only the open tab's title, action button and description stay active.
		for (int i = 0; i < tabBtn.Length; i++)
		{
			UnityEngine.UI.Button tab = tabBtn[i];

			Sprite sprite = this.tabOFF;

			if (this.currentSelect == (FriendListType)i)
			{
				sprite = this.tabON;
			}
			//ダサい描き方だが新しいSpriteを作りたくないのでｗ
			tab.image.sprite = sprite;
			titleText[i].gameObject.SetActive((this.currentSelect == (FriendListType)i));
			this.actionBtn[i].SetActive( this.currentSelect == (FriendListType)i);
			descriptText[i].gameObject.SetActive((this.currentSelect == (FriendListType)i));
		}



		// ListViewに設定.
		float intervalX = ICON_INTERVAL_X;
		float intervalY = ICON_INTERVAL_Y;
		int columnNum = COLUMN_NUM;
		int rowNum = ROW_NUM;


		FriendListDialog.SelectableEvent	localHandler	= new FriendListDialog.SelectableEvent(this.OnSelectFriendClick);

		List<FriendContainer> friendList = null;
		if (_list == null)
		{
			// On a full rebuild, the open tab's friends are taken from FacebookManager by type and
			// each is wrapped in a FriendContainer.
			List<FacebookInfo> firendInfo = FacebookManager.Instance.FindFriendAllbyType((int)this.currentSelect);

			friendList = new List<FriendContainer>();
			for (int i = 0; i < firendInfo.Count; i++)
			{
				FriendContainer data = FriendContainer.CreateInstance(firendInfo[i]);

				friendList.Add(data);
			}

		}
		else
		{
			friendList = _list;
		}


		// Friends are sorted by name with string.Compare, so they appear in the same order on
		// every rebuild.
		friendList.Sort((FriendContainer a, FriendContainer b) => { return string.Compare(a.Info.Name , b.Info.Name); });

		// An empty result hides the list. Only a full rebuild changes the no-friend notice and the
		// action controls; an empty search result leaves them as they were.
		this.listView.gameObject.SetActive(friendList.Count != 0);
		if (friendList.Count != 0)
		{
			if( _list == null )
			{
				this.noFriendObj.SetActive( false );
				this.allCheckObj.SetActive( true );
				this.searchObj.SetActive( true );
				this.friendActionObj.SetActive( true );
			}

			// Three columns by two rows, anchored at the top left and scrolling horizontally.
			ListViewSystem.GridLayout grid = new ListViewSystem.GridLayout(columnNum, rowNum, intervalX, intervalY, ListViewSystem.Anchor.TopLeft);
			this.listView.Initialize(friendList.ToArray(), grid, localHandler, ListViewSystem.ScrollType.Horizontal);
		}
		else if( _list == null )
		{
			this.noFriendObj.SetActive( true );
			this.allCheckObj.SetActive( false );
			this.searchObj.SetActive( false );
			this.friendActionObj.SetActive( false );
		}

		// The flag is set on every path that reaches this point, including one with an empty list.
		this.initializeView = true;
    }

	private void Initialize()
	{
		// 初期表示を送信タブにする.
		this.currentSelect = FriendListType.Send;


		// The list stays hidden until the Facebook and server replies have arrived.
		this.listView.gameObject.SetActive(false);

		FacebookManager.OnCallbackDelegate facebookDelegate = 
			
			()=>
			{ 
				// 取得したユーザーIDで仕分けをする.
				NetworkHelper.ApiConnection.OnCompleteDelegate getCallbackDelegate =
					
					(NetworkHelper.ResponseRoot.Result result)=>
				{

					if( result != null)
					{
						// The server reply is read as a FriendListGet result, and its friends are
						// copied into a list.
						FriendListGet.Result _result = result as FriendListGet.Result;

						List<api_json.friend_data> apiFriends = new List<api_json.friend_data>();

						foreach (api_json.friend_data friend in _result.friends)
						{
							apiFriends.Add(friend);
						}

						Debug.Log(string.Format(" processlist max = {0} , connect sucess!" , apiFriends.Count) );


						// Matching is by position: the i-th server entry updates the i-th
						// FriendsInfo entry. FriendsInfo must therefore hold at least as many
						// entries as the reply.
						for (int i = 0; i < apiFriends.Count; i++)
						{
							FacebookManager.Instance.FriendsInfo[i].UserId = apiFriends[i].uid;
							FacebookManager.Instance.FriendsInfo[i].PresentState = apiFriends[i].state;
							FacebookManager.Instance.FriendsInfo[i].League = apiFriends[i].l;
						}
					}


					// Example: a total of 10 friends with 7 known ids gives 3, so invitable
					// friends are fetched with DownloadFriendsPicture as the callback. A result of
					// 0 or less calls DownloadFriendsPicture directly.
					int inviteCnt = FacebookManager.Instance.FriendTotalCnt - FacebookManager.Instance.GetFriendsID().Length;

					if( inviteCnt > 0 )
					{
						FacebookManager.Instance.GetInvitableFriends( DownloadFriendsPicture );
					}
					else
					{
						DownloadFriendsPicture();
					}
				};

				// With no friend ids, the server request is skipped and the callback runs with
				// null, which goes straight to the invite count check.
				string[] userIds = FacebookManager.Instance.GetFriendsID();
				if (userIds.Length > 0)
				{
					var apicon = ApiConnector.Instance;

					apicon.AddConnection(new NetworkHelper.FriendListGetConnection(
						getCallbackDelegate,
						transform,
						userIds
					));
				}
				else
				{
					getCallbackDelegate( null );
				}

			};


			// Everything above runs only once FacebookManager invokes this callback.
			FacebookManager.Instance.GetFriends( facebookDelegate );

    }

	private void DownloadFriendsPicture()
	{
		// Rebuilds the view, then shows the no-friend state if FacebookManager holds no friend
		// info.
		UpdateTabView();

		if (FacebookManager.Instance.FriendsInfo.Count == 0)
		{
			this.noFriendObj.SetActive(true);
			this.allCheckObj.SetActive(false);
			this.searchObj.SetActive(false);
			this.friendActionObj.SetActive(false);
		}
	}

	public void OnTabClick(int _friendListType)
	{
		AudioPlayer.PlaySe2D("SFX_button_push", AudioPlayer.AudioBusType.Se2D );
		// The tab index maps directly to FriendListType, and UpdateTabView handles the redraw.
		this.currentSelect = (FriendListType)_friendListType;
		UpdateTabView();
	}

	public void OnSelectFriendClick( FriendNodeData _data )
	{
		if (_data == null)
		{
			return;
		}
		// Flips the node's selection, then has the list view redraw its mark to match.
		_data.IsSelect = !_data.IsSelect;
		this.listView.NotifySelect( _data , _data.IsSelect);

		AudioPlayer.PlaySe2D("SFX_button_push", AudioPlayer.AudioBusType.Se2D );
	}

	public void OnSelectAllFriendClick(GameObject _checkObj)
	{
		AudioPlayer.PlaySe2D("SFX_button_push", AudioPlayer.AudioBusType.Se2D );
		// The check object's new state becomes the selection for every listed friend. Turning it
		// on selects all of them, and turning it off clears all of them.
		_checkObj.SetActive( !_checkObj.activeSelf );

		FriendContainer[] list = this.listView.FriendList;

		for (int i = 0; i < list.Length; i++)
		{
			FriendNodeData node = this.listView.Find( list[i] );

			node.IsSelect = _checkObj.activeSelf;
			this.listView.NotifySelect( node, _checkObj.activeSelf);
		}

	}

	public void OnFriendSendClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", AudioPlayer.AudioBusType.Se2D );

		// Collects the server user ids of the checked friends. If none are checked, no request is
		// made.
		List<int> userID = new List<int>();

		FriendContainer[] list = this.listView.FriendList;

		for (int i = 0; i < list.Length; i++)
		{
			FriendNodeData node = this.listView.Find( list[i] );

			// チェックマークが入っていなかったら、スキップ.
			if (!node.IsSelect)
			{
				continue;
			}

            userID.Add(node.Data.Info.UserId);
		}

		if (userID.Count <= 0)
		{
			return;
		}

		// Once the server replies, the flag is cleared and Initialize fetches all friend data
		// again, so the data and the view are rebuilt from scratch.
		NetworkHelper.ApiConnection.OnCompleteDelegate responceHander =
			(ResponseRoot.Result result) =>
			{
				PresentSend.Result _result = result as PresentSend.Result;

			initializeView = false;

			Initialize();
		};

		var apicon = ApiConnector.Instance;

		apicon.AddConnection(new NetworkHelper.PresentSendConnection(
			this.transform,
            responceHander,
			userID.ToArray()
		));
	}

	public void OnFriendInviteClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", AudioPlayer.AudioBusType.Se2D );

		// Invites use the Facebook ids in Info.Id, not the server UserId that presents use.
		List<string> ids = new List<string>();

		FriendContainer[] list = this.listView.FriendList;

		for (int i = 0; i < list.Length; i++)
		{
			FriendNodeData node = this.listView.Find( list[i] );

			// チェックマークが入っていなかったら、スキップ.
			if (!node.IsSelect)
			{
				continue;
			}

			ids.Add(node.Data.Info.Id);
		}

		if (ids.Count <= 0)
		{
			return;
		}




		// Runs after FacebookManager finishes the invite. It reports the number of invited friends
		// to the server, then shows an OK dialog whose closing rebuilds the tab.
		FacebookManager.OnCallbackDelegate facebookCallback = 
            
			()=>
			{ 
				// The count comes from the ids captured when the button was pressed.
				int selectedNum = ids.Count;

				NetworkHelper.ApiConnection.OnCompleteDelegate responceHander =
                    (ResponseRoot.Result apiResult)=>
                    {

                            WarningDialog.Args args = new WarningDialog.Args(
				    PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_OK") ,
				    string.Empty ,
				    PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(MasterText.DESCRIPTION_INVITEDFRIENDS) ,
				    false);

				    DialogBase.OnDialogHide onHide = ( DialogBase.DialogResult result ) =>
				    {
					    UpdateTabView();
				    };

				    WarningDialog.ShowDialog(
					    this.transform ,
					    onHide , args );
			
			};

			var apicon = ApiConnector.Instance;

			apicon.AddConnection(new NetworkHelper.FriendInviteConnection(
                transform ,
                responceHander ,
				selectedNum
            ) );
		};

		#region FacebookInvite
		//Facebookに投げるメッセージの成形
		string message = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(MasterText.DESCRIPTION_INVITEFRIENDS);

		// The chain starts here, and nothing in facebookCallback runs until Facebook calls back.
		FacebookManager.Instance.FriendsInvite( message , ids.ToArray() , facebookCallback );
		#endregion
	}

	private void ResetInputField()
	{
		this.inputField.text = string.Empty;
	}

	public void OnSearchFriendName( UnityEngine.UI.InputField _inputField )
	{
		// Rebuilds the grid from the list view's name matches. Because a list is passed, the
		// search text is kept.
		this.UpdateTabView( this.listView.FindByName( _inputField.text ) );
	}

	public void OnFacebookLoginClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", AudioPlayer.AudioBusType.Se2D );

		// If the player is already logged in, only the button sound plays.
		if (!FacebookManager.Instance.IsLogined)
		{
			FacebookManager.Instance.Login( OnFacebookLoginCallback );
		}
	}

	/// <summary>
	/// Runs after the Facebook login attempt. If the player is still not logged in, nothing
	/// happens.
	/// </summary>
	private void OnFacebookLoginCallback()
	{
		//FBログインし、認証情報を取得したところでサーバーに認証する。
		if( FacebookManager.Instance.IsLogined )
		{
			// Sends the Facebook id, the access token and a link mode of 0 to the server. The
			// reply shows a notice, and closing it reboots the game through Boot.Reboot.
			string userID = FacebookManager.Instance.MyInfo.Id;

			int	linkMode = 0;

			string accessToken = FacebookManager.Instance.UserAccessToken;

			#region ApiConnection
			NetworkHelper.ApiConnection.OnCompleteDelegate callback =
				(ResponseRoot.Result result) =>
				{
					WarningDialog.Args args = new WarningDialog.Args(
						PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_OK") ,
						string.Empty ,
						PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(MasterText.DESCRIPTION_FACEBOOKLOGINREBOOT) ,
						false);

					DialogBase.OnDialogHide onHide = ( DialogBase.DialogResult dialogResult ) =>
					{
						// リロード.
						Boot.Reboot();
					};

					WarningDialog.ShowDialog(
						this.transform ,
						onHide , args );
				};


			ApiConnector.Instance.AddConnection(new NetworkHelper.FacebookSetConnection(
				this.transform,
				callback ,
				userID ,
				linkMode ,
				accessToken
			) );
			#endregion
		}
	}

	public void OnClickClose()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", AudioPlayer.AudioBusType.Se2D );
		this.Hide( null );
	}


	/// <summary>
	/// ダイアログを表示.
	/// </summary>
	public static void ShowDialog(
		Transform _parent, DialogBase.OnDialogHide _onHide)
	{
		FriendListDialog dialog = DialogBase.ShowDialog<FriendListDialog>(
									"Prefabs/UI/FriendListDialog",
                                    _parent, _onHide );

        // Initialize needs the created instance, so if ShowDialog returned null, nothing more
        // happens.
        if (null == dialog) { return; }
        dialog.Initialize();


    }
}
