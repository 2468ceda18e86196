/*
 * Performs the HTTP exchange for a queued request and applies the response to game state.
 * ConnectTask.Create picks a GET or POST task, which polls until the HTTP callback fires. On Ok,
 * ApiOK checks the envelope's STATUS, decrypts the body when encryption is on, lets the ApiRequest
 * parse it, loads master data for gameInit and pushes player, item, tutorial, badge and flag data
 * into PlayerData. ApiErrorInfo gathers failures from each stage. The new session id and key reach
 * ApiConnector only after the whole response is handled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PLMiniJSON;
using PEJson;

namespace NetworkHelper
{
	public class ApiErrorInfo {
		public HttpConnector.Status httpStatus;
		public string message;
		public int errorCode;

		public ApiErrorInfo() {
			errorCode = 0;
			message = string.Empty;
			httpStatus = HttpConnector.Status.Ok;
		}

		public string GetErrorMessage() { return message; }
		public int GetErrorCode() { return errorCode; }

		public void SetError(int code, string msg) {
			errorCode = code;
			message = msg;
		}
		/// <summary>
		/// Copies all three fields, httpStatus included.
		/// </summary>
		public void SetError(ApiErrorInfo error ){
			errorCode = error.errorCode;
			message = error.message;
			httpStatus = error.httpStatus;

		}

		public void SetErrorCode( int errorCode ){
			this.errorCode = errorCode;
		}

		public void SetErrorMessage( string msg ){
			this.message = msg;
		}

		public void SetHttpStatus( HttpConnector.Status httpStatus ){
			this.httpStatus = httpStatus;
		}

		/// <summary>
		/// Success needs all three defaults: code 0, an empty message and status Ok. So a response
		/// with STATUS 0 but a non-empty body message still counts as an error.
		/// </summary>
		public bool IsSuccess(){
			if( this.errorCode != 0 ){
				return false;
			}
			if( !string.IsNullOrEmpty(message) ){
				return false;
			}
			if(this.httpStatus != HttpConnector.Status.Ok ){
				return false;
			}
			return true;
		}
		public bool IsError(){
			return !IsSuccess();
		}
	}

	/// <summary>
	/// Holds the parsed response and the error for one handling step, and starts coroutines on the
	/// given MonoBehaviour because the task itself is not a component.
	/// </summary>
	public class ApiTask {
		MonoBehaviour monoBehaviour;
		protected ResponseRoot response;
		ApiErrorInfo error;

		public ApiTask(MonoBehaviour monoBehaviour) {
			this.monoBehaviour = monoBehaviour;
			error = new ApiErrorInfo();
			response = null;
		}
		/// <summary>
		/// -1 means no envelope was parsed; otherwise this is the server's STATUS, where ApiOK
		/// treats 0 as success.
		/// </summary>
		public int statusCode{
			get{
				int code = -1;
				if( response != null ){
					code = response.status;
				}
				return code;
			}
		}
		public ResponseRoot Response{
			get{
				return response;
			}
		}

		public ApiErrorInfo GetError() {
			return error;
		}

		public Coroutine StartCoroutine(IEnumerator routine) {
			return monoBehaviour.StartCoroutine(routine);
		}

		public virtual IEnumerator Execute() {
			yield break;
		}

		public void SetError(int code, string msg) {
			error.SetError(code,msg);
		}
		public void SetErrorMessage( string msg ){
			error.SetErrorMessage(msg);
		}

		public void SetErrorCode( int errorCode ){
			error.SetErrorCode(errorCode);
		}
	}


	public class ApiOK : ApiTask {
		/// <summary>
		/// Used when the response text does not parse as a JSON object.
		/// </summary>
		public const int ERR_0001 = -9999;
		public const int ERR_0002 = -9998;
		private string url;
		private string result;
		private List<Json> responseJsons = new List<Json>();
		private ApiRequest apiObject;

		public ApiOK(MonoBehaviour monoBehaviour, string result, string url, ApiRequest apiObject ) : base(monoBehaviour) {
			this.result = result;
			this.url = url;
			this.apiObject = apiObject;
		}
		/// <summary>
		/// Reads only the plain envelope fields, so it works before decryption. Returns null when
		/// the text is not a JSON object, and missing keys keep their ResponseRoot defaults.
		/// int.Parse and DateTime.Parse throw on malformed STATUS or now values.
		/// </summary>
		private ResponseRoot GetErrorResponse( string res ){
			var dic = Json.Deserialize( res ) as Dictionary<string, object>;
			ResponseRoot result = null;
			if( dic != null ){
				result = new ResponseRoot();
				if( dic.ContainsKey ("STATUS")){
					result.status = int.Parse(dic["STATUS"].ToString());
				}
				if( dic.ContainsKey ("message")){
					result.message = dic["message"].ToString();
				}
				if( dic.ContainsKey ("now")){
					result.now = DateTime.Parse(dic["now"].ToString());
				}
		
				if( dic.ContainsKey ("mainte")){
					result.mainte = JsonUtil.BuildFromString<ResponseRoot.Maintenance >(dic["mainte"].ToString());
				}
			}


			return result;
		}

		/// <summary>
		/// With encryption on, body holds an AES string that is decrypted with the current key. The
		/// decrypted JSON replaces it as a dictionary and the envelope is serialized again, so
		/// apiObject.Process sees the same shape either way.
		/// </summary>
		private string Decrypt( string EncryptionKey, string res ){
			string resultJson = string.Empty;
			//暗号化が無効ならそのまま返す
			if( PlayerData.Instance.EncryptionEnable () ){
				var dic  = Json.Deserialize( res ) as Dictionary<string,object>;
				string encText = dic["body"].ToString ();
				if( encText != null ){
					var body = Encryption.DecryptAES(encText, EncryptionKey);
					dic["body"] = Json.Deserialize(body) as Dictionary<string, object>;//bodyを復号化してセットする
					resultJson = JsonUtil.HashToString(dic);
				}else{
					Debug.LogError ("暗号化されてるのにBodyの型がstringになっていない");
				}
			}else{
				resultJson = res;
			}

			return resultJson;
		}

		/// <summary>
		/// A missing mv counts as the local version, so the local copy is tried. Example: server mv
		/// 12 and local 11 means the local load is skipped, mst is loaded and then saved as version
		/// 12. The final loop waits one frame at a time until the manager reports that it is
		/// loaded.
		/// </summary>
		private IEnumerator MasterDataLoad(Dictionary<string, object> dic){
			int mv = 0;
			Dictionary<string, object> mst = null;
			if( dic.ContainsKey ("mv") ){
				mv= Convert.ToInt32(dic["mv"]);
			}
			if( dic.ContainsKey ("mst") ){
				mst = dic["mst"] as Dictionary<string, object>;
			}
			Debug.Log("Master Version : "+mv);
			Debug.Log("Master Data : "+mst);
			
			//マスターバージョンがなければmasterversionを読む
			if( mv==0 ){
				mv = PlayerData.Instance.GetVersion().GetMasterVersion();
			}
			
			//サーバから取得したバージョンとローカルに保存されているマスターのバージョンが一致したら
			if( mv == PlayerData.Instance.GetVersion().GetMasterVersion() ){
				//ローカルに保存されているマスターを読み込む
				yield return StartCoroutine( MasterDataManager.Load() );
			}
			//ロードできなかったらCDNから持ってこないといけないのでCDNから持ってくる（CDNから持ってきたものはサーバーが作った独自のデータが乗っていないのでサーバーのを採用する）
			if( !PlayerData.Instance.GetMasterDataManager().IsLoaded){
				if( mst != null ){
					Debug.Log("Master Data Count : "+mst.Count);
					yield return StartCoroutine( PlayerData.Instance.GetMasterDataManager().MasterDataLoad(mst));
					MasterDataManager.Save(mv);//最後にセーブしておく
				}
			}
			while( !PlayerData.Instance.GetMasterDataManager().IsLoaded ){
				yield return null;
			}
		}

		/// <summary>
		/// Stops early with an error when the envelope cannot be parsed or STATUS is non-zero, so
		/// PlayerData changes only after both checks pass.
		/// </summary>
		public override IEnumerator Execute() {
			Debug.Log ("Api Result\nURL = " + url + "\nTIME = " + DateTime.Now.ToString () + "\nJson\n" + result);
			this.response = GetErrorResponse( result );
			if( response == null ){
				SetError(ERR_0001, "サーバからのレスポンスが不明");
				// The raw text replaces the fixed message so the caller sees what the server
				// actually sent.
				if( !string.IsNullOrEmpty(result)){
					SetErrorMessage(result);
				}
				yield break;
			}
			if( this.statusCode != 0 ){
				SetErrorCode(response.status);
				if( !string.IsNullOrEmpty( response.message )){
					SetErrorMessage(response.message);
				}
				yield break;
			}

			// Decrypts with the key from the previous response; the key in this response is
			// applied only at the end.
			string EncryptionKey = ApiConnector.Instance.GetEncryptionKey();
			string resultJson = Decrypt(  EncryptionKey ,result );

			if( PlayerData.Instance.EncryptionEnable () ){
				Debug.Log("Api Result(Decrypted)\nURL = "+url+"\nTIME = "+DateTime.Now.ToString ()+"\nJson\n"+resultJson);
			}
			yield return StartCoroutine(apiObject.Process( resultJson ) );
			this.response = apiObject.GetResponseRoot();

			var resultDictionary =  this.response.body.result as Dictionary<string, object> ;
			if( !string.IsNullOrEmpty( this.response.body.message )){
				SetErrorMessage(this.response.body.message);
			}
			
			string SessionId = this.response.body.sessionId;
			
			// Captured here but stored on ApiConnector only after OnDone, so the old key stays in
			// force while this response is processed.
			EncryptionKey = this.response.body.encryptionKey;

			//ゲームイニットの時だけマスターを読み込む
			if( apiObject.GetApiName () == ApiName.gameInit ){
				yield return StartCoroutine (MasterDataLoad(resultDictionary));
			}
			

			if( resultDictionary.ContainsKey ("p") ){
				this.response.body.player = resultDictionary["p"] as Dictionary<string, object>;
				//プレイヤーデータを更新する。
				PlayerData.Instance.UpdatePlayer( this.response.body.player );
			}
			
			if( resultDictionary.ContainsKey ("items") ){
				PlayerData.Instance.UpdateItems( resultDictionary["items"] as Dictionary<string, object> );
			}
			
			// When parsing fails, tmp is 0, so the tutorial state is still updated, with 0.
			if( resultDictionary.ContainsKey ("t_state") ){
				int tmp = 0;
				if( ! int.TryParse(resultDictionary["t_state"].ToString (), out tmp) ){
					Debug.LogError ("t_stateのパースに失敗。型が正しいかチェックして下さい。");
				}
				PlayerData.Instance.UpdateTutorialState( tmp );
			}
			
			if( resultDictionary.ContainsKey ("badge") ){
				PlayerData.Instance.UpdateNotification( resultDictionary["badge"] as Dictionary<string, object> );
			}

			if( resultDictionary.ContainsKey ("flags") ){
				PlayerData.Instance.UpdateFlags( resultDictionary["flags"] as Dictionary<string, object> );
			}
			
			//各クラスにおける結果を渡す。
			this.apiObject.OnDone(resultDictionary);
			// The setters ignore empty values, so a response missing either field keeps the
			// previous one.
			ApiConnector.Instance.SetEncryptionKey(EncryptionKey);
			ApiConnector.Instance.SetSessionID ( SessionId );

			yield break;	
			
		}
	}

	/// <summary>
	/// Shared state for one HTTP exchange: the callback fills the status, the body (only on Ok) and
	/// the error, and httpDone ends the polling loop in Execute.
	/// </summary>
	public class ConnectTask {
		protected string url;
		protected string httpResult;
		protected HttpConnector.Status httpStatus;
		protected string httpError;
		protected bool httpDone;

		public ConnectTask( string url ) {
			this.url = url;
			httpResult = string.Empty;
			httpStatus = HttpConnector.Status.Unknown;
			httpError = string.Empty;
			httpDone = false;
		}

		public HttpConnector.Status HttpStatus { 
			get {
				return httpStatus;
			}
		}

		public string HttpResult { 
			get {
				return this.httpResult;
			}
		}

		public string HttpError { 
			get {
				return this.httpError;
			}
		}
		public virtual float Progress{
			get{
				return 0.0f;
			}
		}
		public virtual IEnumerator Execute() {
			yield break;	
		}
		
		/// <summary>
		/// Returns null for any method other than Get and Post.
		/// </summary>
		public static ConnectTask Create(HttpConnector.Method method, string URL, ApiRequest apiObject ){
			switch( method ){
			case HttpConnector.Method.Get:
				return new ConnectGETTask(URL);
			case HttpConnector.Method.Post:
				return new ConnectPOSTTask(URL, apiObject );
			}
			return null;
		}
	}

	public class ConnectGETTask : ConnectTask {		
		public ConnectGETTask( string url  ) : base(url){
		}

		public override IEnumerator Execute() {

			HttpConnector http = HttpConnector.GetInstance();

			HttpConnector.Callback cb = ( (HttpConnector.Status status, WWW www) => {
				this.httpStatus  =  status;
				if( status == HttpConnector.Status.Ok ){
					this.httpResult = www.text;
				}
				if( ! string.IsNullOrEmpty (www.error )){
					this.httpError = www.error;
				}
				this.httpDone = true;
			});
			
			Debug.Log ("Api Request\nURL = " + url + "\nTIME = " + DateTime.Now.ToString ());
			http.Get( url, cb, HttpConnector.Asset.Type.Bytes );
			// Polls every 0.1 s, not every frame, until the callback sets httpDone.
			do {
				yield return new WaitForSeconds (0.1f);
			} while (!httpDone );

			yield break;
		}

	}

	public class ConnectPOSTTask : ConnectTask {
		private ApiRequest apiObject;
		private HttpConnector.Request request;
		public ConnectPOSTTask( string url, ApiRequest apiObject ) : base(url){
			this.apiObject = apiObject;
		}
		
		public override float Progress{
			get{
				float progress=0.0f;
				if( request != null ){
					progress = request.Progress;
				}
				return progress;
			}
		}
		
		/// <summary>
		/// With encryption on, the request's Body is replaced by the encrypter's string before the
		/// whole request object is serialized.
		/// </summary>
		private string Encrypt( ApiRequest api, ApiName apiName ){
			if( PlayerData.Instance.EncryptionEnable () ){
				api.Body = apiObject.GetEncrypter().GetString();
			}
			return JsonBaseImpl.ToEscapedJson(api, false);
		}
		
		public override IEnumerator Execute() {
			
			HttpConnector http = HttpConnector.GetInstance();
			
			HttpConnector.Callback cb = ( (HttpConnector.Status status, WWW www) => {
				this.httpStatus  =  status;
				if( status == HttpConnector.Status.Ok ){
					this.httpResult = www.text;
				}
				if( ! string.IsNullOrEmpty (www.error)){
					this.httpError = www.error;
				}
				this.httpDone = true;
			});
			
			//引数を作成
			ApiName apiName = this.apiObject.GetApiName ();
			// Logged before Encrypt runs, so this log shows the plain request.
			Debug.Log ("Api Request ApiName:" + apiName + "\nURL = " + url + "\nTIME = " + DateTime.Now.ToString () + "\nJson\n" + JsonBaseImpl.ToEscapedJson(apiObject, false));

			string reqData = Encrypt(this.apiObject, apiName );

			Dictionary<string, string> header = new Dictionary<string, string>();
			header.Add("Content-Type", "application/json; charset=UTF-8");
			if( PlayerData.Instance.EncryptionEnable () ){
				Debug.Log ("Api Request ApiName:" + apiName + "(Encrypted)\nURL = " + url + "\nTIME = " + DateTime.Now.ToString () + "\nJson\n" + reqData);
			}
			byte [] bytes = System.Text.Encoding.Default.GetBytes (reqData);
			
			this.request = http.Post( url, bytes, header , cb, HttpConnector.Asset.Type.Bytes );
			
			do {
				yield return new WaitForSeconds (0.1f);
			} while (!httpDone );
			
			// Only logs; the caller learns of the failure through HttpStatus and HttpError.
			if( this.HttpStatus != HttpConnector.Status.Ok ){
				Debug.LogError ("Connection Error!! : HTTPStatus=" + this.HttpStatus.ToString () + " ErrorMessage=" + this.httpError );
			}
			
			yield break;
		}
	}
}
