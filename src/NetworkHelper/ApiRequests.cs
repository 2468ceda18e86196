/*
 * Defines the request objects sent to the game server and the shape of its replies. ApiRequest's
 * constructor fills the common header fields and an empty body. Each subclass builds its own body
 * dictionary for SetRequestParam, names its endpoint in GetApiName and, where the reply carries
 * data, overrides OnDone to build its nested Result. GenerateRequestData serializes the whole
 * request, while GetEncrypter in FirstCallApi and SecondCallApi serializes only Body and wraps it
 * in an AESEncrypter keyed from ApiConnector. Process parses the raw reply into a ResponseRoot.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using PEJson;
using PLMiniJSON;
using static Encryption;

namespace NetworkHelper
{
	/// <summary>
	/// The only request here derived from FirstCallApi; every other concrete request derives from
	/// SecondCallApi. Its body is an empty dictionary.
	/// </summary>
	public class GameInit : FirstCallApi
	{
		private ulong serialid;

		public GameInit()
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			SetRequestParam (body);
		}

		public override ApiName GetApiName()
		{
			return ApiName.gameInit;
		}

		public class Result : ResponseRoot.Result
		{
			public int rv;
			public int mv;
			/// <summary>
			/// mst stays a raw dictionary rather than a typed object, so callers read its keys
			/// themselves.
			/// </summary>
			public Dictionary<string, object> mst;
		}

		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}

	public static class ApiNameExtension
	{
		/// <summary>
		/// Returns the enum member's identifier, so ApiName.gameInit gives "gameInit"; renaming a
		/// member changes the string produced.
		/// </summary>
		public static string ToName(this ApiName _enum)
		{
			return _enum.ToString ();
		}
	}

	/// <summary>
	/// Top-level reply holding STATUS, message, the body, the server time under now and the
	/// maintenance block under mainte. Fields are bound by the JSON key in each attribute, not by
	/// the C# field name.
	/// </summary>
	public class ResponseRoot : PEJson.JsonBase
	{
		
		/// <summary>
		/// Empty base for every per-call Result class. ApiRequest.result is typed as this, so
		/// callers must cast GetResult() to the concrete nested Result to read its fields.
		/// </summary>
		public class Result : PEJson.JsonBase
		{
		}
		
		public class Body : PEJson.JsonBase
		{
			[JsonField("message", true, false)]
			public string message;

			[JsonField("session_id", true, false)]
			public string sessionId;

			[JsonName("encryption_key")]
			public string encryptionKey;

			/// <summary>
			/// Kept as an untyped object rather than a Result subclass.
			/// </summary>
			[JsonName("result")]
			public object result;

			/// <summary>
			/// Bound to the short key p and left as a raw dictionary.
			/// </summary>
			[JsonField("p", true, false)]
			public Dictionary<string, object> player;
		}
		
			
		public class Maintenance : PEJson.JsonBase
		{
			[JsonField("is_emergency", true, false)]
			public bool isEmergency;

			[JsonField("stime", true, false)]
			public System.DateTime sTime;

			[JsonField("etime", true, false)]
			public System.DateTime eTime;

			[JsonField("text_id", true, false)]
			public int textId;
		};
		
		[JsonName( "STATUS" )]
		public int status;
		
		[JsonName( "message" )]
		public string message;
		
		[JsonName( "body" )]
		public Body body;
		
		[JsonName( "now" )]
		public System.DateTime now;

		[JsonField( "mainte", true, false )]
		public Maintenance mainte;
		
	}

	/// <summary>
	/// Base for every request. Each public field is written under the key in its JsonName
	/// attribute, for example Language as l and MV as mv.
	/// </summary>
	public class ApiRequest : PEJson.JsonBase
	{
		[JsonName ("uuid")]			public string uuid;
		[JsonName ("session_id")]	public string SessionId;
		[JsonName ("platform_type")]public int PlatformType;
		[JsonName ("l")] 			public int Language;
		[JsonName ("mv")] 			public int MV;
		[JsonName ("rv")] 			public int RV;
		[JsonName ("cbv")] 			public string CBV;
		[JsonName ("body")]			public object Body;
		[JsonName ("device_name")]	public string device_name;
		[JsonName ("osv")]			public string osv;

		/// <summary>
		/// Set by Process from the raw reply string.
		/// </summary>
		protected ResponseRoot responseRoot;
		/// <summary>
		/// Set by OnDone; it stays null until OnDone runs.
		/// </summary>
		protected ResponseRoot.Result result;

		/// <summary>
		/// All header values are read once here, at construction, so a session id or version that
		/// changes afterwards is not reflected in a request already built. Body starts as an empty
		/// dictionary, so a subclass that never calls SetRequestParam still has a body.
		/// </summary>
		public ApiRequest()
		{
			UserAccountData accountData = PlayerData.Instance.GetUserAccount ();
			VersionInfo versionInfo = PlayerData.Instance.GetVersion ();
			uuid = accountData.GetUUID ();
			SessionId = ApiConnector.GetInstance ().GetSessionID ();
			PlatformType = PlayerData.Instance.GetPlatform ();
			Language = accountData.GetLanguage ();
			MV = versionInfo.GetMasterVersion ();
			RV = versionInfo.GetResourceVersion ();
			CBV = versionInfo.GetCbv ();
			device_name = SystemInfo.deviceModel;
			osv = SystemInfo.operatingSystem;
			Body = new Dictionary<string, object> ();
		}

		/// <summary>
		/// Subclasses override this to choose their endpoint; one that does not falls back to echo.
		/// </summary>
		public virtual ApiName GetApiName()
		{
			return ApiName.echo;
		}

		/// <summary>
		/// Serializes this whole object, header fields and Body together, under their JsonName
		/// keys.
		/// </summary>
		public virtual string GenerateRequestData ()
		{
			return JsonBaseImpl.ToEscapedJson (this, false);
		}

		/// <summary>
		/// The default builds the empty base Result, so subclasses whose replies carry fields
		/// override this with their own Result type.
		/// </summary>
		public virtual void OnDone (Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<ResponseRoot.Result> (result);
		}

		public virtual ResponseRoot.Result GetResult()
		{
			return this.result;
		}

		public virtual ResponseRoot GetResponseRoot ()
		{
			return this.responseRoot;
		}

		/// <summary>
		/// A null body is ignored, leaving whatever Body held before, which right after
		/// construction is the empty dictionary.
		/// </summary>
		protected void SetRequestParam(object body)
		{
			if (body == null){
				return;
			}
			
			this.Body = body;
		}

		/// <summary>
		/// Iterator method: its body runs only when the enumerator is first advanced, so
		/// responseRoot is set then, not when Process is called. It finishes in that single step.
		/// </summary>
		public virtual IEnumerator Process(string response)
		{
			responseRoot = JsonUtil.BuildFromString<ResponseRoot> (response);
			yield break;
		}

		/// <summary>
		/// The base returns null; FirstCallApi and SecondCallApi override it, and every concrete
		/// request in this file derives from one of them.
		/// </summary>
		public virtual Encrypter GetEncrypter()
		{
			return null;
		}
	}

	public class FirstCallApi : ApiRequest
	{
		public FirstCallApi()
		{
		}

		public override Encrypter GetEncrypter()
		{
			// Only Body is serialized here, not the header fields. The key is read from
			// ApiConnector.Instance at the moment this method is called.
			string srcString = PLMiniJSON.Json.Serialize(Body, false);
			return new AESEncrypter (srcString, ApiConnector.Instance.GetEncryptionKey());
		}
	}

	public class SecondCallApi : ApiRequest
	{
		public SecondCallApi()
		{
		}

		/// <summary>
		/// Identical to FirstCallApi.GetEncrypter; the two classes differ only in type.
		/// </summary>
		public override Encrypter GetEncrypter()
		{
			string srcString = PLMiniJSON.Json.Serialize(Body, false);
			return new AESEncrypter (srcString, ApiConnector.Instance.GetEncryptionKey());
		}
	}
	
	public class Echo : SecondCallApi
	{
		private int num;
		
		public Echo ()
		{
			// Fixed at 100, so this request's body is always num set to 100.
			this.num = 100;
			Dictionary<string, object> body = new Dictionary<string, object>();
			body.Add("num", num);
			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
			return ApiName.echo;
		}
	}

	// user/facebook/set
	public class FacebookSet : SecondCallApi
	{
		public FacebookSet(string f, int s, string t)
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			body.Add ("f", f);
			body.Add ("s", s);
			body.Add ("t", t);
			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
			return ApiName.facebookSet;
		}
	}

	public class QuestClearGet : SecondCallApi
	{
		public QuestClearGet(QuestType questType)
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			body.Add ("questType", (int)questType);
			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
			return ApiName.questClearGet;
		}
		
		/// <summary>
		/// Each request nests its own class named Result, declared with new. Inside the request
		/// class, JsonUtil.Build&lt;Result&gt; resolves to that nested class.
		/// </summary>
		public new class Result : ResponseRoot.Result
		{
			public int[] n;
			public int[] s;
			public int[] c;

			public Result()
			{
				// Each array starts with one element, 0, instead of null.
				n = new int[1];
				s = new int[1];
				c = new int[1];
			}
		}

		/// <summary>
		/// Stores a QuestClearGet.Result in the base-typed result field; readers of GetResult()
		/// must cast to reach n, s and c.
		/// </summary>
		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}
	
	public class QuestStart : SecondCallApi
	{
		public QuestStart(QuestType questType, int id, int t_state)
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			// The enum is cast to int so the body holds a number.
			body.Add ("questType", (int)questType);
			body.Add ("id", id);
			body.Add ("t_state", t_state);
			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
			return ApiName.questStart;
		}
		
		public new class Result : ResponseRoot.Result
		{
			/// <summary>
			/// QuestContinue and QuestResult both take a battle_id and send it under this same body
			/// key.
			/// </summary>
			public string battle_id;
			public api_json.drop_item[]		 stageDrop;
			public api_json.drop_item_enemy[]	enemyDrop;
		}

		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}

	public class QuestContinue : SecondCallApi
	{
		public QuestContinue(string battle_id)
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			body.Add ("battle_id", battle_id);
			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
			return ApiName.questContinue;
		}
	}

	// /quests/result
	public class QuestResult : SecondCallApi
	{
		public QuestResult(string battle_id, int result_state, ulong[] unique_id_list, int atk_damage, int d_enemys, int d_boss, int g_treasure, int v_skill, int s_unit)
		{
			// Nine values go into the body under keys matching the parameter names; unique_id_list
			// is added as the array itself.
			Dictionary<string, object> body = new Dictionary<string, object>();
			body.Add ("battle_id", battle_id);
			body.Add ("result_state", result_state);
			body.Add ("unique_id_list", unique_id_list);
			body.Add ("atk_damage", atk_damage);
			body.Add ("d_enemys", d_enemys);
			body.Add ("d_boss", d_boss);
			body.Add ("g_treasure", g_treasure);
			body.Add ("v_skill", v_skill);
			body.Add ("s_unit", s_unit);
			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
			return ApiName.questResult;
		}
		
		public new class Result : ResponseRoot.Result
		{
			public int overflow;
		}
		
		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}

	public class PvPEnter : SecondCallApi
	{
		public PvPEnter(string[] fid_list)
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			// The array is added as is. A null array becomes a null value, since Dictionary.Add
			// accepts null values.
			body.Add ("fid_list", fid_list);
			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
			return ApiName.pvpEnter;
		}

		public new class Result : ResponseRoot.Result
		{
			public int l;
			public api_json.pvp_player[] l_pl;
			public api_json.pvp_player[] f_pl;
			public api_json.pvp_player[] cl_pl;
			public int m;
			public int l_change_state;
			public DateTime s_time;
			public DateTime e_time;
			public int  p_score;
			public int  d_score;
			
		}

		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}

	public class PvPStart : SecondCallApi
	{
		public PvPStart()
		{
			// An empty body, the same as the default one set by the base constructor.
			Dictionary<string, object> body = new Dictionary<string, object>();

			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
			return ApiName.pvpStart;
		}
		
		public new class Result : ResponseRoot.Result
		{
			public user_json.summon[] e_summon;
			public user_json.vehicle e_vehicle;
			public user_json.teddy e_teddy;
			public string e_f_id;
		}
		
		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}

	public class PvPResult : SecondCallApi
	{
		public PvPResult(int is_win)
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			body.Add ("is_win", is_win);
			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
			return ApiName.pvpResult;
		}
	}

	// /menu/enter
	public class MenuEnter : SecondCallApi
	{
		public MenuEnter(int t_state)
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			body.Add ("t_state", t_state);
			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
			return ApiName.menuEnter;
		}
		
		public new class Result : ResponseRoot.Result
		{
			public int l;
			public int g;
			public int m;
			public int i;
		}
		
		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}

	// /unit/organize
	public class UnitOrganize : SecondCallApi
	{
		public UnitOrganize(UnitType unitType, QuestType questType, ulong[] i, int t_state)
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			// Both enums are cast to int; i is the array of ulong ids.
			body.Add ("unitType", (int)unitType);
			body.Add ("questType", (int)questType);
			body.Add ("i", i);
			body.Add ("t_state", t_state);
			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
			return ApiName.unitOrganize;
		}
	}

	// /shop/info
	public class ShopInfoGet : SecondCallApi
	{
		public ShopInfoGet()
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
			return ApiName.shopInfoGet;
		}
		
		public new class Result : ResponseRoot.Result
		{
			public Dictionary<string, int> rnd;
			public Dictionary<string, int> etc;
			public Dictionary<string, string> monthly;
			public int mag;
			public string limit;
		}
		
		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}

	// /shop/buy
	// ショップ掲載商品の購入を行う。
	public class ShopBuy : SecondCallApi
	{
		int shop_id;
		int shopitem_id;
		
		/// <summary>
		/// shop_id and shopitem_id are kept in fields as well as in the body; t_state goes only
		/// into the body.
		/// </summary>
		public ShopBuy(int shop_id, int shopitem_id, int t_state)
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			this.shop_id = shop_id;
			this.shopitem_id = shopitem_id;
			body.Add ("shop_id", shop_id);
			body.Add ("shopitem_id", shopitem_id);
			body.Add ("t_state", t_state);
			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
			return ApiName.shopBuy;
		}
		
		public new class Result : ResponseRoot.Result
		{
			public ulong[] s;
			public Dictionary<string, int> rnd;
			public Dictionary<string, int> etc;
			public int mag;
			public string limit;
		}
		
		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}

	/// <summary>
	/// 課金 /payment/pre
	/// </summary>
	public class PaymentPre : SecondCallApi
	{
		string product_id;
		int amount;
		string price;
		
		public PaymentPre(string product_id, int amount, string price)
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			this.product_id = product_id;
			this.amount = amount;
			this.price = price;
			// product_id and price are sent as strings and amount as an int, under keys matching
			// the parameter names.
			body.Add ("product_id", product_id);
			body.Add ("amount", amount);
			body.Add ("price", price);
			
			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
			return ApiName.paymentPre;
		}
		
		public new class Result : ResponseRoot.Result
		{
			public string request_id;
		}
		
		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}

	/// <summary>
	/// 課金 /payment/buy
	/// </summary>
	public class PaymentBuy : SecondCallApi
	{
		string receipt;
		string data;
		string signature;
		
		public PaymentBuy(string receipt, string data, string signature)
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			this.receipt = receipt;
			this.data = data;
			this.signature = signature;
			// All three strings are placed in the body unchanged.
			body.Add ("receipt", receipt);
			body.Add ("data", data);
			body.Add ("signature", signature);
			
			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
			return ApiName.paymentBuy;
		}
		
		public new class Result : ResponseRoot.Result
		{
			public Dictionary<string, string> monthly;
			public int mag;
			public string limit;
		}
		
		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}

	/// <summary>
	/// 召喚石のレベルアップ
	/// </summary>
	public class SummonLevelUp : SecondCallApi
	{
		ulong baseId;
		ulong[] materialIds;

		public SummonLevelUp(ulong baseId, ulong[] materialIds)
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			this.baseId = baseId;
			this.materialIds = materialIds;
			// materialIds goes into the body as an array, unlike the single materialId of
			// SummonRankUp and SummonLimitbreak.
			body.Add ("baseId", baseId);
			body.Add ("materialIds", materialIds);
			SetRequestParam (body);
		}

		/// <summary>
		/// apiのよばれるURL
		/// </summary>
		/// <returns>The API name.</returns>
		public override ApiName GetApiName ()
		{
			return ApiName.summonLevelUp;
		}

		/// <summary>
		/// サーバーから帰ってくるデータ
		/// </summary>
		public new class Result : ResponseRoot.Result
		{
		}

		/// <summary>
		/// サーバーから帰ってきたデータ
		/// </summary>
		/// <param name="result">Result.</param>
		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}

    /// <summary>
    /// 召喚石ランクアップ
    /// </summary>
    public class SummonRankUp : SecondCallApi
    {
        ulong baseId;
        ulong materialId;
        public SummonRankUp(ulong baseId, ulong materialId)
        {
            this.baseId = baseId;
            this.materialId = materialId;
            Dictionary<string, object> body = new Dictionary<string, object>();
            // The key names match SummonLimitbreak's body exactly; the two requests are told apart
            // only by GetApiName.
            body.Add("baseId", baseId);
            body.Add("materialId", materialId);
            SetRequestParam (body);
        }

        /// <summary>
        /// URL
        /// </summary>
        /// <returns>The API name.</returns>
        public override ApiName GetApiName ()
        {
            return ApiName.summonRankUp;
        }

        /// <summary>
        /// サーバーから帰ってくるデータ
        /// </summary>
        public new class Result : ResponseRoot.Result
        {

        }

        /// <summary>
        /// サーバーから帰ってきたデータ
        /// </summary>
        /// <param name="result">Result.</param>
        public override void OnDone(Dictionary<string, object> result)
        {
            this.result = JsonUtil.Build<Result> (result);
        }
    }

    /// <summary>
    /// なりふりランクアップ
    /// </summary>
    public class SummonLimitbreak : SecondCallApi
    {
        ulong baseId;
        ulong materialId;
        public SummonLimitbreak(ulong baseId, ulong materialId)
        {
            this.baseId = baseId;
            this.materialId = materialId;
            Dictionary<string, object> body = new Dictionary<string, object>();
            // Same body as SummonRankUp; only the endpoint returned by GetApiName differs.
            body.Add("baseId", baseId);
            body.Add("materialId", materialId);
            SetRequestParam (body);
        }

        /// <summary>
        /// URL
        /// </summary>
        /// <returns>The API name.</returns>
        public override ApiName GetApiName ()
        {
            return ApiName.summonLimitbreak;
        }

        /// <summary>
        /// サーバーから帰ってくるデータ
        /// </summary>
        public new class Result : ResponseRoot.Result
        {

        }

        /// <summary>
        /// サーバーから帰ってきたデータ
        /// </summary>
        /// <param name="result">Result.</param>
        public override void OnDone(Dictionary<string, object> result)
        {
            this.result = JsonUtil.Build<Result> (result);
        }
    }

	/// <summary>
	/// 実績のロード
	/// </summary>
	public class AchievementGet : SecondCallApi
	{
		public AchievementGet()
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			SetRequestParam (body);
		}

		public override ApiName GetApiName ()
		{
			return ApiName.achievementGet;
		}

		public new class Result : ResponseRoot.Result
		{
			/// <summary>
			/// The reply's a field holds api_json.achievement_data entries.
			/// </summary>
			public api_json.achievement_data[] a;
		}

		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}

	public class PresentListGet : SecondCallApi{
		//コンストラクタ
		public PresentListGet(){
			Dictionary<string, object> body = new Dictionary<string, object>();
			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
			return ApiName.presentListGet;
		}
		
		public new class Result : ResponseRoot.Result
		{
			//レスポンス
			public api_json.present_data[] present;
		}
		
		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}

	/// <summary>
	/// friends/listGetで使われている。
	/// </summary>
	public class FriendListGet : SecondCallApi{
		//コンストラクタ
		public FriendListGet(string[] fid_list){
			Dictionary<string, object> body = new Dictionary<string, object>();
			// The fid_list array is placed in the body as is, under the same key PvPEnter uses.
			body.Add ("fid_list", fid_list);
			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
            return ApiName.friendListGet;
		}
		
		public new class Result : ResponseRoot.Result
		{
			//レスポンス
			public api_json.friend_data[] friends;
		}
		
		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}

	/// <summary>
	/// presents/send
	/// </summary>
	public class PresentSend : SecondCallApi{
		private int[] i;

		public PresentSend(int[] i){
			Dictionary<string, object> body = new Dictionary<string, object>();
			this.i = i;
			// Both present calls send their id array under the key i; PresentReceive's reply also
			// carries g and n.
			body.Add ("i", i);
			SetRequestParam (body);
		}

		public override ApiName GetApiName ()
		{
            return ApiName.presentSend;
		}
		
		public new class Result : ResponseRoot.Result
		{
		}
		
		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}

	public class NotificationGet : SecondCallApi{

		public NotificationGet(){
            // An empty body; the reply's g and m fields are read through the cast Result.
            Dictionary<string, object> body = new Dictionary<string, object>();
            SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
            return ApiName.notificationGet;
		}
		
		public new class Result : ResponseRoot.Result
		{
            public int g;
            public int m;
		}
		
		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}
	
	/// <summary>
	/// presents/Receive
	/// </summary>
	public class PresentReceive : SecondCallApi{
		private int[] i;

		public PresentReceive(int[] i){
            Dictionary<string, object> body = new Dictionary<string, object>();
            this.i = i;
            body.Add ("i", i);
            SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
            return ApiName.presentReceive;
		}
		
		public new class Result : ResponseRoot.Result
		{
            public int g;
            public int n;
		}
		
		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}

	/// <summary>
	/// achievement/receive
	/// </summary>
	public class AchievementReceive : SecondCallApi{
		private int i;
		
		public AchievementReceive(int i){
			Dictionary<string, object> body = new Dictionary<string, object>();
			this.i = i;
			// Same key i as the present calls, but a single int here rather than an array.
			body.Add ("i", i);
			SetRequestParam (body);
		}
		
		public override ApiName GetApiName ()
		{
            return ApiName.achievementReceive;
		}
		
		public new class Result : ResponseRoot.Result
		{

		}
		
		public override void OnDone(Dictionary<string, object> result)
		{
			this.result = JsonUtil.Build<Result> (result);
		}
	}
}
