/*
 * Wraps the Facebook Unity SDK in one scene object that logs in and reads the player's, friends'
 * and other users' profiles and pictures. It also sends app requests and posts a screenshot with a
 * message. Each public operation first calls Preparation, which resets the IsDoing/IsEnd/Error
 * state, stores one pending delegate and may show a loading effect. The SDK then answers
 * asynchronously into a private callback, which parses the result into the cached FacebookInfo
 * fields and ends in Callback. Only one delegate is stored, so starting a second operation before
 * the first ends replaces the first one's delegate.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using PEJson;
using Facebook.Unity;

public class FacebookManager : MonoBehaviour
{
	#region Public Callback Delegate
	/// <summary>
	/// Completion handler stored by Preparation; it takes no arguments, so a handler reads results
	/// and Error from the manager's properties.
	/// </summary>
	public delegate void OnCallbackDelegate();
	#endregion

	#region Private Const
	/// <summary>
	/// Sent as the access_token parameter by GetUserName only when no user is logged in, so name
	/// lookups can still be made without a user token.
	/// </summary>
	private const string APP_ACCESS_TOKEN = "YOUR_APP_ID|YOUR_APP_SECRET";
	/// <summary>
	/// Name of the GameObject that GetInstance looks up and creates; an object with this name
	/// already in the scene is reused.
	/// </summary>
	private const string OBJECT_NAME = "Facebook";
	private const string GET_ME_API_QUERY = "/me?fields=id,name,first_name,last_name,currency";
	private const string GET_ME_PICTURE_API_QUERY = "/me/picture?redirect=false";
	private const string SCREEN_SHOT_API_QUERY = "/me/photos";
	/// <summary>
	/// limit=5000 asks for the list in one page; GetFriendsCallback reads only "data" and "summary"
	/// and follows no paging links.
	/// </summary>
	private const string GET_FRIEND_API_QUERY = "/me/friends?limit=5000&fields=id,name,first_name,last_name,installed,picture";
    private const string GET_INVITE_FRIEND_API_QUERY = "/me/invitable_friends?limit=5000&fields=id,name,first_name,last_name,installed,picture";
	private const string FACEBOOK_DEVELOPER_URL = "https://developers.facebook.com/";
	private const string FACEBOOK_URL = "https://www.facebook.com/";
	private const string SCREEN_SHOT_FILE_NAME = "images/screenshot.png";
	/// <summary>
	/// GetUserName appends one id or a comma-separated list, e.g. "/?ids=10,20"; the callbacks then
	/// index the response by each id.
	/// </summary>
	private const string GET_NAMES_API_QUERY = "/?ids=";
	/// <summary>
	/// Appended after "/" plus an id; redirect=false makes the response JSON with data.url, which
	/// the picture callbacks read, instead of the image itself.
	/// </summary>
	private const string GET_PICTURE_API_QUERY = "/picture?redirect=false";
	#endregion

	#region Private
	/// <summary>
	/// Set by GetInstance and cleared by RemoveInstance.
	/// </summary>
	private static FacebookManager instance;
	private bool isLoginCompleted;
	/// <summary>
	/// True from Preparation until Callback.
	/// </summary>
	private bool isDoing;
	/// <summary>
	/// Set only by Callback and cleared by Preparation, so polling code sees the end of the most
	/// recent operation.
	/// </summary>
	private bool isEnd;
	/// <summary>
	/// Empty means no error; Preparation resets it, and several callbacks assign the SDK's Error
	/// straight into it.
	/// </summary>
	private string error = string.Empty;
	private int friendTotalCnt;
	private FacebookInfo myInfo;
	private List<FacebookInfo> friendsInfo;
	private FacebookInfo enemyInfo;
	private List<FacebookInfo> otherInfo;
	private PaymentInfo paymentInfo;
	/// <summary>
	/// The single pending handler; Callback takes and clears it.
	/// </summary>
	private OnCallbackDelegate onCallback;
	#endregion

	#region Constructor
	// デフォルトコンストラクタ
	public FacebookManager()
	{
	}
	#endregion

	#region Public Property
	public static FacebookManager Instance
	{
		get
		{
			// No parent is passed, so before Initialize this logs a warning and returns null
			// instead of creating the object.
			return GetInstance(null);
		}
	}

	public string AppID
	{
		get
		{
			return FB.AppId;
		}
	}

	public bool IsInitialized
	{
		get
		{
			return FB.IsInitialized;
        }
	}

	public bool IsLogined
	{
        get{
            return FB.IsLoggedIn;
		}
	}

	public bool IsLoginCompleted
	{
		get
		{
			return isLoginCompleted;
		}
	}

	public bool IsDoing
	{
		get
		{
			return isDoing;
		}
	}

	public bool IsEnd
	{
		get
		{
			return isEnd;
		}
	}

	public string Error
	{
		get
		{
			return error;
		}
	}

	public bool IsError
	{
		get
		{
			return !string.IsNullOrEmpty(error);
		}
	}

	public string UserAccessToken
	{
		get
		{
			// Empty when not logged in; otherwise the SDK's current token string.
			if(!IsLogined)
			{
				return string.Empty;
			}

			return AccessToken.CurrentAccessToken.TokenString;
		}
	}

	public int FriendTotalCnt
	{
		get
		{
			return friendTotalCnt;
		}
	}

	public FacebookInfo MyInfo
	{
		get
		{
			return myInfo;
		}
	}

	public List<FacebookInfo> FriendsInfo
	{
		get
		{
			return friendsInfo;
		}
	}

    public FacebookInfo FindFriend(string _facebookId)
    {
        // Returns null when no entry has the id; friendsInfo stays null until GetFriends or
        // GetInvitableFriends has filled it.
        return friendsInfo.Find(info => info.Id == _facebookId);            
    }

    public List<FacebookInfo> FindFriendAllbyType(int type)
    {
        return friendsInfo.FindAll((info) =>
        {            
            // Type 0 selects entries whose UserId is nonzero and any other value selects those
            // whose UserId is zero, so the two choices split the list between them.
            if (type == 0)
                return info.UserId != 0;
            
            return info.UserId == 0;
        });
    }

    public string[] GetFriendsID()
    {
        // The ids come out in the same order as friendsInfo.
        string[] _ids = new string[friendsInfo.Count];
        for (int i = 0; i < friendsInfo.Count; i++)
        {
            _ids[i] = friendsInfo[i].Id;
        }
        return _ids;
    }

	public FacebookInfo EnemyInfo
	{
		get
		{
			return enemyInfo;
		}
	}

	public List<FacebookInfo> OtherInfo
	{
		get
		{
			return otherInfo;
		}
	}

	public PaymentInfo PaymentInfo
	{
		get
		{
			return paymentInfo;
		}
	}

	public OnCallbackDelegate OnCallback
	{
		get
		{
			return onCallback;
		}
	}
	#endregion

	#region Utility Method

	// 初期化
	public static void Initialize(Transform _parent)
	{
		// A second call only logs a warning; the first creates the object under _parent and starts
		// SDK setup through Init.
		if(instance != null)
		{
			Debug.LogWarning("インスタンスは既に生成されています");
			return;
		}

		instance = GetInstance(_parent);

		if(instance == null)
		{
			Debug.LogWarning("インスタンスの生成に失敗しました");
			return;
		}

		instance.Init();
	}

	private static FacebookManager GetInstance(Transform _parent)
	{
		// The lookup tries the cached instance first, then any scene object named OBJECT_NAME,
		// then a new object; the component is added only when missing.
		if(instance == null)
		{
			if(_parent == null)
			{
				Debug.LogWarning("親オブジェクトが指定されていません");
				return null;
			}

			GameObject obj = GameObject.Find(OBJECT_NAME);

			if(obj == null)
			{
				obj = new GameObject(OBJECT_NAME);
				// Only a newly created object is parented; an object found by name keeps its
				// current parent.
				obj.transform.parent = _parent.transform;
			}

			instance = obj.GetComponent<FacebookManager>();

			if(instance == null)
			{
				instance = obj.AddComponent<FacebookManager>();
			}
		}

		return instance;
	}

	// インスタンスの破棄
	public static void RemoveInstance()
	{
		if(instance != null)
		{
			// Destroying the GameObject removes the component with it; clearing the field lets
			// Initialize build a new one.
			GameObject.Destroy(instance.gameObject);
			instance = null;
		}
	}

	// 事前準備
	private void Preparation(OnCallbackDelegate _OnCallback, bool _IsLoading)
	{
		// Every operation resets these three fields here, so IsEnd and Error always describe the
		// latest call.
		isDoing = true;
		isEnd = false;
		error = string.Empty;

		onCallback = _OnCallback;

		// The effect is shown only when asked for and not already visible; Callback hides it
		// again.
		if(_IsLoading && !IsLoadingActive())
		{
			LoadingShow(_IsLoading);
		}
	}
	
	// コールバック処理
	private void Callback()
	{
		isDoing = false;
		isEnd = true;

		if(IsLoadingActive())
		{
			LoadingShow(false);
		}

		if(onCallback != null)
		{
			// The handler is detached before it runs, so a handler that starts a new operation
			// keeps the delegate it stores instead of having it wiped afterward.
			OnCallbackDelegate method = onCallback;
			onCallback = null;
			
			method();
		}
	}
	#endregion

	#region Init
	// 初期化
	public void Init()
	{
		// Once the SDK is initialized this returns without touching state or calling Callback.
		if(IsInitialized)
		{
			return;
		}

		// No delegate and no loading effect; IsEnd turns true when InitCallback runs.
		Preparation(null, false);

		// OnHideUnity only logs the visibility flag it receives.
		FB.Init(InitCallback, OnHideUnity);
    }

	// 初期化 コールバック
	private void InitCallback()
	{
		string msg = string.Format("InitCallbacked IsLoggedIn='{0}' IsInitialized='{1}'", IsLogined, IsInitialized);
		Debug.LogWarning(msg);
		
        Callback();
	}

	private void OnHideUnity(bool _isGameShown)
    {
        string msg = string.Format("Success Response: OnHideUnity Called {0}\n", _isGameShown);
        Debug.LogWarning("Is game shown: " + msg);
    }
	#endregion

	#region Login
	// ログイン
	public void Login(OnCallbackDelegate _OnCallback)
	{
		if(!IsLogined)
        {
			Preparation(_OnCallback, true);
            
			// user_friends is the permission the friends query depends on; public_profile and
			// email cover the basic profile.
			List<string> permissions = new List<string>();
			permissions.Add("public_profile");
			permissions.Add("email");
            permissions.Add("user_friends");
            
            FB.LogInWithReadPermissions(permissions, LoginCallback);
        }
		else
		{
			Callback();
		}
	}

    // ログイン コールバック
	private void LoginCallback(IResult _result)
	{
		// On a null, error, cancelled or empty result the delegate is dropped before Callback, so
		// the caller's handler runs only on success and failures must be seen by polling IsEnd and
		// IsError. A cancel leaves error empty, so IsEnd turns true while IsError stays false.
		if (_result == null)
		{
			error = "Null Response\n";
			Debug.LogWarning(error);
			this.onCallback = null;
			Callback();
			return;
		}
		
		// Some platforms return the empty string instead of null.
		if (!string.IsNullOrEmpty(_result.Error))
        {
			error = "Error Response:\n" + _result.Error;
			Debug.LogError(error);
			this.onCallback = null;
        }
		else if (_result.Cancelled)
        {
			string msg = "Cancelled Response:\n" + _result.RawResult;
			Debug.LogWarning(msg);
			this.onCallback = null;
        }
		else if (!string.IsNullOrEmpty(_result.RawResult))
        {
			string msg = "Success Response:\n" + _result.RawResult;
            Debug.LogWarning(msg);
			
			msg = string.Format("LoginCallback IsLoggedIn='{0}' IsInitialized='{1}'", IsLogined, IsInitialized);
			Debug.LogWarning(msg);
			
			// Success runs the chain GetMyInfo → GetMyInfoCallback → GetMyPicture →
			// GetMyPictureCallback, and only the last step calls Callback. The login handler
			// therefore runs after MyInfo has its name and PictureUrl; the return skips the
			// Callback below.
			isLoginCompleted = true;
			GetMyInfo();
			return;
        }
        else
        {
			Debug.LogWarning("Empty Response\n");
			this.onCallback = null;
		}

		Callback();
    }
	#endregion

	#region MyInfo
	// 自分のユーザー情報 取得
	public void GetMyInfo(OnCallbackDelegate _OnCallback)
	{
		// When not logged in, only Error is set; Preparation and Callback are skipped, so IsEnd
		// and any pending delegate stay as they were.
		if(IsLogined)
		{
			Preparation(_OnCallback, true);
			GetMyInfo();
		}
		else
		{
			error = "Not Logined";
			Debug.LogWarning(error);
		}
	}

	// 自分のユーザー情報 取得
	private void GetMyInfo()
	{
		// Shared by the public overload and the login chain; the public overload has already
		// called Preparation.
		if(IsLogined)
		{
			Dictionary<string, string> parameters = null;
			FB.API(GET_ME_API_QUERY, HttpMethod.GET, GetMyInfoCallback, parameters);
		}
	}

	// 自分のユーザー情報 コールバック
	private void GetMyInfoCallback(IResult _result)
	{
		this.error = _result.Error;

		// An error drops the delegate, so only polling sees it.
		if(!string.IsNullOrEmpty(this.error))
		{
			Debug.LogError(this.error);
			this.onCallback = null;
			Callback();
			return;
		}

		// A new object built from the whole "me" JSON replaces myInfo, so a Picture held by the
		// earlier object is not carried over.
		this.myInfo = JsonUtil.BuildFromString<FacebookInfo>(_result.RawResult);
		
		// The chain goes on to the picture instead of finishing here.
		GetMyPicture();
	}

	// 自分のユーザー画像 取得
	public void GetMyPicture(OnCallbackDelegate _OnCallback)
	{
		if(IsLogined)
		{
			Preparation(_OnCallback, true);

			GetMyPicture();
		}
		else
		{
			error = "Not Logined";
			Debug.LogWarning(error);
		}
	}

	// 自分のユーザー画像 取得
	private void GetMyPicture()
	{
		if(IsLogined)
		{
			Dictionary<string, string> parameters = null;
			FB.API(GET_ME_PICTURE_API_QUERY, HttpMethod.GET, GetMyPictureCallback, null);
		}
	}

    // 自分のユーザー画像 コールバック
	private void GetMyPictureCallback(IGraphResult _result)
	{
		this.error = _result.Error;
		
		if(!string.IsNullOrEmpty(this.error))
		{
			Debug.LogError(this.error);
			this.onCallback = null;
			Callback();
			return;
		}
		
		// With redirect=false the response has the form {"data":{"url":...}}.
		IDictionary data = _result.ResultDictionary["data"] as IDictionary;
		
		this.myInfo.PictureUrl = data["url"].ToString();

		// The download runs as a coroutine and Callback fires without waiting for it, so
		// MyInfo.Picture may still be null when the handler runs.
		StartCoroutine(DownloadPicture(myInfo));

		Callback();
	}
	#endregion

	#region FriendsInfo
	// フレンド情報 取得
	public void GetFriends(OnCallbackDelegate _OnCallback)
	{
		if(IsLogined)
		{
			Preparation(_OnCallback, true);
			
			GetFriends();
		}
		else
		{
			error = "Not Logined";
			Debug.LogWarning(error);
		}
	}

	// フレンド情報 取得
	private void GetFriends()
	{
		if(IsLogined)
		{
			Dictionary<string, string> parameters = null;
			FB.API(GET_FRIEND_API_QUERY, HttpMethod.GET, GetFriendsCallback, parameters);
		}
	}

	// フレンド情報 コールバック
	private void GetFriendsCallback(IResult _result)
	{
		this.error = _result.Error;
		
		// Unlike the profile calls, this error path keeps the delegate, so the handler also runs
		// on failure and should check IsError.
		if(!string.IsNullOrEmpty(this.error))
		{
			Debug.LogError(this.error);
			Callback();
			return;
		}

        // The parser yields nested Dictionary<string, object> and List<object>, which the casts
        // below rely on.
        var _FriendResult = PLMiniJSON.Json.Deserialize(_result.RawResult) as Dictionary<string, object>;
        if (!_FriendResult.ContainsKey("data"))
        {
            Callback();
            return;
        }
        Debug.Log(_result.RawResult);
        // The list is rebuilt from scratch, discarding entries added by GetInvitableFriends.
        friendsInfo = new List<FacebookInfo>();
        var friends = (List<object>)_FriendResult["data"];
        foreach (var frienObj in friends)
        {
            var friend = (Dictionary<string, object>)frienObj;
            // Flat fields are mapped directly; the nested picture.data.url is read by hand below,
            // and an entry with no URL keeps PictureUrl as built.
            FacebookInfo _info = JsonUtil.Build<FacebookInfo>(friend);
            //picture
            if (friend.ContainsKey("picture"))
            {                           
                var picObj = (Dictionary<string, object>)friend["picture"];
                if (picObj.ContainsKey("data"))
                {
                    var dataObj = (Dictionary<string, object>)picObj["data"];
                    if (dataObj.ContainsKey("url"))
                        _info.PictureUrl = dataObj["url"] as string;

                }
            }            
            friendsInfo.Add(_info);
        }
        //summary
        var summaryObj = (Dictionary<string, object>)_FriendResult["summary"];
        // friendTotalCnt comes from summary.total_count, not from friendsInfo.Count, so the two
        // can differ.
        if (summaryObj.ContainsKey("total_count"))
        {
            friendTotalCnt = Convert.ToInt32(summaryObj["total_count"]);
        }
        Callback();
    }

    public void GetInvitableFriends(OnCallbackDelegate _OnCallback)
    {
        if (IsLogined)
        {
            Preparation(_OnCallback, true);

            GetInvitableFriends();
        }
        else
        {
            error = "Not Logined";
            Debug.LogWarning(error);
        }
    }

    // フレンド情報 取得
    private void GetInvitableFriends()
    {
        if (IsLogined)
        {
            Dictionary<string, string> parameters = null;
            FB.API(GET_INVITE_FRIEND_API_QUERY, HttpMethod.GET, GetInvitableFriendsCallback, parameters);
        }
    }

    // フレンド情報 コールバック
    private void GetInvitableFriendsCallback(IResult _result)
    {
        this.error = _result.Error;

        // As in GetFriendsCallback, the delegate is kept and runs on error.
        if (!string.IsNullOrEmpty(this.error))
        {
            Debug.LogError(this.error);
            Callback();
            return;
        }

        var _FriendResult = PLMiniJSON.Json.Deserialize(_result.RawResult) as Dictionary<string, object>;
        if (!_FriendResult.ContainsKey("data"))
        {
            Callback();
            return;
        }
        Debug.Log("GetInvitableFriends: " + _result.RawResult);
        var friends = (List<object>)_FriendResult["data"];

        // Entries are appended, so GetFriends then GetInvitableFriends yields both sets; the
        // reverse order keeps only the friends, because GetFriendsCallback starts a new list.
        if (friendsInfo == null) friendsInfo = new List<FacebookInfo>();
        foreach (var frienObj in friends)
        {
            var friend = (Dictionary<string, object>)frienObj;
            FacebookInfo _info = JsonUtil.Build<FacebookInfo>(friend);
            //picture
            if (friend.ContainsKey("picture"))
            {
                var picObj = (Dictionary<string, object>)friend["picture"];
                if (picObj.ContainsKey("data"))
                {
                    var dataObj = (Dictionary<string, object>)picObj["data"];
                    if (dataObj.ContainsKey("url"))
                        _info.PictureUrl = dataObj["url"] as string;

                }
            }
            friendsInfo.Add(_info);
        }        
        
        Callback();
    }

    // フレンド情報 取得
    public void DownloadFriendsPicture(OnCallbackDelegate _OnCallback)
	{
		if(IsLogined)
		{
            // Returns before Preparation when no list is loaded, so neither state nor handler
            // changes.
            if (friendsInfo == null) return;
            
            // There is no loading effect, and Callback runs as soon as the downloads start; each
            // friend's Picture fills in later as its coroutine finishes.
            Preparation(_OnCallback, false);

			for(int i = 0; i < friendsInfo.Count; i++)
            {
                // Entries without a URL are skipped.
                if (string.IsNullOrEmpty(friendsInfo[i].PictureUrl)) continue;
                
                StartCoroutine(DownloadPicture(friendsInfo[i]));
			}
            Callback();
		}
		else
		{
			error = "Not Logined";
			Debug.LogWarning(error);
		}
	}
	#endregion
	
	#region PictureDownload
	// 写真ダウンロード
	private IEnumerator DownloadPicture(FacebookInfo _info)
	{
		Debug.Log("Facebook Download Picture");
		WWW www = new WWW(_info.PictureUrl);
		
		// The loop exits on completion or as soon as an error appears, polling once per frame.
		while(!www.isDone && string.IsNullOrEmpty(www.error))
		{
			yield return null;
		}
		if(!string.IsNullOrEmpty(www.error))
		{
			error = www.error;
			Debug.LogError(error);
			Callback();
			yield break;
		}
		// The sprite uses the 50×50 pixels at the texture's bottom-left corner, Unity's texture
		// origin, with a centred pivot.
		_info.Picture = Sprite.Create(
            www.texture, 
            new Rect(0.0f, 0.0f, 50, 50), 
            new Vector2(0.5f, 0.5f));
		
		yield return true;
	}
	#endregion

	#region FriendInvite
	// フレンドに招待
	public void FriendsInvite(string _msg, string[] _ids, OnCallbackDelegate _OnCallback)
	{
        if(IsLogined)
		{
            // An empty id array returns before Preparation, so nothing changes and the handler
            // does not run.
            if (_ids.Length <= 0) return;
            // A null or empty message is replaced by a fixed default.
            if (string.IsNullOrEmpty(_msg)) _msg = "やろうよ！";            
            Preparation(_OnCallback, true);

            // Opens the SDK's request dialog addressed to _ids; the outcome arrives in
            // FriendsInviteCallback.
            FB.AppRequest(
                _msg, 
                _ids, 
                null,
                null,
                null,
                string.Empty,
                string.Empty,
                FriendsInviteCallback
            );
        }
        else
		{
			error = "Not Logined";
			Debug.LogWarning(error);
		}
    }

	// フレンドに招待 コールバック
	private void FriendsInviteCallback(IResult _result)
	{
		// Same outcome rules as LoginCallback: the handler runs only on success, and a cancel
		// leaves error empty.
		if (_result == null)
	    {
	    	error = "Null Response\n";
	        Debug.LogWarning(error);
			this.onCallback = null;
			Callback();
			return;
	    }

		// Some platforms return the empty string instead of null.
		if (!string.IsNullOrEmpty(_result.Error))
	    {
			error = "Error Response:\n" + _result.Error;
			Debug.LogError(error);
			this.onCallback = null;
		}
		else if (_result.Cancelled)
	    {
			string msg = "Cancelled Response:\n" + _result.RawResult;
			Debug.LogWarning(msg);
			this.onCallback = null;
		}
		else if (!string.IsNullOrEmpty(_result.RawResult))
		{
	        string msg = "Success Response:\n" + _result.RawResult;
	        Debug.LogWarning(msg);
	    }
		else
	    {
			Debug.LogWarning("Empty Response\n");
			this.onCallback = null;
		}
		
		Callback();
	}
    #endregion

	#region ShareLink
	// リンクを共有
	public IEnumerator ShareLink(string _message = "", string _name = "", OnCallbackDelegate _onCallback = null)
	{
		// This is a coroutine and does nothing unless started with StartCoroutine; the message
		// step reads myInfo.Name, so MyInfo must be loaded first.
		if(IsLogined)
		{
			Preparation(_onCallback, false);
			
			// スクリーンショット
			string path = Path.Combine(Application.persistentDataPath, "images");
			// The images folder must exist because the capture is written into it.
			if(!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			// The capture receives the relative name; on mobile platforms Unity writes such a name
			// under persistentDataPath, which is why fullPath joins the same parts.
			path = SCREEN_SHOT_FILE_NAME;
			
			string fullPath = Path.Combine(Application.persistentDataPath, SCREEN_SHOT_FILE_NAME);
			// The old file is deleted so the wait below cannot pick up an earlier capture.
			if(File.Exists(fullPath))
			{
				File.Delete(fullPath);
			}
			
			Application.CaptureScreenshot(path);
			
			// Unity performs the capture at the end of the frame.
			yield return new WaitForEndOfFrame();
			
			LoadingShow(true);
			
			// The capture is written asynchronously, so this polls once per frame until the file
			// appears and its size stops changing between frames.
			long lastLength = -1;
			// Trace: file absent, so lastLength = -1; next frame it has 40000 bytes, and
			// lastLength <= 0 keeps looping while recording 40000; the frame after it is still
			// 40000, so the loop exits.
			while (!File.Exists(fullPath) || lastLength <= 0 || new FileInfo(fullPath).Length != lastLength)
			{
				lastLength = File.Exists(fullPath) ? new FileInfo(fullPath).Length : -1;
				yield return null;
			}
			
			FileStream fileStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read);
			BinaryReader bin = new BinaryReader(fileStream);
			byte[] screenshot = bin.ReadBytes((int)bin.BaseStream.Length);
			bin.Close();
			
			// {X} takes the player's name and {Y} takes _name, e.g. "{X} vs {Y}" with P1 and P2
			// becomes "P1 vs P2"; a newline and a store link follow.
			string msg = _message.Replace("{X}", myInfo.Name);
			msg = msg.Replace("{Y}", _name);
			msg += "\n"+"https://play.google.com/store/apps/details?id=com.example.android.tinysummoner";
			WWWForm wwwForm = new WWWForm();
			// The file name includes the game time, e.g. Time.time 12.5 gives
			// "ScreenShot_12.5.png".
			wwwForm.AddBinaryData("image", screenshot, "ScreenShot_" + Time.time + ".png");
			wwwForm.AddField("message", msg);
			
			// The form is posted as multipart data to the user's photos; the outcome arrives in
			// ShareLinkCallback.
			FB.API(
				"me/photos", 
				HttpMethod.POST, 
				ShareLinkCallback, 
				wwwForm
			);
		}
		else
		{
			error = "Not Logined";
			Debug.LogWarning(error);
		}
	}

	// リンクを共有 コールバック
	private void ShareLinkCallback(IResult _result)
	{
		// Same outcome rules as LoginCallback: the handler runs only on success.
		if (_result == null)
	    {
	    	error = "Null Response\n";
	        Debug.LogWarning(error);
			this.onCallback = null;
			Callback();
			return;
	    }

		// Some platforms return the empty string instead of null.
		if (!string.IsNullOrEmpty(_result.Error))
	    {
			error = "Error Response:\n" + _result.Error;
			Debug.LogError(error);
			this.onCallback = null;
		}
		else if (_result.Cancelled)
	    {
			string msg = "Cancelled Response:\n" + _result.RawResult;
			Debug.LogWarning(msg);
			this.onCallback = null;
		}
		else if (!string.IsNullOrEmpty(_result.RawResult))
		{
	        string msg = "Success Response:\n" + _result.RawResult;
	        Debug.LogWarning(msg);
	    }
		else
	    {
			Debug.LogWarning("Empty Response\n");
			this.onCallback = null;
		}
		
		Callback();
	}
	#endregion

	#region OtherInfo
	// 他ユーザー情報 取得
	public void GetOtherInfo(string[] _ids, OnCallbackDelegate _OnCallback)
	{
		// There is no login check; GetUserName falls back to the app token when no one is logged
		// in.
		Preparation(_OnCallback, true);

		otherInfo = new List<FacebookInfo>();
		string friendList = string.Empty;

		// e.g. {"10","20","30"} gives "10,20,30", with commas only between ids; an empty array
		// gives an empty list and the path "/?ids=".
		for(int i = 0; i < _ids.Length; i++)
		{
			// Entries are created in input order and hold only the id, which the callback uses as
			// the lookup key for each name.
			otherInfo.Add(new FacebookInfo());
			otherInfo[i].Id = _ids[i];
			friendList += otherInfo[i].Id;
			
			if(i < _ids.Length - 1)
			{
				friendList += ",";
			}
		}
		
		GetUserName(friendList, GetOtherNameCallback);
	}

	// 他ユーザー情報 コールバック
	private void GetOtherNameCallback(IResult _result)
	{
		this.error = _result.Error;

		if(!string.IsNullOrEmpty(this.error))
		{
			Debug.LogError(this.error);
			this.onCallback = null;
			Callback();
			return;
		}

		Debug.Log(_result.RawResult);

		for(int i = 0; i < otherInfo.Count; i++)
		{
			// Each entry reads its own id's object from the response and takes its "name".
			IDictionary hash = _result.ResultDictionary[otherInfo[i].Id] as IDictionary;

			otherInfo[i].Name = hash["name"].ToString();
		}
		
		Callback();
	}
	#endregion

	#region EnemyInfo
	// 相手ユーザー情報 取得
	public void GetEnemyInfo(string _facebookId, OnCallbackDelegate _OnCallback)
	{
		// The existing object is reused, and only its Id is set before the request.
		Preparation(_OnCallback, true);

		if(enemyInfo == null)
		{
			enemyInfo = new FacebookInfo();
		}
		
		// The Id must be set before the request, because GetEnemyNameCallback looks up the
		// response by it.
		enemyInfo.Id = _facebookId;
		GetUserName(_facebookId, GetEnemyNameCallback);
	}

	// 相手のユーザー画像 取得
	public void GetEnemyPicture(string _facebookId, OnCallbackDelegate _OnCallback)
	{
		// A picture-only lookup: enemyInfo keeps its other fields, or is built in the callback
		// when it is null.
		Preparation(_OnCallback, true);
		
		GetUserPicture(_facebookId, GetEnemyPictureCallback);
	}

	// 相手のユーザー情報 コールバック
	private void GetEnemyNameCallback(IResult _result)
	{
		this.error = _result.Error;

		if(!string.IsNullOrEmpty(this.error))
		{
			Debug.LogError(this.error);
			this.onCallback = null;
			Callback();
			return;
		}

		Debug.Log(_result.RawResult);

		IDictionary hash = _result.ResultDictionary[enemyInfo.Id] as IDictionary;
		// A new object built from the returned hash through a JSON round trip replaces enemyInfo,
		// so its fields come from the response.
		this.enemyInfo = JsonUtil.BuildFromString<FacebookInfo>(JsonUtil.HashToString(hash));

		Debug.Log(this.enemyInfo.Id);
		Debug.Log(this.enemyInfo.Name);
		// Chains to the picture; Callback runs only at the end of that step.
		GetUserPicture(this.enemyInfo.Id, GetEnemyPictureCallback);
	}

	// 相手のユーザー画像 コールバック
	private void GetEnemyPictureCallback(IResult _result)
	{
		this.error = _result.Error;
		
		// This error path keeps the delegate, so the handler runs on failure too.
		if(!string.IsNullOrEmpty(this.error))
		{
			Debug.LogError(this.error);
			Callback();
			return;
		}
		
		Debug.Log(_result.RawResult);
		
		IDictionary data = _result.ResultDictionary["data"] as IDictionary;

		// enemyInfo is null only when GetEnemyPicture runs before any GetEnemyInfo; the object is
		// then built from the data object itself.
		if(this.enemyInfo == null)
		{
			this.enemyInfo = JsonUtil.BuildFromString<FacebookInfo>(JsonUtil.HashToString(data));
		}
		else
		{
			this.enemyInfo.PictureUrl = data["url"].ToString();
		}
		
		// As with MyInfo, Callback does not wait for the download.
		StartCoroutine(DownloadPicture(enemyInfo));
		
		Callback();

	}
	#endregion
	
	#region UserNamePicture
	// ユーザーの名前取得
	private void GetUserName(string _facebookId, FacebookDelegate<IGraphResult> _callback)
	{
		// Null parameters leave the SDK to use the logged-in user's token.
		Dictionary<string, string> parameters = null;

		if(!IsLogined)
		{
			parameters = new Dictionary<string, string>();
			parameters.Add("access_token", APP_ACCESS_TOKEN);
		}
		
		string path = GET_NAMES_API_QUERY + _facebookId;
		FB.API(path, HttpMethod.GET, _callback, parameters);
	}

	// ユーザーの画像取得
	private void GetUserPicture(string _facebookId, FacebookDelegate<IGraphResult> _callback)
	{
		Dictionary<string, string> parameters = null;
		// e.g. id "10" gives "/10/picture?redirect=false".
		string path = "/" + _facebookId + GET_PICTURE_API_QUERY;
		
		FB.API(path, HttpMethod.GET, _callback, parameters);
	}
	#endregion

	#region Payment
	// 支払い
	public void Payment(string _Product, int _Quantity, string _RequestId, OnCallbackDelegate _OnCallback)
	{
    }

    // 支払い コールバック
    private void PaymentCallback(IPayResult _result)
	{
	    if (_result == null)
	    {   
	    	error = "Null Response\n";
	        Debug.LogWarning(error);
			Callback();
			return;
	    }
		
		// Some platforms return the empty string instead of null.
		if (!string.IsNullOrEmpty(_result.Error))
	    {
	    	error = "Error Response:\n" + _result.Error;
	        Debug.LogError(this.error);
		}
		else if (_result.Cancelled)
	    {
	    	error = "Cancelled Response:\n" + _result.RawResult;
	        Debug.LogWarning(this.error);
		}
		else if (!string.IsNullOrEmpty(_result.RawResult))
		{
			Dictionary<string, object> errorMap = _result.ResultDictionary as Dictionary<string, object>;
			if (DictionaryUtility.ContainsStringKey("error_code", errorMap) && DictionaryUtility.ContainsStringKey("error_message", errorMap))
			{
				long errorCode = (long)errorMap["error_code"];
				string errorMessage = errorMap["error_message"].ToString();
				error = string.Format("STATUS: {0}\n{1}", errorCode, errorMessage);
				Debug.LogError(this.error);
			}
			else
			{
		        string msg = "Success Response:\n" + _result.RawResult;
		        Debug.LogWarning(msg);
				
				paymentInfo = JsonUtil.BuildFromString<PaymentInfo>(_result.RawResult);
				paymentInfo.OriginalJson = _result.RawResult;
				
				Debug.Log(paymentInfo);
				Debug.Log(paymentInfo.PaymentId);
				Debug.Log(paymentInfo.Quantity);
				Debug.Log(paymentInfo.Status);
				Debug.Log(paymentInfo.SignedRequest);
				Debug.Log(paymentInfo.OriginalJson);
			}
	    }
		else
	    {
			error = "Empty Response\n";
	        Debug.LogWarning(error);
		}
		Callback();
	}
	#endregion
	
	#region Loginout
	// ログアウト
	public void Logout(OnCallbackDelegate _OnCallback)
	{
		// When not logged in nothing happens, and the handler does not run.
		if(IsLogined)
		{
			Preparation(_OnCallback, false);
			FB.LogOut();
			// Callback runs right after FB.LogOut, in the same call.
			Callback();
		}
	}
	#endregion

	#region Loading
	private bool IsLoadingActive()
	{
        // Reports whether the loading effect is currently shown by ConnectionEffectManager.
        return ConnectionEffectManager.Instance.IsConnectionEffectActive(ConnectionEffectType.Effect_loading);
    }

    public void LoadingShow(bool isLoading)
    {
        // Does nothing when no effect manager exists.
        if (null == ConnectionEffectManager.Instance) return;
        ConnectionEffectManager.Instance.SelectConnectionEffectActiveSwitch(
            ConnectionEffectType.Effect_loading, isLoading);
    }
	#endregion
}
