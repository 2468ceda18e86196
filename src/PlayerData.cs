/*
 * Holds the signed-in player's state in memory and routes server responses into it. PlayerData is
 * a lazily created singleton that owns one account, Player, unit manager, item store, version,
 * config, temporary quest selection and master data manager, plus tutorial flags and notification
 * counts. Server dictionaries arrive through UpdatePlayer, UpdateItems, UpdateFlags and
 * UpdateNotification, and each part picks out the keys it knows. Account and version data are
 * written as JSON strings to PlayerPrefs under the key constants. Unit parsing reads the master
 * unit table back through PlayerData.Instance, so master data must be set first. The file also has
 * an on-screen memory readout and an ad display toggle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PEJson;

/// <summary>
/// Fields are private and read through getters; Update hands the payload and this instance to
/// PlayerUpdateUtil, then parses dates, the Facebook id, stage data and unlock flags itself.
/// </summary>
public class Player : JsonBase
{
	//ここから先はPlayerData.cs内のPlayerクラスより移動したメンバ変数。
	uint		user_id;			//ユーザID

	string facebook_id;				//Facebook Login

	int		facebook_login;		//Facebook認証フラグ

	string		name;				//ユーザ名

	int			stamina;		//スタミナ	

	int			stamina_max;		//スタミナの最大値

	System.DateTime	stamina_time;		//最終回復時刻
	
	float		bgm_volume;			//BGM音量

	float		se_volume;			//SE音量

	int			defense_score;		//本日のディフェンスバトルのスコア

	int[]		week_defense_score;		//直近1週間のディフェンススコア

	int			pvp_score;			//チャンピオントーナメントの総合ポイント

	int			pvp_league;			//チャンピオントーナメントのリーグ

	int			pvp_rank;		//チャンピオントーナメントのランク

	int			pvp_stamina;		//チャンピオントーナメントのスタミナ

	int			pvp_stamina_max;	//チャンピオントーナメントのスタミナの最大値

	System.DateTime	login_day;		//最終ログイン日時

	int			login_num;		//ログイン日数

	Dictionary<QuestType, api_json.stage_info> quest_stage_info;//クエストごとのステージ情報

	int 		gold;				//ゴールドの所持数

	int 		gem;				//ジェムの所持数

	int 		friend_point;		//付き合いポイントの所持数

	int 		champion_point;		//チャンピオンポイントの所持数

	int 		defense_point;		//ディフェンスポイントの所持数

	int			summon_limit;		//召喚できる数の上限

	api_json.unlock_data	unlock_flags;	//解禁情報

	int login_bonus_day;

	//ここから先はPlayerData.cs内のPlayerクラスへ残存したメンバ変数。
	int local_stamina;									// ローカル用のスタミナ

	//時間とDictionaryのID相互変換用
	static Dictionary<string,int>	os;

	static Dictionary<string,int>	ot;

//ここから先はPlayerData.cs内のPlayerクラスより移動したメソッド
	public int GetLocalStamina() { return local_stamina; }

	public void SetLocalStamina(int value) { local_stamina = value; }

	public int GetLoginBonusDay() { return login_bonus_day; }
	public void SetLoginBonusDay(int value) { login_bonus_day = value; }

	/// <summary>
	/// ゲーム内ジェム所持数を取得。
	/// </summary>
	public int GetHaveGem(){
		return gem;
	}

	/// <summary>
	/// ゲーム内ゴールド所持数を取得。
	/// </summary>
	public int GetHaveGold(){
		return gold;
	}

	/// <summary>
	/// 友情ポイントの所持数を取得する。
	/// </summary>
	/// <returns></returns>
	public int GetFriendPoint()
	{
		return friend_point;
	}

	/// <summary>
	/// ディフェンスポイントの所持数を取得する。
	/// </summary>
	/// <returns></returns>
	public int GetDefensePoint()
	{
		return defense_point;
	}

	/// <summary>
	/// チャンピヨンポイントの所持数を取得する。
	/// </summary>
	/// <returns></returns>
	public int GetChampionPoint()
	{
		return champion_point;
	}

	/// <summary>
	/// 召喚できる数の上限を取得する。
	/// </summary>
	/// <returns></returns>
	public int GetSummonLimit()
	{
		return summon_limit;
	}

	//FacebookID

	public string GetFacebookId() {
		return facebook_id;
	}

	public void SetFacebookId(string id) {
		facebook_id = id;
	}
	//PvP
	public int GetPvPScore() {
		return pvp_score;
	}

	public int GetPvPRank() {
		return pvp_rank;
	}

	public int GetPvPLeague() {
		return pvp_league;
	}


	//解禁
	public api_json.unlock_data GetUnlockData() { return unlock_flags; }


	/// <summary>
	/// Applies a partial server payload: each block runs only when its key is present, so fields
	/// absent from p keep their previous values. stage_info and unlock_flags are rebuilt from
	/// scratch when present, so a payload carrying them must list every quest and flag that should
	/// remain.
	/// </summary>
	public void Update(Dictionary<string,object> p)
	{
		// player本体の更新
		PlayerUpdateUtil.Update (p, this);

		// 時刻更新
		if (p.ContainsKey("stamina_time")) {
			// DateTime.Parse throws FormatException on a string it cannot read as a date, which
			// stops the rest of Update while the PlayerUpdateUtil changes above stay applied.
			stamina_time = DateTime.Parse(p["stamina_time"].ToString());
		}
		if (p.ContainsKey("login_day")) {
			login_day = DateTime.Parse(p["login_day"].ToString());
		}

		if (p.ContainsKey("facebook_id")) {
			facebook_id = p["facebook_id"].ToString();
		}

		// クエストの状態を更新
		if (p.ContainsKey("stage_info")) {
			// クエストが開放されているかどうかを更新
			Dictionary<string,object> stage_info = (p["stage_info"] as Dictionary<string,object>);
			// A new dictionary replaces the old one, so quest types missing from this payload
			// disappear and GetStageInfoByQuestType then throws for them.
			quest_stage_info = new Dictionary<QuestType, api_json.stage_info>();

			// Jsonのキー情報とEnumの変換を行うテーブルを用意。
			Dictionary<string,QuestType> dic = new Dictionary<string, QuestType>{
				{ "challenge", QuestType.ChallengerOfTower },
				{ "quest", QuestType.NormalQuest },
				{ "advent", QuestType.Advent },
				{ "defensive", QuestType.DefensiveBattle }
			};

			// Each outer key must be one of the four names in the table; any other key makes
			// dic[item.Key] below throw KeyNotFoundException, after the entries before it were
			// already added.
			foreach (KeyValuePair<string,object> item in stage_info) {
				api_json.stage_info info = new api_json.stage_info();
				Dictionary<string,object> l = (item.Value as Dictionary<string,object>);
				// Each inner entry is a list of numbers assigned to n, s or c; the numbers are
				// parsed from their string form, so a long 3 and a string "3" both give 3, while
				// entries under other keys are parsed and then dropped.
				foreach (KeyValuePair<string,object> pair in l) {
					List<object> uList = (pair.Value as List<object>);
					int[] unlockKeys = new int[uList.Count];
					for (int i = 0; i < uList.Count; i++)
					{
						unlockKeys[i] = int.Parse (uList[i].ToString());
					}
					switch (pair.Key) {
						case "n": {
								info.n = new int[unlockKeys.Length];
								info.n = unlockKeys;
							}
							break;
						case "s": {
								info.s = new int[unlockKeys.Length];
								info.s = unlockKeys;
							}
							break;
						case "c": {
								info.c = new int[unlockKeys.Length];
								info.c = unlockKeys;
							}
							break;
					}
				}
				// Add would throw ArgumentException if two outer keys mapped to the same quest
				// type; the four names in the table map to four different types.
				quest_stage_info.Add(dic[item.Key], info);
			}
		}
		// 解禁の更新
		if (p.ContainsKey ("unlock_flags")) {
			Dictionary<string,object> dic = (p["unlock_flags"] as Dictionary<string,object>);
			// A fresh unlock_data is created each time, so flags not named in the payload fall
			// back to the type's defaults instead of keeping earlier values.
			unlock_flags = new api_json.unlock_data();

			foreach (KeyValuePair<string,object> item in dic) {
				// The value is parsed before the key is checked, so even a key that the switch
				// ignores must carry an integer or int.Parse throws.
				int bit = int.Parse (item.Value.ToString());
				switch (item.Key) {
					case "levelupfusion": {
						unlock_flags.levelupfusion = bit;
						}
						break;
					case "challenge":{
						unlock_flags.challenge = bit;
						}break;
					case "advent":{
						unlock_flags.advent = bit;
						}break;
					case "defensive":{
						unlock_flags.defensive = bit;
						}break;
					case "pvp":{
						unlock_flags.pvp = bit;
						}break;
					case "rankupfusion":{
						unlock_flags.rankupfusion = bit;
						}break;
					case "limitbreak":{
						unlock_flags.limitbreak = bit;
						}break;
					default:
						break;
				}
			}
		}
	}

	/// <summary>
	/// ログイン日付を取得する
	/// </summary>
	/// <returns>ログイン日付</returns>
	public System.DateTime GetLoginDay()
	{
		return login_day;
	}

	/// <summary>
	/// ユーザーIDを取得する
	/// </summary>
	/// <returns>ユーザーID</returns>
	public uint GetUserId()
	{
		return user_id;
	}

	/// <summary>
	/// PVPで使用される残りスタミナを取得する
	/// </summary>
	/// <returns>残りスタミナ</returns>
	public int GetPvpStamina()
	{
		return pvp_stamina;
	}

	/// <summary>
	/// PVPで使用される最大スタミナを取得する
	/// </summary>
	/// <returns>最大スタミナ</returns>
	public int GetPvpMaxStamina()
	{
		return pvp_stamina_max;
	}

	/// <summary>
	/// 現在のスタミナを取得する
	/// </summary>
	/// <returns>現在のスタミナ</returns>
	public int GetStamina()
	{
		return stamina;
	}

	/// <summary>
	/// プレイヤーの最大スタミナ
	/// </summary>
	/// <returns>最大スタミナ値</returns>
	public int GetMaxStamina()
	{
		return stamina_max;
	}

	/// <summary>
	/// スタミナの最終回復時刻
	/// </summary>
	/// <returns>最終回復時刻</returns>
	public System.DateTime GetStaminaTime()
	{
		return stamina_time;
	}

	/// <summary>
	/// 指定したクエストタイプの開放状況情報を取得する
	/// </summary>
	/// <param name="type">・NormalQuest ・DefensiveBattle ・Advent ・ChallengerOfTower</param>
	/// <returns>指定したクエストタイプの開放状況</returns>
	public api_json.stage_info GetStageInfoByQuestType(QuestType type)
	{
		// Throws KeyNotFoundException when the last stage_info payload lacked this type, and
		// NullReferenceException if no stage_info has arrived yet, because quest_stage_info is
		// only assigned inside Update.
		return quest_stage_info[type];
	}

	/// <summary>
	/// 本日のディフェンスバトルのスコアを取得する
	/// </summary>
	/// <returns>本日のディフェンスバトルのスコア</returns>
	public int GetTodayDefenseScore()
	{
		return defense_score;
	}

	/// <summary>
	/// 直近1週間のディフェンススコアを取得する
	/// </summary>
	/// <returns>直近1週間のディフェンススコア</returns>
	public int GetDefenseScoreByWeekID(int weekid){
		// Both guards return -1 instead of throwing; with a seven-entry array, weekid 6 returns
		// the last score while 7 or -1 return -1.
		if(week_defense_score == null) {
			return -1;
		}
		if (weekid >= week_defense_score.Length || weekid < 0) {
			return -1;
		}
		return week_defense_score[weekid];
	}

	/// <summary>
	/// 現在の日付が最終ログイン日を超えているかどうか
	/// </summary>
	/// <returns>・true 現在の日付を超えている ・false 現在の日付を超えていない</returns>
	public bool CheckNextDay()
	{
		// Compares calendar dates only, on TimeKeeper's clock rather than the device clock: a
		// login at 23:59 and a check at 00:01 the next day gives true. The boundary here is
		// midnight, not the five o'clock shift of TimeKeeper.GetGameTime.
		if (TimeKeeper.Now.Date > login_day.Date)
			return true;
		return false;
	}

}

/// <summary>
/// Each component is a single object; the Set methods swap the whole object, so references fetched
/// earlier through the getters keep pointing at the replaced ones.
/// </summary>
public class PlayerData
{
	/// <summary>
	/// PlayerPrefs key names; LoadAccount and UserAccountData.Save share the account key, and
	/// VersionInfo.Save writes the version key.
	/// </summary>
	public static readonly string USERACCOUNTDATA_KEY = "account";
	public static readonly string USERITEMDATA_KEY = "item";
	public static readonly string USERUNITDATA_KEY = "unit";
	public static readonly string USERVERSIONDATA_KEY = "version";
	public static readonly string USERCONFIGDATA_KEY = "config";

	//シングルトンパターン。
	//ゲーム内インスタンスを列挙している、ここから参照してゲーム処理に使う。
	static PlayerData instance		= null;

	UserAccountData			account;		// ユーザーのアカウント情報

	Player					player;			// プレイヤー情報

	UserUnitManager			unitData;		// ユーザーの保持しているユニット情報

	UserItemData			itemData;		// ユーザーの保持しているアイテム情報

	VersionInfo				version;		// バージョン情報

	GameConfig				config;			// ゲームの設定情報

	TemporaryVariables		temporaryVariables;	// ゲーム中に限り変数が保存されているもの

	MasterDataManager		mst;			// マスターデータ管理

	/// <summary>
	/// Counts set by UpdateNotification from the g and m payload keys; GetNotificationInfo hands
	/// out this same object, so holders see later updates.
	/// </summary>
	public class BadgeData
	{
		public int g;
		public int m;
	}

	BadgeData					badge;		//アチーブメント、ギフトの受取数を保存しておく

	/// <summary>
	/// Tutorial flags keyed by TutorialFlagKey names; values written by SetTutorialFlag are boxed
	/// longs, and UpdateFlags replaces the whole dictionary.
	/// </summary>
	Dictionary<string,object>	flags;
	//デフォルト値は0
	int							t_state;	//チュートリアル進行

	/// <summary>
	/// Every component starts from its default constructor; VersionInfo's default constructor loads
	/// a text asset, so building PlayerData already touches resources.
	/// </summary>
	public PlayerData()
	{
		account			= new UserAccountData();
		player			= new Player();
		unitData		= new UserUnitManager();
		itemData		= new UserItemData ();
		version			= new VersionInfo();
		config			= new GameConfig ();
		temporaryVariables = new TemporaryVariables ();
		mst				= new MasterDataManager ();
		badge = new BadgeData ();
		flags = new Dictionary<string, object> ();
		t_state	= 0;
	}

	/// <summary>
	/// Built on first access and reused until Destroy clears it; the next access then builds a
	/// fresh PlayerData with default components and tutorial state 0.
	/// </summary>
	public static PlayerData Instance {
		get {
			if(instance == null)
				instance = new PlayerData();
			return instance;
		}
	}
	
	public static void Destroy()
	{
		instance = null;
	}

	public void SetConfigData(GameConfig config)
	{
		this.config = config;
	}

	public void SetUserUnitData(UserUnitManager usrUnit)
	{
		this.unitData = usrUnit;
	}
	
	/// <summary>
	/// Set this before any UserUnitManager is built from JSON or updated with book data, since
	/// those paths look units up in the master unit table through PlayerData.Instance.
	/// </summary>
	public void SetMasterData(MasterDataManager mst)
	{
		this.mst = mst;
	}

	/// <summary>
	/// ユーザーデータ暗号化のオンオフ
	/// ※このメソッドは暗号化が可能な場合trueを返します
	/// </summary>
	/// <returns>True 暗号化する False 暗号化しない</returns>
	public bool EncryptionEnable()
	{
		// Returns true with no condition.
		return true;
	}

	/// <summary>
	/// マスターデータを管理するクラスを返す
	/// </summary>
	/// <returns>MasterDataManager</returns>
	public MasterDataManager GetMasterDataManager()
	{
		return mst;
	}
	
	/// <summary>
	/// ユーザーアカウント情報を返す。インスタンスは重複して作られない。
	/// </summary>
	/// <returns>ユーザーアカウント情報</returns>
	public UserAccountData GetUserAccount()
	{
		return account;
	}

	/// <summary>
	/// プレイヤー情報を返す。インスタンスは重複して作られない。
	/// </summary>
	/// <returns>プレイヤー情報</returns>
	public Player GetPlayer()
	{
		return player;
	}

	/// <summary>
	/// ユニット情報を返す。インスタンスは重複して作られない。
	/// </summary>
	/// <returns>ユニット情報</returns>
	public UserUnitManager GetUserUnitManager()
	{
		return unitData;
	}

	/// <summary>
	/// アイテム情報を返す。インスタンスは重複して作られない。
	/// </summary>
	/// <returns>アイテム情報</returns>
	public UserItemData GetUserItemData()
	{
		return itemData;
	}

	/// <summary>
	/// チュートリアルの進行状態を取得
	/// </summary>
	/// <returns>進行状態</returns>
	public int GetTutorialState(){
		return t_state;
	}

	public VersionInfo GetVersion()
	{
		return version;
	}

	public GameConfig GetConfig() 
	{
		return config;
	}

	public TemporaryVariables GetTemporaryVariables() {
		return temporaryVariables;
	}

	/// <summary>
	/// アカウント情報を読み込む
	/// </summary>
	public void LoadAccount()
	{
		// When the key is missing or its JSON fails to build, the current account stays in place;
		// the constructor's default has an empty UUID, so IsValid is false.
		if (PlayerPrefs.HasKey(USERACCOUNTDATA_KEY))
		{
			string str = PlayerPrefs.GetString(USERACCOUNTDATA_KEY);
			user_json.account data = JsonUtil.BuildFromString<user_json.account>(str);
			if (data != null)
			{
				account = new UserAccountData(data);
				Debug.Log ("アカウント情報取得します uuid:" + "<color=magenta>" + account.GetUUID() + "</color>");
			}
			else
			{
				Debug.LogError("不正なJSONデータ key:" + USERACCOUNTDATA_KEY + ",string:" + str);
			}
		}
	}

	/// <summary>
	/// プレイヤー情報を更新する
	/// </summary>
	/// <param name="p">更新情報</param>
	public void UpdatePlayer(Dictionary<string, object> p)
	{
		// The same payload goes to both, Player first; if Player.Update throws, the unit data is
		// not updated.
		player.Update (p);
		unitData.Update (p);
	}

	/// <summary>
	/// ユーザーのアイテム情報を更新する
	/// </summary>
	/// <param name="items">更新情報</param>
	public void UpdateItems(Dictionary<string, object> items)
	{
		itemData.Update (items);
	}

	/// <summary>
	/// t_stateを更新
	/// チュートリアルの進行状態
	/// </summary>
	/// <param name="t_state">進行状態</param>
	public void UpdateTutorialState(int t_state){
		this.t_state = t_state;
	}

	/// <summary>
	/// チュートリアルフラグを取得
	/// </summary>
	/// <param name="flag">取得したいフラグ</param>
	/// <returns>フラグ情報</returns>
	public int GetTutorialFlag(TutorialFlagKey flag)
	{
		// The enum member's name is the dictionary key, so flags arriving through UpdateFlags must
		// use the same spelling.
		string keyStr = Enum.GetName(typeof(TutorialFlagKey), flag);
		if (!flags.ContainsKey(keyStr))
		{
			// A missing key is added with a boxed int 0, which also makes the key settable by
			// SetTutorialFlag, since that method refuses keys not already present.
			flags.Add (keyStr, 0);
		}
		long getNum = 0;
		// Only boxed long values are read; the int 0 added above or any other type falls through
		// to 0. Example: a stored 3L returns 3, a stored int 3 returns 0.
		if(flags[keyStr] is long){
			getNum = ((long)(flags[keyStr]));
		}
		return (int)getNum;
	}

	/// <summary>
	/// フラグの値をセットする
	/// </summary>
	/// <param name="flag">更新したいフラグ</param>
	/// <param name="flag_value">値</param>
	public void SetTutorialFlag(TutorialFlagKey flag, TutorialFlagValue flag_value)
	{
		string keyStr = Enum.GetName(typeof(TutorialFlagKey), flag);
		// Stored as long so GetTutorialFlag, which reads only longs, gets it back.
		int intval = (int)flag_value;
		long flagPair = intval;
		// Unknown keys are logged and ignored rather than added; calling GetTutorialFlag first
		// adds the key with 0.
		if (!flags.ContainsKey(keyStr))
		{
			Debug.LogError("key:" + keyStr + "存在しない");
			return;
		}
		//運営ツールから更新されることもあるので、
		//そこから読んできた場合にはPairが上書きされているかもしれない。
		flags [keyStr] = flagPair;
	}

	public Dictionary<string, object> GetFlags()
	{
		// Returns a shallow copy: adding or removing keys on the result leaves flags unchanged,
		// while both share the same value objects.
		return new Dictionary<string, object> (flags);
	}

	public void UpdateNotification(Dictionary<string, object> data)
	{
		if (data.ContainsKey ("g")) {
			// Each count changes only when its key is present and is parsed from its string form,
			// so a non-numeric value throws FormatException.
			badge.g = int.Parse (data ["g"].ToString ());
		}
		if (data.ContainsKey ("m")) {
			badge.m = int.Parse (data ["m"].ToString ());
		}
		Debug.Log ("ギフトの数:" + badge.g + " 受け取りアチーブメント数:" + badge.m);

	}
	public void UpdateFlags(Dictionary<string, object> data)
	{
		string str = PLMiniJSON.Json.Serializer.Serialize(data, true, true);
		Debug.LogWarning ("flags json:" + str);
	
		// The caller's dictionary is kept by reference, so later changes the caller makes to it
		// show up in the flags; null becomes an empty dictionary.
		flags = data;
		if (flags == null)
			flags = new Dictionary<string, object> ();
	}

	public BadgeData GetNotificationInfo()
	{
		return badge;
	}

	public int GetPlatform()
	{
		//OSの識別(iphone:0, android:1)
		return 1;
	}
}
/// <summary>
/// Per-session quest selection held by PlayerData; the two SerializeField fields are serialised by
/// Unity, while the quest start result and FacebookID are not.
/// </summary>
[System.Serializable]
public class TemporaryVariables
{
	[SerializeField]
	QuestType selectedQuestType;	//選択中のクエストタイプ
    
	[SerializeField]
	int selectedStageID = 1;		//選択中のステージID

	NetworkHelper.QuestStart.Result questStartResult = null;			//クエスト開始時の結果

	public QuestType GetSelectedQuestType()
	{
		return selectedQuestType;
	}

	public void SetSelectedQuestType(QuestType questType)
	{
		selectedQuestType = questType;
	}
	public int GetSelectedStageID()
	{
		return selectedStageID;
	}
	
	public void SetSelectedStageID(int stageID)
	{
		selectedStageID = stageID;
	}

	public NetworkHelper.QuestStart.Result GetQuestStartResult()
	{
		return questStartResult;
	}

	public void SetQuestStartResult(NetworkHelper.QuestStart.Result result)
	{
		questStartResult = result;
	}

	public void ClearQuestStartResult()
	{
		questStartResult = null;
	}

	public string FacebookID {
		get;
		set;
	}

}
/// <summary>
/// ユーザーのアカウント情報を保持するクラス
/// ※player以外の情報です
/// </summary>
public class UserAccountData
{
	// UUIDを保持します
	string UUID;
	
	// ユーザの選択した切り替えている言語を保持します
	int Language;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public UserAccountData(){
		// With no JSON the UUID is empty, so IsValid is false until CreateNewUUID runs.
		Initialize(null);
	}

	public UserAccountData(user_json.account json)
	{
		Initialize (json);
	}

	public string GetUUID()
	{
		return UUID;
	}
	public int GetLanguage()
	{
		return Language;
	}
	
	/// <summary>
	/// 有効性チェック
	/// UUIDが空（無い場合）はニューゲーム始まり、UUIDがある場合は途中から
	/// </summary>
	/// <returns>The valid.</returns>
	public bool IsValid()
	{
		if(string.IsNullOrEmpty(UUID)){
			return false;
		}
		return true;
	}

	/// <summary>
	/// UUIDを更新する
	/// </summary>
	public void CreateNewUUID()
	{
		// Generates only when empty, so an existing UUID, including one loaded by LoadAccount, is
		// kept.
		if(string.IsNullOrEmpty(UUID)){
			//Guid.NewGuid()にてUUIDを作成
			UUID = Guid.NewGuid().ToString();
			Debug.LogWarning("UUID生成 uuid:" + UUID);
		}
	}

	/// <summary>
	/// コンストラクタ内で呼び出される初期化処理
	/// </summary>
	void Initialize(user_json.account json)
	{
		// Only the UUID comes from the JSON; Language is recomputed from the device language on
		// every construction.
		UUID = string.Empty;
		if(json != null)
			UUID = json.UUID;

		//端末の言語コードを設定
		LANGUAGE_KEY key = LANGUAGE_KEY.ENGLISH;
		SystemLanguage OSLanguage = Application.systemLanguage; //Type:SystemLanguage
		// Languages other than the four listed fall back to English; for example a French device
		// gets LANGUAGE_KEY.ENGLISH.
		switch (OSLanguage) {
		case SystemLanguage.Japanese:
			key = LANGUAGE_KEY.JAPANESE;
			break;
		case SystemLanguage.English:
			key = LANGUAGE_KEY.ENGLISH;
			break;
		case SystemLanguage.Korean:
			key = LANGUAGE_KEY.KOREAN;
			break;
		case SystemLanguage.Chinese:
			key = LANGUAGE_KEY.CHINESE;
			break;
		case SystemLanguage.Spanish:
			key = LANGUAGE_KEY.SPANISH;
			break;
		default:
			key = LANGUAGE_KEY.ENGLISH;
			break;
		}
		Language = (int)key;
	}


	/// <summary>
	/// Serialises the given instance through user_json.account and writes it under the account key;
	/// any exception is logged and swallowed, so the caller gets no sign of failure.
	/// </summary>
	public static void Save(UserAccountData instance)
	{
		try
		{
			//自身をJSON変換
			user_json.account obj = new user_json.account(instance);
			string str = PLMiniJSON.Json.Serializer.Serialize(obj, false, false);
			PlayerPrefs.SetString(PlayerData.USERACCOUNTDATA_KEY, str);
			Debug.Log("ユーザーのアカウント情報保存 uuid:" + instance.GetUUID());
		}
		catch(Exception e)
		{
			Debug.LogError("Save Failed!! exception:" + e.Message);
		}
	}
}




/// <summary>
/// ユーザーが所持しているアイテム情報を表します
/// </summary>
public class UserHaveItemData : JsonBase
{
	public int itemid;

	public int count;
	
	public UserHaveItemData(int itemid,int count)
	{
		this.itemid = itemid;
		this.count = count;
	}
}

/// <summary>
/// ユーザが所持しているアイテム情報を保持するクラス
/// </summary>
public class UserItemData : JsonBase
{
	/// <summary>
	/// Searched linearly; each item id appears at most once, because entries are added only by
	/// GetItem after its search finds no match.
	/// </summary>
	List<UserHaveItemData> items;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public UserItemData()
	{
		items = new List<UserHaveItemData>();
	}

	/// <summary>
	/// 月額ジェムの所持数を取得
	/// </summary>
	/// <returns></returns>
	public int GetMonthlyGemPresent()
	{
		return GetItemCount(1001);
	}
	
	/// <summary>
	/// 月額プレミアムガチャチケットの所持数を取得
	/// </summary>
	/// <returns></returns>
	public int GetMonthlyPremiumGachaPresent()
	{
		return GetItemCount(1002);
	}
	
	/// <summary>
	/// 通常確率ガチャチケットの所持数を取得
	/// </summary>
	/// <returns></returns>
	public int GetNormalGachaTicket()
	{
		return GetItemCount(3001);
	}
	
	/// <summary>
	/// 特殊確率ガチャチケットの所持数を取得
	/// </summary>
	/// <returns></returns>
	public int GetPremiumGachaTicket()
	{
		return GetItemCount(3002);
	}
	
	/// <summary>
	/// ドラゴン確率ガチャチケットの所持数を取得
	/// </summary>
	/// <returns></returns>
	public int GetDragonGachaTicket()
	{
		return GetItemCount(3003);
	}
	
	/// <summary>
	/// レア４確率ガチャチケットの所持数を取得
	/// </summary>
	/// <returns></returns>
	public int GetRarity4GachaTicket()
	{
		return GetItemCount(3004);
	}
	
	/// <summary>
	/// レア５確率ガチャチケットの所持数を取得
	/// </summary>
	/// <returns></returns>
	public int GetRarity5GachaTicket()
	{
		return GetItemCount(3005);
	}

	/// <summary>
	/// レア６確率ガチャチケットの所持数を取得
	/// </summary>
	/// <returns></returns>
	public int GetRarity6GachaTicket()
	{
		return GetItemCount(3006);
	}

	/// <summary>
	/// イベント1確率ガチャチケットの所持数を取得
	/// </summary>
	/// <returns></returns>
	public int GetEventGachaTicket()
	{
		return GetItemCount(3007);
	}

	/// <summary>
	/// イベント2確率ガチャチケットの所持数を取得
	/// </summary>
	/// <returns></returns>
	public int GetEvent2GachaTicket()
	{
		return GetItemCount(3008);
	}
	
	/// <summary>
	/// ブタ貯金箱経験値の所持数を取得
	/// </summary>
	/// <returns></returns>
	public int GetPiggiMaterialCount(){
		return GetItemCount (4001);
	}
	
	/// <summary> 
	/// ユニコーンアイテムの所持数を取得
	/// </summary>
	/// <returns></returns>
	public int GetUnicornMaterialCount(){
		return GetItemCount (4002);
	}
	
	/// <summary> 
	/// ドラゴンアイテムの所持数を取得
	/// </summary>
	/// <returns></returns>
	public int GetDragonMaterialCount(){
		return GetItemCount (4003);
	}

	/// <summary> 
	/// 指定したアイテムの所持数を取得
	/// </summary>
	/// <returns></returns>
	public int GetItemCount(int item_id){
		// Unknown ids do not fail: GetItem creates a zero-count entry, so the result is 0 and the
		// list grows by one.
		UserHaveItemData item = GetItem (item_id);
		if (item != null)
			return item.count;
		return 0;
	}

	/// <summary>
	/// 指定したアイテムを取得
	/// </summary>
	/// <returns></returns>
	public UserHaveItemData GetItem(int item_id){
		for (int i = 0; i < items.Count; i++) {
			if(items[i].itemid == item_id)
				return items[i];
		}
		
		//未登録のアイテムだったら追加しておく
		UserHaveItemData item = new UserHaveItemData (item_id, 0);
		// The new entry is returned by reference, so Update can set its count directly on it.
		items.Add (item);
		return item;
	}

	/// <summary>
	/// 所持品のアイテムを配列形式で返す
	/// </summary>
	/// <returns></returns>
	public UserHaveItemData[] GetItemArray()
	{
		// Copies the list into a new array; entries created only by lookups appear with count 0.
		return items.ToArray();
	}
	
	/// <summary>
	/// 所持アイテムのデータを更新
	/// </summary>
	/// <param name="data">Data.</param>
	public void Update(Dictionary<string, object> data)
	{
		if(data == null)
		{
			Debug.LogError("data is null!!");
			return;
		}

		foreach(KeyValuePair<string, object> pair in data)
		{
			// Keys are item ids as strings and values must be boxed longs; int.Parse throws on a
			// non-numeric key and the unboxing cast throws InvalidCastException for any other
			// value type. Items not in the payload keep their counts.
			int key = int.Parse (pair.Key);
			long val = (long)pair.Value;

			UserHaveItemData item = GetItem(key);
			// Narrowed with no range check, so in the default unchecked context a value above
			// int.MaxValue wraps around.
			item.count = (int)val;
		}
	}

	
	/// <summary>
	/// ユーザーの所持しているジェムの数をショップ情報から取得する
	/// </summary>
	/// <returns>ユーザーの所持しているジェムの数</returns>
	/// <param name="shopType">Shop type.</param>
	/// <param name="gachaType">Gacha type.</param>
	public int GetHaveMoney(ShopType shopType, GachaType gachaType)
	{
		// Stays 0 for any shop type or gacha type not handled below.
		int ret = 0;
		// Currencies come from the singleton's Player, while ticket counts come from this object's
		// own items.
		Player player = PlayerData.Instance.GetPlayer ();
		//種別チェック
		switch (shopType) {
			case ShopType.Random: {
					//通常ショップ
				ret = player.GetHaveGold();
				}
				break;
			case ShopType.Gacha: {
					//ガチャ
					//タイプ別にガチャチケット枚数を返す
					switch (gachaType) {
					case GachaType.Event:
						ret = GetEventGachaTicket();
						break;
					case GachaType.Event2:
						ret = GetEvent2GachaTicket();
						break;
					case GachaType.Normal:
						ret = GetNormalGachaTicket();
						break;
					case GachaType.Premium:
						ret = GetPremiumGachaTicket();
						break;
					case GachaType.Dragon:
						ret = GetDragonGachaTicket();
						break;
					case GachaType.Rarity4:
						ret = GetRarity4GachaTicket();
						break;
					case GachaType.Rarity5:
						ret = GetRarity5GachaTicket();
						break;
					case GachaType.Rarity6:
						ret = GetRarity6GachaTicket();
						break;
					}
				}
				break;
			case ShopType.Friend: {
					//ポイント交換用ショップ
				ret = player.GetFriendPoint();
				}					
				break;
			case ShopType.Champion: {
				//ポイント交換用ショップ
				ret = player.GetChampionPoint();
				}					
				break;
			case ShopType.Defender: {
				//ポイント交換用ショップ
				ret = player.GetDefensePoint();
				}					
				break;
			case ShopType.Gem: {
					//ゲーム内通貨
				ret = player.GetHaveGem();
				}
				break;	
			// The Premium shop and the Premium gacha type report the same ticket count.
			case ShopType.Premium: {
					//特別ガチャ
				ret = GetPremiumGachaTicket();
				}
				break;				
		}
		
		return ret;
	}
}




/// <summary>
/// The record is the unit's base record cast with as, so State throws NullReferenceException when
/// the unit was built with a record that is not a UnitBookRecord.
/// </summary>
public class UserUnitBook
{
	//図鑑のユーザーデータ
	//ユニット自身をラップしている
	
	UnitContainer	unit;                            //小ラッパー
	UnitBookRecord	record;                          //図鑑情報
	
	public UserUnitBook(UnitContainer unit)
	{
		UnitBookRecord record = (unit.UnitBaseRecord as UnitBookRecord);
		this.unit = unit;
		this.record = record;
	}
	
	public UnitContainer UnitData
	{
		get{
			return unit;
		}
	}
	
	public BookState State
	{
		get{
			return record.bookstate;
		}
	}
}








/// <summary>
/// 所持ユニットの情報を表す
/// </summary>
public class UserUnitManager
{
	const string KEY_SUMMON_UNIT_LIST = "user_summon_list";
	const string KEY_VEHICLE_UNIT_LIST = "user_vehicle_list";
	const string KEY_PLATOON_LIST = "user_platoon_list";
	const string KEY_TEDDY = "user_teddy";
	const string KEY_BOOK = "user_book";

	
	List<UserUnitBook> boolList;                       //<=== 所持している図鑑の情報
	
	
	//召還獣=============================================
	
	//所持ユニットの情報===========================================================
	List<UnitContainer> summonBeastList;               // 召還獣 or 装備品（キングベッド以外）
	List<UnitContainer> vehicleList;                   // 乗り物
	//======================================================================================

	List<UnitPlatoon> platoonList=null;                //クエストによって使い換える編成

	UnitContainer teddy=null;                           //通常の戦闘で使うユニット


	//======チュートリアル用の編成情報============
	UnitPlatoon tutorialUnitPlatoon = null;
	//=============================================================================




	public UserUnitManager()
	{
		boolList = new List<UserUnitBook> ();            //内部データを初期化しないと、鯖から取ってきた情報と繋げる時にエラーがでる
		vehicleList = new List<UnitContainer>();
		summonBeastList = new List<UnitContainer>();
		// The capacity and the filler loop below give platoonList exactly Constants.QUEST_NUM
		// slots, so SetPlatoonJson can assign by index.
		platoonList		= new List<UnitPlatoon>(Constants.QUEST_NUM);
		teddy = null;
		for(int i = 0;i < Constants.QUEST_NUM;++ i){
			platoonList.Add(null);									// これを外さないと現行の抽出処理で要素５の配列の最後のNullが抽出されない
		}
	}
	
	/// <summary>
	/// The teddy is set first because SetPlatoonJson passes GetTeddy() into each platoon it builds;
	/// summons, vehicles and books fetch the master unit table from PlayerData.Instance.
	/// </summary>
	public UserUnitManager(user_json.book_list book,
	                       user_json.summon_list summon,
	                       user_json.vehicle_list vehicle,
	                       user_json.platoon_list platoon,
	                       user_json.teddy teddy) : this()
	{

		SetTeddyJson(teddy);
		SetSummonJson(summon);
		SetVehicleJson(vehicle);
		SetBookJson(book);

		SetPlatoonJson(platoon);
	}

	private void SetSummonJson(user_json.summon_list summon)
	{
		// A new list replaces the old one, so a list obtained earlier from GetSummonList no longer
		// tracks the owned summons.
		summonBeastList = new List<UnitContainer>();

		MasterUnitTable mMasterUnitTable = PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable();
		for (int i = 0; i < summon.list.Length; i++)
		{
			//所持中サモン初期化
			UnitContainer unit = UnitContainer.CreateInstance(summon.list[i]);
			summonBeastList.Add(unit);
		}
	}
	private void SetTeddyJson(user_json.teddy teddy)
	{
		SetTeddy (UnitContainer.CreateInstance (teddy));
	}

	private void SetVehicleJson(user_json.vehicle_list vehicle)
	{
		vehicleList = new List<UnitContainer>();
		
		MasterUnitTable mMasterUnitTable = PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable();
		for (int i = 0; i < vehicle.list.Length; i++)
		{
			//所持中乗り物初期化
			UnitContainer unit = UnitContainer.CreateInstance(vehicle.list[i]);
			vehicleList.Add(unit);
			HeroUnitRecord heroRecord = unit.UnitBaseRecord as HeroUnitRecord;
		}
	}

	private void SetBookJson(user_json.book_list book)
	{
		boolList = new List<UserUnitBook>();
		
		MasterUnitTable mMasterUnitTable = PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable();
		for (int i = 0; i < book.list.Length; i++)
		{
			user_json.book info = book.list[i];
			int master_id       = info.master_id;
			BookState bookState = (BookState)info.state;

			// Each master_id must exist in the master table; a missing one leaves record null and
			// record.name throws.
			MasterUnitRecord record = mMasterUnitTable.Find(info.master_id);

			//HP=100,攻撃力は算出できないので使っていない
			UnitContainer unit = UnitContainer.CreateInstance(0, 0, UnitType.None, record,
			                                                  new UnitBookRecord(record.name, 100, info.rarity, bookState));

			UserUnitBook book1 = new UserUnitBook(unit);
			boolList.Add(book1);
		}
	}

	/// <summary>
	/// Entry i of the server list goes into slot i, while GetPlatoon reads slot (int)questType - 1,
	/// so the list must be in quest type order. Slots past the list's length keep their previous
	/// platoon, and more entries than slots throw ArgumentOutOfRangeException.
	/// </summary>
	void SetPlatoonJson(user_json.platoon_list platoonDataList)
	{
		for (int i = 0; i < platoonDataList.list.Length; i++)
		{
			user_json.platoon p = platoonDataList.list[i];

			// Unused slots stay 0: three ids a, b, c give a, b, c, 0, 0, and seven ids keep only
			// the first five.
			ulong[] summonSerialArray = new ulong[5];
			for(int j = 0; j < 5 ; j++ ){
				summonSerialArray[j] = 0 ;
			}
			if (p.summonSerialID != null)
			{
				int min = Mathf.Min(5 , p.summonSerialID.Length);
				for(int j = 0; j < min ; j++ )
				{
					summonSerialArray[j] = p.summonSerialID[j] ;
				}
			}
			// ユーザーのユニット編成情報
			UnitPlatoon userPlatoonData = UnitPlatoon.CreateInstance ((QuestType)p.questType,GetTeddy (), p.vehicleMasterID,
			                                                          summonSerialArray[0],
			                                                          summonSerialArray[1],
			                                                          summonSerialArray[2],
			                                                          summonSerialArray[3],
			                                                          summonSerialArray[4],
			                                                          true);
			
			platoonList[i] = userPlatoonData;

		}
	}

	/// <summary>
	/// UpdateData
	/// </summary>
	public void Update(Dictionary<string, object> dic)
	{
		// Keys are handled in this fixed order, so a payload with both teddy and platoon builds
		// the platoons with the new teddy, while a platoon update alone reuses the current one.
		if (dic.ContainsKey ("teddy")) {
			SetTeddyJson(JsonUtil.Build<user_json.teddy> (dic ["teddy"] as Dictionary<string, object>));
		}
		if (dic.ContainsKey ("summon")) {
			// dic["summon"] must be a List<object>; the as cast turns anything else into null
			// before BuildArray gets it.
			user_json.summon[] array = JsonUtil.BuildArray<user_json.summon>((dic ["summon"] as List<object>));
			user_json.summon_list info = new user_json.summon_list(array);
			SetSummonJson(info);
		}
		if (dic.ContainsKey ("vehicle")) {
			user_json.vehicle[] array = JsonUtil.BuildArray<user_json.vehicle>((dic ["vehicle"] as List<object>));
			user_json.vehicle_list info = new user_json.vehicle_list(array);
			SetVehicleJson(info);
		}
		if (dic.ContainsKey ("book")) {
			user_json.book[] array = JsonUtil.BuildArray<user_json.book>((dic ["book"] as List<object>));
			user_json.book_list info = new user_json.book_list(array);
			SetBookJson(info);
		}
		if (dic.ContainsKey ("platoon")) {
			user_json.platoon[] array = JsonUtil.BuildArray<user_json.platoon>((dic ["platoon"] as List<object>));
			user_json.platoon_list info = new user_json.platoon_list(array);
			SetPlatoonJson(info);
		}
	}

	public void UpdateVehicle(UnitContainer v)
	{
		// Matches on v.ID and copies v into the owned vehicle; a vehicle that is not owned is
		// ignored.
		UnitContainer target = FindVehicleByMasterID(v.ID);
		if (target != null) {
			target.Apply(v);
		}
	}


	public UnitPlatoon GetTutorialPlatoon()
	{
		// Built once and cached, so later changes to the tutorial master table are not picked up
		// by this manager.
		if(tutorialUnitPlatoon != null)
		{
			return tutorialUnitPlatoon;
		}
		
		int count = PlayerData.Instance.GetMasterDataManager().GetMasterTutorialPlatoonTable().list.Count;
		
		if (2 > count) {
			Debug.LogError ("チュートリアル用のユニットは２体以上設定して下さい！");
			return null;
		}

		UnitContainer		hero		= UnitContainer.CreateInstance (PlayerData.Instance.GetMasterDataManager().GetMasterTutorialPlatoonTable().list[0]);
		UnitContainer		vehicle		= UnitContainer.CreateInstance (PlayerData.Instance.GetMasterDataManager().GetMasterTutorialPlatoonTable().list[1]);
		// Entry 0 is the hero, entry 1 the vehicle and the rest are summons; with five entries,
		// set holds entries 2, 3 and 4.
		UnitContainer[]		set			= new UnitContainer[count - 2];

		for(int i=2; i<count; i++) {
			set[i - 2] = UnitContainer.CreateInstance (PlayerData.Instance.GetMasterDataManager().GetMasterTutorialPlatoonTable().list[i]);
		}


		tutorialUnitPlatoon = UnitPlatoon.CreateInstance(hero,vehicle,set,true);
		
		return tutorialUnitPlatoon;
	}

	public UnitPlatoon GetPlatoon(QuestType questtype)
	{
		if (questtype == QuestType.None)
		{
			return null;
		}

		// Quest type value v maps to slot v - 1; a value outside the list throws
		// ArgumentOutOfRangeException, and this read runs before the Tutorial check, so Tutorial
		// too needs a value in range.
		UnitPlatoon platoon = platoonList[(int)questtype - 1];
		if (questtype == QuestType.Tutorial)
		{
			return GetTutorialPlatoon();
		}

		return platoon;
	}

	public UnitContainer GetTeddy()
	{
		return teddy;
	}
	
	public void SetTeddy(UnitContainer unit)
	{
		teddy = unit;
		int count = platoonList.Count;
	}

	public void SetTeddy(UnitContainer unit,bool buildSummonerUnit)
	{
		teddy = unit;
		int count = platoonList.Count;

		// Pushes the new teddy into every platoon, so each slot must hold a platoon here; a null
		// filler from the constructor throws NullReferenceException.
		for(int i = 0; i < count; ++ i){
			platoonList[i].SetHeroUnit(teddy, buildSummonerUnit);		// もうTeddyを変更する事は無いだろうが、一応。
		}
	}


	
	/// <summary>
	/// 図鑑のリストを取得
	/// </summary>
	public List<UserUnitBook> GetBookList()
	{
		return boolList; 	
	}
	
	/// <summary>
	/// 所持ビースト
	/// </summary>
	public List<UnitContainer> GetSummonList()
	{
		return summonBeastList;			
	}
	
	/// <summary>
	/// 所持乗り物
	/// </summary>
	public List<UnitContainer> GetVehicleList()
	{
		return vehicleList;
	}
	
	/// <summary>
	/// ユーザーの所持ユニット情報（図鑑）
	/// </summary>
	/// <param name="list">図鑑の所持</param>
	public void SetBookList(List<UserUnitBook> list)
	{
		boolList = list;
	}
	
	/// <summary>
	/// ユーザーの所持ユニット情報　（乗り物）
	/// </summary>
	/// <param name="list">乗り物</param>
	public void SetVehicleList(List<UnitContainer> list)
	{
		vehicleList = list;
	}
	
	
	/// <summary>
	/// ユーザーの所持ユニット情報（サモン）
	/// </summary>
	/// <param name="list">サモン</param>
	public void SetSummonList(List<UnitContainer> list)
	{
		summonBeastList = list;
	}
	
	
	
	/// <summary>
	/// ユーザーの編成が編集できる
	/// </summary>
	public void SetPlatoon(List<UnitPlatoon> p)
	{
		platoonList	= p;
	}
	
	/// <summary>
	/// 名前からサモンユニットデータを探す
	/// </summary>
	/// <returns>The unit by name.</returns>
	/// <param name="name">Name.</param>
	public UnitContainer FindUnitByName(string name)
	{
		// List.Find returns the first match or null; names are compared exactly against the master
		// record.
		return summonBeastList.Find( unit                    //無名ラムダ式
		                            => unit.MasterUnitRecord.name == name);
	}
	
	/// <summary>
	/// シリアルIDからサモンユニットデータを探す
	/// </summary>
	/// <returns>The unit by serial I.</returns>
	/// <param name="serialID">Serial I.</param>
	public UnitContainer FindUnitBySerialID(ulong serialID)
	{
		return summonBeastList.Find( unit                    //無名ラムダ式
		                            => unit.SerialID == serialID);
	}

	public UnitContainer FindVehicleByMasterID(int masterID)
	{
		return vehicleList.Find( unit
		                            => unit.ID == masterID);
	}
	
	
	
	
	
	/// <summary>
	/// ユニットのシリアルIDから削除
	/// </summary>
	/// <param name='serialID'>
	/// ユニットの製番
	/// </param>
	public void RemoveSummonUnit(ulong serialID)
	{
		// An unknown serial logs an error and leaves platoons untouched; otherwise the unit leaves
		// the owned list first, then every platoon, each of which must be non-null.
		UnitContainer unit = FindUnitBySerialID(serialID);
		if (unit == null) {
			Debug.LogError("unit not found serialID:" + serialID);
			return;
		}
		
		//所持ビーストリストから削除
		summonBeastList.Remove(unit);
		
		
		//編成リストからも削除＝＝
		for(int i = 0; i < platoonList.Count; ++ i){
			platoonList[i].RemoveSummonUnit(serialID, true);
		}
	}
	
	
	public static void Save(UserUnitManager instance)
	{
	}
	
	/// <summary>
	/// Load this instance.
	/// </summary>
	public static UserUnitManager Load()
	{
		return null;
	}
}










/// <summary>
/// バージョンを扱うクラス
/// </summary>
public class VersionInfo : JsonBase
{
	int masterVersion;
	int resourceVersion;
	string cbv;

	public VersionInfo()
	{
		//マスターデータのバージョンを0で初期化
		masterVersion = 0;
		resourceVersion = 0;
		// The default constructor reads cbv from a bundled text asset; if the load does not yield
		// a TextAsset, the as cast gives null and .text throws.
		cbv = (ReplacementResources.XLoad ("Version_Android", true) as TextAsset).text;
	}

	public VersionInfo(int mv, int rv, string cbv)
	{
		this.masterVersion = mv;
		this.resourceVersion = rv;
		this.cbv = cbv;
	}

	/// <summary>
	/// 現在のマスターデータのバージョンを返す。
	/// </summary>
	/// <returns>現在のマスターデータのバージョン</returns>
	public int GetMasterVersion()
	{
		return masterVersion;
	}

	/// <summary>
	/// 現在のResourceデータのバージョンを返す。
	/// </summary>
	/// <returns>現在のResourceデータのバージョン</returns>
	public int GetResourceVersion()
	{
		return resourceVersion;
	}

	public string GetCbv()
	{
		return cbv;
	}

	/// <summary>
	/// Copies fields instead of swapping the reference, so objects already holding this VersionInfo
	/// see the new values.
	/// </summary>
	public void SetVersionInfo(VersionInfo info)
	{
		masterVersion = info.masterVersion;
		resourceVersion = info.resourceVersion;
		cbv = info.cbv;
	}

	/// <summary>
	/// The singleton's VersionInfo is updated before serialising, so it changes even if the
	/// PlayerPrefs write then fails; errors are logged, not rethrown.
	/// </summary>
	public static void Save(VersionInfo save)
	{
		try
		{
			PlayerData.Instance.GetVersion().SetVersionInfo(save);
			string str = PLMiniJSON.Json.Serializer.Serialize(save, false, false);
			PlayerPrefs.SetString(PlayerData.USERVERSIONDATA_KEY, str);
		}
		catch(Exception e)
		{
			Debug.LogError("Save Failed!! exception:" + e.Message);
		}
	}
}

//Memory check
public class MemoryChecker : MonoBehaviour
{
	string text;

	// Use this for initialization
	void Start()
	{
		text = string.Empty;
	}

	/// <summary>
	/// Refreshes every frame; byte counts become kilobytes by integer division and percentages use
	/// doubles, so 3,145,728 used of 6,291,456 reserved shows 3072/6144 kb(50.0%).
	/// </summary>
	void Update()
	{
		uint m = Profiler.GetMonoUsedSize();
		uint t = Profiler.GetMonoHeapSize();

		uint m2 = Profiler.GetTotalAllocatedMemory();
		uint t2 = Profiler.GetTotalReservedMemory();

	
		string s = string.Format("mono:{0}/{1} kb({2:f1}%)\ntotal:{3}/{4} kb({5:f1}%)\n",m/1024 ,t/1024 ,(100.0 * m)/t,m2/1024 ,t2/1024 ,(100.0 * m2)/t2);
		text = s;
	}

	void OnGUI()
	{
		// Draws the last formatted text on every GUI pass inside a fixed 400 by 400 rectangle near
		// the top left.
		GUI.Label(new Rect(50, 0, 400, 400), text);
	}
}

//CB Switch Test
public class ChartBoostTest : SingletonMonoBehaviour<ChartBoostTest>
{

	[SerializeField]
	bool isShowVideo;

	// Use this for initialization
	void Start()
	{
		AdsModeSwitch();
	}

	/// <summary>
	/// Hides any current ad first, then shows a video when isShowVideo is set or an interstitial
	/// otherwise; Start applies the inspector value, and OnModeSwitchClick flips it and reapplies.
	/// </summary>
	void AdsModeSwitch()
	{
		if (isShowVideo)
		{
			DraneLin.ExternalAds.Hide();
			DraneLin.ExternalAds.ShowVideo();
		}
		else
		{
			DraneLin.ExternalAds.Hide();
			DraneLin.ExternalAds.ShowInterstitial();
		}
	}

	public void OnModeSwitchClick()
	{
		isShowVideo = !isShowVideo;
		AdsModeSwitch();
	}

}

public class TextComponent : Component
{
	Text m_Text;
	
	public Text Text
	{
		get
		{
			return m_Text;
		}
	}

}
