/*
 * Runs HTTP GET, POST and cached AssetBundle downloads through Unity's WWW class, on coroutines of
 * one HttpConnector component held in a static field. Each public entry point builds a Request and
 * starts a coroutine that creates the WWW and hands it to HttpCommonProccess. That method polls
 * the WWW, copies progress into the Request, detects stalls and maps failures to a Status. At the
 * end it marks the Request done with an Asset that holds only the results chosen by its mask, then
 * passes the status and the WWW to the optional Callback; the WWW is disposed right after. Callers
 * either poll the returned Request or react in the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;

/// <summary>
/// HTTP通信クラス
/// </summary>
public class HttpConnector : MonoBehaviour
{
	#region クラス定義

	/// <summary>
	/// 取得したアセットクラス
	/// </summary>
	public class Asset
	{
		/// <summary>
		/// アセット種別
		/// </summary>
		[Flags]
		public enum Type
		{
			/// <summary>
			/// Flag values can be OR-ed together, so one request can ask for several result forms;
			/// for example Bytes | Text is 4 | 16 = 20.
			/// </summary>
			None			= 0,
			AssetBundle		= 1 << 0,
			AudioClip		= 1 << 1,
			Bytes			= 1 << 2,
			Text			= 1 << 4,
			Texture			= 1 << 5,
			TextureNonReadable	= 1 << 6,
		};

		/// <summary>
		/// Each property stays null unless its flag was set in the mask given to the constructor.
		/// </summary>
		public AssetBundle AssetBundle { get; private set; }
		public AudioClip AudioClip { get; private set; }
		public byte[] Bytes { get; private set; }
		public string Text { get; private set; }
		public Texture2D Texture { get; private set; }
		public Texture2D TextureNonReadable { get; private set; }

		/// <summary>
		/// Reads from the WWW only the accessors whose flag is in mask, so unrequested conversions
		/// such as texture or audio decoding are not triggered.
		/// </summary>
		public Asset (WWW www, Type mask)
		{
			// With a null WWW every property stays null.
			if (www == null) {
				return;
			}

			AssetBundle = (mask & Type.AssetBundle) != 0 ? www.assetBundle : null;
			AudioClip = (mask & Type.AudioClip) != 0 ? www.audioClip : null;
			Bytes = (mask & Type.Bytes) != 0 ? www.bytes : null;
			Text = (mask & Type.Text) != 0 ? www.text : null;
			Texture = (mask & Type.Texture) != 0 ? www.texture : null;
			TextureNonReadable = (mask & Type.TextureNonReadable) != 0 ? www.textureNonReadable : null;
		}
	}

	/// <summary>
	/// リクエスト情報クラス
	/// </summary>
	public class Request
	{
		/// <summary>
		/// Progress, IsDone, Status and Asset are written only by the coroutine through
		/// UpdateProgress and Done, so a caller can poll them each frame.
		/// </summary>
		public string Url { get; private set; }
		public bool IsDone { get; private set; }
		public Status Status { get; private set; }
		public float Progress { get; private set; }
		public Asset Asset { get; private set; }
		public Asset.Type Mask { get; private set; }

		/// <summary>
		/// A new request starts as not done, with zero progress, no Asset and Status.Unknown until
		/// Done is called.
		/// </summary>
		public Request (string url, Asset.Type mask = Asset.Type.Bytes)
		{
			Url = url;
			IsDone = false;
			Progress = 0.0f;
			Asset = null;
			Status = Status.Unknown;
			Mask = mask;
		}
		public void UpdateProgress (float progress)
		{
			Progress = progress;
		}
		/// <summary>
		/// Asset is null for any status other than Ok, because HttpCommonProccess only builds one
		/// on success.
		/// </summary>
		public void Done (Status status, Asset asset)
		{
			IsDone = true;
			Asset = asset;
			Status = status;
		}
	}

	#endregion 

	#region 通信関係

	/// <summary>
	/// HTTPメソッド
	/// GET:データ取得向け
	/// POST:データ送信向け
	/// </summary>
	public enum Method
	{
		Get,
		Post
	};

	/// <summary>
	/// リクエストの状態
	/// </summary>
	public enum Status
	{
		Ok,					//正常に終了
		CouldNotContactDNS,	//ネットワークに繋がっていない
		DomainNameNotFound,	//ネットワークに繋がっていない
		TimeOut,			//タイムアウト
		BadRequest,			//不正なリクエスト(400)
		Forbidden,			//アクセス禁止(403)
		NotFound,			//URIが存在しない(404)※サーバーダウン
		InternalServerError,//内部エラー(500)
		BadGateway,			//サーバの動作がよくない(502)
		Unknown,
	};

	/// <summary>
	/// WWWエラー文字列
	/// </summary>
	private static readonly Dictionary<Status, string[]> inquireErrorDict = new Dictionary<Status, string[]>
	{
		{ Status.DomainNameNotFound, new string[] { "Unable to resolve host" } },
		{ Status.CouldNotContactDNS, new string[] { "Could not contact DNS servers" } },   
		{ Status.BadRequest, new string[] { "400" } },   
		{ Status.Forbidden, new string[] { "403" } },   
		{ Status.NotFound, new string[] { "404" } },   
		{ Status.InternalServerError, new string[] { "500" } },   
		{ Status.BadGateway, new string[] { "502" } },
	};

	//コールバック
	public delegate void Callback (Status status, WWW www);

	//ホスト名
	private const string HostName = "Network";

	//タイムアウトするまでの時間
	private readonly TimeSpan TimeOutSpan = new TimeSpan (0, 0, 1, 0);

	//シングルトン
	private static HttpConnector instance = null;
	
	/// <summary>
	/// インスタンスを生成する
	/// すでにインスタンスが生成されていたら無視される
	/// 
	/// 渡した親オブジェクトはDontDestroyOnLoadになる
	/// </summary>
	public static void Initialize (Transform _parent)
	{
		//すでに存在していたら何も行わない
		if (instance != null) {
			Debug.LogWarning ("インスタンスは既に生成されています");
			return;
		}

		if (_parent == null) {
			Debug.LogWarning ("親オブジェクトが指定されていません");
			return;
		}

		// An existing object with this name is reused as found; only a newly created one gets
		// parented and passed to DontDestroyOnLoad.
		GameObject host = GameObject.Find (HostName);
		
		if (host == null) {
			host = new GameObject (HostName);

			host.transform.parent = _parent.transform;
			DontDestroyOnLoad (host);
		}
		
		// Adds the component only if the host does not already carry one, so there is never more
		// than one HttpConnector on the host.
		instance = host.GetComponent <HttpConnector> ();
		
		if (instance == null) {
			instance = host.AddComponent <HttpConnector> ();
		}
	}
	
	/// <summary>
	/// インスタンスを返す
	/// シーンが切り替わっても破棄されません。
	/// </summary>
	/// <returns></returns>
	public static HttpConnector GetInstance ()
	{
		// Creates the host lazily when Initialize was not called; a host made here is left at the
		// scene root with no parent.
		if (instance == null) {
			GameObject host = GameObject.Find (HostName);
			
			if (host == null) {
				host = new GameObject (HostName);
				
				DontDestroyOnLoad (host);
			}
			
			instance = host.GetComponent <HttpConnector> ();

			if (instance == null) {

				instance = host.AddComponent <HttpConnector> ();
			}
		}
		
		return instance;
	}

	/// <summary>
	/// インスタンスを削除する
	/// </summary>
	public static void RemoveInstance ()
	{
		if (instance != null) {
			// Destroys the whole host GameObject, which stops its running coroutines, so pending
			// Requests never reach IsDone and their callbacks never run.
			Destroy (instance.gameObject);

			// Clearing the field lets the next GetInstance or Initialize create a fresh host.
			instance = null;
		}
	}

	/// <summary>
	/// HTTP GET
	/// </summary>
	/// <param name="url"></param>
	/// <param name="callback"></param>
	/// <param name="assetMask"></param>
	public virtual void Get (string url, Callback callback, Asset.Type assetMask)
	{
		// This overload returns nothing, so its result is only seen through the callback.
		Request request = new Request (url, assetMask);

		StartCoroutine (HttpGetCall (request, callback));
	}
	/// <summary>
	/// Passes no callback; the caller has to poll the returned Request.
	/// </summary>
	public virtual Request Get (string url, Asset.Type assetMask)
	{
		Request request = new Request (url, assetMask);

		StartCoroutine (HttpGetCall (request, null));
		
		return request;
	}

	/// <summary>
	/// AssetBudleキャッシング機能有
	/// </summary>
	/// <param name="url"></param>
	/// <param name="version"></param>
	/// <param name="crc"></param>
	/// <param name="callback"></param>
	/// <returns></returns>
	public virtual Request AssetBundleGet (string url, int version, uint crc, bool downloadOnly = false, Callback callback = null)
	{
		// With downloadOnly the mask is None, so the bundle is only fetched into the cache and the
		// Asset on success has every property null.
		Request request = new Request (url, downloadOnly ? Asset.Type.None : Asset.Type.AssetBundle);
		
		StartCoroutine (AssetBundleGetCall (request, version, crc, callback));
		
		return request;
	}

	/// <summary>
	/// HTTP POST
	/// </summary>
	/// <param name="url"></param>
	/// <param name="bytes"></param>
	/// <param name="header"></param>
	/// <param name="callback"></param>
	/// <param name="assetMask"></param>
	public virtual Request Post (string url, byte[] bytes, Dictionary <string, string> header, Callback callback, Asset.Type assetMask)
	{
		// The header dictionary is passed straight to the WWW constructor as request headers.
		Request request = new Request (url, assetMask);
		
		StartCoroutine (HttpPostCall (request, bytes, header, callback));

		return request;
	}
	public virtual Request Post (string url, byte[] bytes, Dictionary <string, string> header, Asset.Type assetMask)
	{
		Request request = new Request (url, assetMask);

		StartCoroutine (HttpPostCall (request, bytes, header, null));
		
		return request;
	}

	/// <summary>
	/// 非同期で通信してコールバックを呼び出す
	/// </summary>
	/// <param name="request"></param>
	private IEnumerator HttpGetCall (Request request, Callback callback)
	{
		Debug.Log ("Http Request\n" + "URL = " + request.Url + "\n" + "TIME = " + DateTime.Now.ToString ());

		WWW www = new WWW (request.Url);

		yield return StartCoroutine (HttpCommonProccess (www, request, callback));

		// Runs only after HttpCommonProccess has finished, including the callback, so the callback
		// must read everything it needs from the WWW before it returns.
		www.Dispose();
	}

	/// <summary>
	/// AssetBudleキャッシング機能有
	/// </summary>
	/// <param name="request"></param>
	/// <param name="version"></param>
	/// <param name="crc"></param>
	/// <param name="callback"></param>
	private IEnumerator AssetBundleGetCall (Request request, int version, uint crc, Callback callback)
	{
		// Waits one frame at a time until Unity's cache can be used by LoadFromCacheOrDownload.
		while (!Caching.ready) {
			yield return null;
		}

		Debug.Log ("Http Request\n" + "URL = " + request.Url + "\n" + "TIME = " + DateTime.Now.ToString ());

		// version and crc are handed to the cache lookup, so the same url with a different version
		// is fetched again.
		WWW www = WWW.LoadFromCacheOrDownload (request.Url, version, crc);
		
		yield return StartCoroutine (HttpCommonProccess (www, request, callback));
		
		www.Dispose();
	}

	/// <summary>
	/// 非同期でデータを送信してコールバックを呼び出す
	/// </summary>
	/// <param name="request"></param>
	/// <param name="bytes"></param>
	/// <param name="header"></param>
	/// <param name="callback"></param>
	/// <returns></returns>
	private IEnumerator HttpPostCall (Request request, byte[] bytes, Dictionary<string, string> header, Callback callback)
	{
		Debug.Log ("Http Request\n" + "URL = " + request.Url + "\n" + "TIME = " + DateTime.Now.ToString ());

		WWW www = new WWW (request.Url, bytes, header);
	
		yield return StartCoroutine (HttpCommonProccess (www, request, callback));

		www.Dispose();
	}

	private IEnumerator HttpCommonProccess (WWW www, Request request, Callback callback)
	{
		DateTime startTime = DateTime.Now;
		float lastprogress = www.progress;
		DateTime lastprogressTime = startTime;
		bool timeOut = false;
		// When the device reports no network, the polling loop below is skipped entirely for
		// non-AssetBundle masks and the result becomes CouldNotContactDNS.
		bool reachable = Application.internetReachability == NetworkReachability.NotReachable ? false : true;

		// The mask must equal AssetBundle exactly, which is the case for AssetBundleGet without
		// downloadOnly; combined masks take the other branch.
		if (request.Mask == Asset.Type.AssetBundle) {
			//反応がないので常にtrue
			reachable = true;
		} else {
			//終了後(Done)に最も近い場所での取得がこれ
			Debug.Log(Application.internetReachability.ToString());
		}


		//Host名がネットに繋がっているか否か 繋がっていても到達の可否はわからない
		if (reachable) {

			//ダウンロード中にwhileで待機中
			do {
				// The do-while runs once even if the WWW is already done, without yielding, so
				// progress and the timeout check are still evaluated.
				if (!www.isDone) {
					if (request.Mask == Asset.Type.AssetBundle) {
						//しっかり待つ
						yield return null;
					} else {
						// Non-bundle requests are polled every 0.1 seconds instead of every frame.
						yield return new WaitForSeconds (0.1f);
					}
				}

				//ダウンロード進捗を更新
				if (lastprogress != www.progress) {
					// Any change in progress restarts the stall timer.
					lastprogressTime = DateTime.Now;
					lastprogress = www.progress;

					request.UpdateProgress (www.progress);
				}

				//タイムアウト監視
				//最後に進捗が変わった時からTimeOutSpan以上経過してたらtimeout判定する
				if (TimeOutSpan < DateTime.Now - lastprogressTime) {
					// The span is one minute measured from the last progress change, not from the
					// start; for example progress stuck at 0.5 for 61 seconds ends the loop as
					// TimeOut.
					timeOut = true;

					Debug.Log ("TimeOut!!!");
				}
			} while (!www.isDone && !timeOut);
		}

		// Status precedence: TimeOut wins, then an unreachable network, then the error text; with
		// no timeout and no error the status stays Ok.
		Status status = Status.Ok;

		if (request.Mask == Asset.Type.AssetBundle) {
			// Bundle requests check reachability only here, after the transfer, because the flag
			// was forced to true before the loop.
			reachable = Application.internetReachability == NetworkReachability.NotReachable ? false : true;
			if (!reachable) {
				status = Status.CouldNotContactDNS;
			}
		} else {
			if (!reachable) {
				status = Status.CouldNotContactDNS;
			}
		}

		//タイムアウト
		if (timeOut) {
			status = Status.TimeOut;
		} else if (www.error != null) {
			Debug.LogWarning ("www.errorの原文:\n" + www.error + "\n");
			// An unreachable network overrides whatever the error text says.
			status = !reachable ? Status.CouldNotContactDNS : ConvertWWWError (www.error);
		}

		//実行後のログ
		if (status == Status.Ok) {
			Debug.Log ("Http Result\n" + "URL = " + www.url + "\n" + "TIME = " + DateTime.Now.ToString () + "\nWWW Status: " + Enum.GetName (typeof(Status), status));
		} else {
			Debug.LogWarning ("Http Result\n" + "URL = " + www.url + "\n" + "TIME = " + DateTime.Now.ToString () + "\nWWW Status: " + Enum.GetName (typeof(Status), status));
		}

		Asset asset = null;

		if (status == Status.Ok) {
			// An Asset is built only on success; failures leave the Request's Asset null.
			asset = new Asset (www, request.Mask);
		}

		// Done runs before the callback, so a callback that reads the Request sees its final
		// state.
		request.Done (status, asset);
		
		//Delegate
		if (callback != null) {
			callback (status, www);
		}
	}

	/// <summary>
	/// 文字列からStatusに変換する
	/// </summary>
	/// <param name="error"></param>
	/// <returns></returns>
	private Status ConvertWWWError (string error)
	{
		Debug.LogWarning (error);

		// A null or empty error maps to Unknown.
		if(string.IsNullOrEmpty (error)) {
			Debug.Log ("ConvertWWWError error がnullのため Unknown");
			return Status.Unknown;
		}

		//検索
		foreach (var error_pair in inquireErrorDict) {

			//リストの検索
			string[] errorLookup = error_pair.Value;

			// Matches by substring, so an error such as "404 Not Found" maps to NotFound; text
			// matching no entry falls through to Unknown.
			for (int i = 0; i < errorLookup.Length; i++) {
				if (error.IndexOf (errorLookup [i]) != -1) {
					return error_pair.Key;
				}
			}
		}

		return Status.Unknown;
	}


	/// <summary>
	/// リトライが必要かどうか
	/// </summary>
	/// <returns></returns>
	public static bool isRetry (Status status)
	{
		// Only network and timeout failures count as worth retrying; HTTP error codes and Unknown
		// return false.
		switch (status) {
		case Status.CouldNotContactDNS:
		case Status.DomainNameNotFound:
		case Status.TimeOut:
			return true;
		default:
			return false;
		}
	}
	#endregion

	#region 静的メソッド

	/// <summary>
	/// URLにパラメータを付加
	/// </summary>
	/// <param name="parameters"></param>
	/// <returns></returns>
	public static string SetUrlParameter (string url, Dictionary <string, object> parameters)
	{
		string outputUrl = url;
		
		if (parameters != null) {
			// A null dictionary returns url unchanged and an empty one adds nothing; otherwise
			// "/?" comes before the first pair.
			outputUrl += 0 < parameters.Count ? "/?" : string.Empty;
			
			string[] keys = parameters.Keys.ToArray ();
			
			for (uint i = 0; i < keys.Length; i++) {
				string key = keys [i];
				// Pairs follow the key order of the dictionary and are joined with "&" except
				// after the last; for example url "base" with a=1 and b="x" gives "base/?a=1&b=x".
				// Values are inserted as ToString() returns them, without escaping.
				outputUrl += key + "=" + parameters [key].ToString () + (i < keys.Length - 1 ? "&" : string.Empty);
			}
		}

		return outputUrl;
	}

	//UrlEncode
	public static string UrlEncoding(string str)
	{
		// Escapes the string for use in a URL, encoding its characters as UTF-8.
		return WWW.EscapeURL (str, System.Text.Encoding.UTF8);
	}
	#endregion
}
