/*
 * Runs API requests one at a time from a FIFO queue that Unity's Update loop drives, and holds the
 * session id and encryption key that responses refresh. AddConnection wraps an ApiConnection in
 * ApiConnectionSync and enqueues it. Update starts the head task only while status is RequestWait,
 * then switches to TransProccess, so nothing else starts until RequestComplete dequeues the head
 * or Retry reopens it. Each task shows a loading effect, sends the HTTP request, hands an Ok body
 * to ApiOK and reports through the connection's callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundleUtility;
using PEJson;
using NetworkHelper;

public class ApiConnector : MonoBehaviour {

	/// <summary>
	/// Initialize and GetInstance look this name up with GameObject.Find before creating an object,
	/// so an existing host is reused instead of a second one being added.
	/// </summary>
	private const string HostName = "Network";

	protected enum Status
	{
		RequestWait,
		TransProccess
	}
	
	/// <summary>
	/// Starts as RequestWait, the enum's first value, so the first queued task is launched on the
	/// next Update after it is enqueued.
	/// </summary>
	protected Status status;

	/// <summary>
	/// The running task stays at the head until RequestComplete dequeues it; Update uses Peek
	/// rather than Dequeue, which is what lets Retry run the same task again.
	/// </summary>
	protected Queue<ConnectionQueueTask> requests = new Queue<ConnectionQueueTask>();

	private string SessionId = string.Empty;
	
	/// <summary>
	/// ApiOK reads this key to decrypt response bodies, then replaces it with the key the response
	/// carried once that response has been processed.
	/// </summary>
	private string EncryptionKey = "YOUR_INITIAL_ENCRYPTION_KEY";
	
	// API URL定義
	public static readonly string BaseScheme = "https";
	public static string apiBaseURL = BaseScheme+"://app.game-server.example/app/api/";
	public const string DUMMY_RECEIPT = "{\n"
		+ "	\"signature\" = \"AqIZ4e+1GqZtgHKER/Cjm4H19sndjHne9dtR8ansdMA9Slph3rWGt5OoNvpv37aPVnBFDwSD30OsThkF61At1ke9tK9W1mXQWTo5U3sNAmO0F//1M2pIK9ZgpEsgfP+ibNdNThv2HSV7Sjic+TWdlIfYGzjyGPxT6B56nfg0g4X/AAADVzCCA1MwggI7oAMCAQICCBup4+PAhm/LMA0GCSqGSIb3DQEBBQUAMH8xCzAJBgNVBAYTAlVTMRMwEQYDVQQKDApBcHBsZSBJbmMuMSYwJAYDVQQLDB1BcHBsZSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEzMDEGA1UEAwwqQXBwbGUgaVR1bmVzIFN0b3JlIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MB4XDTE0MDYwNzAwMDIyMVoXDTE2MDUxODE4MzEzMFowZDEjMCEGA1UEAwwaUHVyY2hhc2VSZWNlaXB0Q2VydGlmaWNhdGUxGzAZBgNVBAsMEkFwcGxlIGlUdW5lcyBTdG9yZTETMBEGA1UECgwKQXBwbGUgSW5jLjELMAkGA1UEBhMCVVMwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAMmTEuLgjimLwRJxy1oEf0esUNDVEIe6wDsnnal14hNBt1v195X6n93YO7gi3orPSux9D554SkMp+Sayg84lTc362UtmYLpWnb34nqyGx9KBVTy5OGV4ljE1OwC+oTnRM+QLRCmeNxMbPZhS47T+eZtDEhVB9usk3+JM2Cogfwo7AgMBAAGjcjBwMB0GA1UdDgQWBBSJaEeNuq9Df6ZfN68Fe+I2u22ssDAMBgNVHRMBAf8EAjAAMB8GA1UdIwQYMBaAFDYd6OKdgtIBGLUyaw7XQwuRWEM6MA4GA1UdDwEB/wQEAwIHgDAQBgoqhkiG92NkBgUBBAIFADANBgkqhkiG9w0BAQUFAAOCAQEAeaJV2U51rxfcqAAe5C2/fEW8KUl4iO4lMuta7N6XzP1pZIz1NkkCtIIweyNj5URYHK+HjRKSU9RLguNl0nkfxqObiMckwRudKSq69NInrZyCD66R4K77nb9lMTABSSYlsKt8oNtlhgR/1kjSSRQcHktsDcSiQGKMdkSlp4AyXf7vnHPBe4yCwYV2PpSN04kboiJ3pBlxsGwV/ZlL26M2ueYHKYCuXhdqFwxVgm52h3oeJOOt/vY4EcQq7eqHm6m03Z9b7PRzYM2KGXHDmOMk7vDpeMVlLDPSGYz1+U3sDxJzebSpbaJmT7imzUKfggEY7xxf4czfH0yj5wNzSGTOvQ==\";\n"
		+ "	\"purchase-info\" = \"ewoJIm9yaWdpbmFsLXB1cmNoYXNlLWRhdGUtcHN0IiA9ICIyMDE1LTA4LTE3IDAzOjMwOjQyIEFtZXJpY2EvTG9zX0FuZ2VsZXMiOwoJInVuaXF1ZS1pZGVudGlmaWVyIiA9ICI2MmM3N2E1NzMwZGZiYjYyNWQ5OGNlMmYwN2ZmMmY1NjM1N2Y1YmZkIjsKCSJvcmlnaW5hbC10cmFuc2FjdGlvbi1pZCIgPSAiMTAwMDAwMDE2Nzg3NTg2MyI7CgkiYnZycyIgPSAiIzEzIjsKCSJ0cmFuc2FjdGlvbi1pZCIgPSAiMTAwMDAwMDE2Nzg3NTg2MyI7CgkicXVhbnRpdHkiID0gIjEiOwoJIm9yaWdpbmFsLXB1cmNoYXNlLWRhdGUtbXMiID0gIjE0Mzk4MDc0NDIzMzQiOwoJInVuaXF1ZS12ZW5kb3ItaWRlbnRpZmllciIgPSAiQjI5RjI3MzQtQkU2Ny00NjI4LTlEQzktODY2QUIyQTFCQ0Y1IjsKCSJwcm9kdWN0LWlkIiA9ICJqcC5jby5uZXh0bmluamEucG93LmRpYS50aWVyXzA1NiI7CgkiaXRlbS1pZCIgPSAiOTkzMTQxNDQ5IjsKCSJiaWQiID0gImpwLmNvLm5leHRuaW5qYS5wb3ciOwoJInB1cmNoYXNlLWRhdGUtbXMiID0gIjE0Mzk4MDc0NDIzMzQiOwoJInB1cmNoYXNlLWRhdGUiID0gIjIwMTUtMDgtMTcgMTA6MzA6NDIgRXRjL0dNVCI7CgkicHVyY2hhc2UtZGF0ZS1wc3QiID0gIjIwMTUtMDgtMTcgMDM6MzA6NDIgQW1lcmljYS9Mb3NfQW5nZWxlcyI7Cgkib3JpZ2luYWwtcHVyY2hhc2UtZGF0ZSIgPSAiMjAxNS0wOC0xNyAxMDozMDo0MiBFdGMvR01UIjsKfQ==\";\n"
		+ "	\"environment\" = \"Sandbox\";\n"
		+ "	\"pod\" = \"100\";\n"
		+ "	\"signing-status\" = \"0\";\n"
		+ "}";

	private static ApiConnector instance = null;
	
	public static ApiConnector Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// Builds a jar:file URL from Application.dataPath with the !/assets/ suffix, the form used to
	/// address files packed inside an Android APK.
	/// </summary>
	public string streamingAssetsPath {
		get {
			return "jar:file://" + Application.dataPath + "!/assets/";
		}
	}
	
	public string baseUrl {
		get {
			return apiBaseURL;
		}
	}

	public string GetEncryptionKey(){
		return EncryptionKey;
	}

	/// <summary>
	/// Null or empty values are ignored here and in SetSessionID, so a response without a key or
	/// session keeps the previous one in force.
	/// </summary>
	public void SetEncryptionKey(string encryption_key ){
		if( !string.IsNullOrEmpty(encryption_key) ){
			EncryptionKey = encryption_key;
		}
	}

	public void SetSessionID(string sessionid) {
		if ( !string.IsNullOrEmpty(sessionid) ) {
			SessionId = sessionid;
		}
	}

	public string GetSessionID() {
		return SessionId;
	}

	/// <summary>
	/// Unlike GetInstance, this parents a newly created host under _parent and does not call
	/// DontDestroyOnLoad. It does nothing when an instance already exists or _parent is null, and
	/// an existing object named by HostName is reused without being reparented.
	/// </summary>
	public static void Initialize(Transform _parent) {
		if (instance != null) {
			Debug.LogWarning( "インスタンスは既に生成されています" );
			return;
		}
		
		if (_parent == null) {
			Debug.LogWarning( "親オブジェクトが指定されていません" );
			return;
		}
		
		var go = GameObject.Find (HostName);
		if (go == null) {
			go = new GameObject (HostName);
			go.transform.parent = _parent.transform;
		}
		instance = go.GetComponent<ApiConnector>();
		if (instance == null) {
			instance = go.AddComponent <ApiConnector>();
		}
	}
	
	/// <summary>
	/// Creates the host on first use and marks it DontDestroyOnLoad so the queue survives scene
	/// loads; Instance returns null until this method or Initialize has run.
	/// </summary>
	public static ApiConnector GetInstance() {
		if (instance == null) {
			var go = GameObject.Find (HostName);
			if (go == null) {
				go = new GameObject (HostName);
				DontDestroyOnLoad(go);
			}
			instance = go.GetComponent<ApiConnector>();
			if (instance == null) {
				instance = go.AddComponent <ApiConnector>();
			}
		}
		return instance;
	}
	
	/// <summary>
	/// Destroying the host GameObject also discards the queued requests, and the next GetInstance
	/// builds a fresh host.
	/// </summary>
	public static void RemoveInstance() {
		if (instance != null) {
			Destroy(instance.gameObject);
			instance = null;
		}
	}
	
	/// <summary>
	/// In TransProccess nothing happens, so the running task blocks the queue until RequestComplete
	/// or Retry sets RequestWait again.
	/// </summary>
	protected void Update() {
		switch (status) {
		case Status.RequestWait:
			if (0 < requests.Count) {
				status = Status.TransProccess;
				ASyncTask.Run(requests.Peek() );
			}
			break;
		case Status.TransProccess:
			break;
		}
	}

	/// <summary>
	/// Binds to ApiConnector.Instance when constructed, so the connector must exist before a task
	/// is created. Carries the loading effect type that is handed from task to task along the
	/// queue.
	/// </summary>
	public class ConnectionQueueTask : ASyncTask {
		ConnectionEffectType connectionEffectType;
		public ConnectionQueueTask() : base( ApiConnector.Instance){
			connectionEffectType = ConnectionEffectType.Effect_loading;
		}
		public virtual bool ShowLoading{
			get{
				return true;
			}
		}
		public ConnectionEffectType GetConnectionEffectType(){
			return this.connectionEffectType;
		}
		public void SetConnectionEffectType( ConnectionEffectType type ){
			this.connectionEffectType = type;
		}
		/// <summary>
		/// RequestComplete calls this on the new head. If the finished task showed loading, its
		/// effect type is inherited. Example: the previous task used Effect_loading_indicator with
		/// ShowLoading true, so this task switches to the indicator.
		/// </summary>
		public virtual void OnNext(ConnectionQueueTask prev ){
			if( prev!=null ){
				ConnectionEffectType type = prev.GetConnectionEffectType();
				if( prev.ShowLoading ){
					SetConnectionEffectType(type);
				}
			}
		}
		/// <summary>
		/// Called only when the queue becomes empty, so the effect is hidden once after the last
		/// request and not between requests.
		/// </summary>
		public virtual void OnFinish(){
			if( ApiConnector.Instance.IsLoadingActive(GetConnectionEffectType()) ){
				ApiConnector.Instance.LoadingShow(false, GetConnectionEffectType());
			}
		}
	}
	/// <summary>
	/// ShowLoading and the effect type mirror the wrapped connection; OnNext writes an inherited
	/// type back into the connection because DoBackground reads it from there.
	/// </summary>
	private class ApiConnectionSync : ConnectionQueueTask {

		private ApiConnection connection;
		private ConnectTask task;
		
		public ApiConnectionSync(ApiConnection connection) {
			this.connection = connection;
			SetConnectionEffectType(connection.GetConnectionEffectType());
		}
		public override bool ShowLoading{
			get{
				return connection.ShowLoading;
			}
		}
		public override float Progress {
			get {
				float progress = 0.0f;
				if (this.task != null) {
					progress = task.Progress;
				}
				return progress;
			}

		}

	
		public override void OnNext( ConnectionQueueTask prev ){
			base.OnNext(prev);
			if( prev!=null ){
				var type = GetConnectionEffectType();
				connection.SetConnectionEffectType(type);
			}
		}
		/// <summary>
		/// Always ends by calling the connection's callback. ApiOK runs only on HTTP Ok; otherwise
		/// response stays null and the error carries the HTTP status and the HttpError text.
		/// </summary>
		protected override IEnumerator DoBackground() {
			var __this = ApiConnector.Instance;
			__this.LoadingShow( connection.ShowLoading, connection.GetConnectionEffectType());
			ApiRequest apiObject = connection.CreateApiParams();
			ApiName apiName = apiObject.GetApiName();
			HttpConnector.Method method = connection.GetMethod();
			
			//API名からこの接続が使うURLを取得します。
			string URL = __this.baseUrl + apiName.ToName();
			this.task = ConnectTask.Create(method, URL, apiObject );
			
			//通信実施
			yield return __this.StartCoroutine(this.task.Execute());
			
			ApiTask task = null;
			ResponseRoot response = null;
			ApiErrorInfo error = new ApiErrorInfo();
			if( this.task.HttpStatus == HttpConnector.Status.Ok  ){
				task = new ApiOK(__this, this.task.HttpResult , URL, apiObject );
				yield return __this.StartCoroutine(task.Execute());
				response = task.Response;
				error.SetError(task.GetError());
			}
			// This is set after ApiOK's error is copied in, so the transport status overrides the
			// one that copy brought.
			error.SetHttpStatus( this.task.HttpStatus );
			if( error.httpStatus != HttpConnector.Status.Ok ){
				error.SetErrorMessage(this.task.HttpError);
			}
			//各コネクションのコールバックを実行
			connection.ConnectionCallback(new ApiResultParam ( apiName, response, error, apiObject ) );
		}
	}


	
	public ConnectionQueueTask AddConnection(ApiConnection connection) {
		var task = new ApiConnectionSync(connection );
		requests.Enqueue( task );
		return task;
	}
	
	public void AddTask(ConnectionQueueTask task) {
		requests.Enqueue( task );
	}
	
	public int GetRequestCount() {
		return this.requests.Count;
	}
	
	/// <summary>
	/// Sets RequestWait without dequeuing, so the next Update runs the head task again; with an
	/// empty queue nothing changes.
	/// </summary>
	public void Retry() {
		if( 0 < requests.Count ){
			status = Status.RequestWait;
		}
	}

	public bool IsLoadingActive( ConnectionEffectType type ){
		return SingletonMonoBehaviour<ConnectionEffectManager>.Instance.IsConnectionEffectActive( type );
	}

	/// <summary>
	/// Returns without doing anything when no ConnectionEffectManager exists, or when the type is
	/// neither of the two loading effects.
	/// </summary>
	public void LoadingShow(bool isLoading, ConnectionEffectType type)
	{
		if(null == SingletonMonoBehaviour<ConnectionEffectManager>.Instance)
		{
			return;
		}
		
		switch(type) {
		case ConnectionEffectType.Effect_loading:
			SingletonMonoBehaviour<ConnectionEffectManager>.Instance.SelectConnectionEffectActiveSwitch(ConnectionEffectType.Effect_loading, isLoading);
			break;
		case ConnectionEffectType.Effect_loading_indicator:
			SingletonMonoBehaviour<ConnectionEffectManager>.Instance.SelectConnectionEffectActiveSwitch(ConnectionEffectType.Effect_loading_indicator, isLoading);
			break;
		}

	}

	/// <summary>
	/// Removes the finished head. The new head then inherits its effect type, or the finished task
	/// hides the effect if the queue is now empty. Status is reset last so that Update starts the
	/// next task.
	/// </summary>
	public void RequestComplete() {
		var prev = requests.Peek();
		requests.Dequeue();
		if( requests.Count > 0 ){
			//前のタスクが終了したというのを知らせる
			var next = requests.Peek();
			if( next!=null){
				next.OnNext(prev);
			}
		}else{
			prev.OnFinish();
		}
		status = Status.RequestWait;
	}
	
	public class PlatformType {
		public const int NONE = 0;
		public const int ANDROID = 1;
		public const int IOS = 2;
		public const int WEBGL = 3;
		public const int PC = 4;
	}
}
