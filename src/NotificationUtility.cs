/*
 * Schedules and cancels Android local notifications by calling a Java helper class through the
 * current Unity activity. The IDs it issues are kept in a JSON list stored in PlayerPrefs. The
 * constructor loads that list, and each schedule appends one ID and saves the list. A clear
 * cancels every saved ID and empties both the list and the stored string, so a later session can
 * cancel notifications set by an earlier one.
 */
using UnityEngine;
using System.Collections.Generic;

using PEJson;
using PLMiniJSON;

//-------------------#
//# ローカル通知
//-------------------
public class NotificationUtility
{

	private const string ACTION_NAME = "co.jp.gartanex.NotificationTest.NOTIFICATION_ACTION";
	private const string KEY_JSON = "notification_json";
	private const int PENDING_INTENT_MAX = 9999;

	public class PendingIntentInfoJson : JsonBase
	{
		public List<int> intentIdList;

		//--------------------
		public PendingIntentInfoJson()
		{
			intentIdList = new List<int>();
		}

		//--------------------
		public int Count { get { return intentIdList.Count ;} }

		//--------------------
		public void Add( int intentId )
		{
			intentIdList.Add( intentId );
		}

		//--------------------
		public int this[ int index ]
		{
			get { return intentIdList[ index ]; }
		}

		//--------------------
		public void Clear()
		{
			intentIdList.Clear();
		}
	}

	//--------------------
	private AndroidJavaObject currentActivity;
	private AndroidJavaClass classInfo;
	private PendingIntentInfoJson intentInfoCache;	// キャッシュデータ

	//--------------------
	public NotificationUtility()
	{
		AndroidJavaClass jc = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

		classInfo = new AndroidJavaClass( "gartanex.co.jp.notificationlib.NotificationUtility" );

		// キャッシュデータ初期化
		intentInfoCache = new PendingIntentInfoJson();
		string json = PlayerPrefs.GetString( KEY_JSON, string.Empty );
		if( !string.IsNullOrEmpty(json) )
		{
			// A saved list replaces the empty one, so IDs from an earlier run are still known here
			// and can be cleared.
			intentInfoCache = PEJson.JsonUtil.BuildFromString<PendingIntentInfoJson>(json);
		}
	}

	//------------------------------
	/**
	 * ローカル通知を設置
	 */
	public void ScheduleLocalNotification( string title, string text, string ticker, System.DateTime time )
	{
		System.TimeSpan diff = time - TimeKeeper.Now;
		// The cast truncates to whole seconds. A time already past gives zero or a negative count,
		// which is passed to Java as is.
		int seconds = (int)diff.TotalSeconds;

		// 重複を防ぐためにとりあえずカウント足しておく
		int intentId = intentInfoCache.Count + 1;

		// unity側からPendingIntentのIDを送信してJavaを起動させる
		classInfo.CallStatic(
			"scheduleLocalNotification", currentActivity, ACTION_NAME, intentId, title, text, ticker, seconds );

		// キャッシュに保存
		intentInfoCache.Add( intentId );
		// The list is saved right after each add, so the stored JSON always holds every ID
		// scheduled since the last clear.
		string json = PLMiniJSON.Json.Serializer.Serialize( intentInfoCache, false, false );
		PlayerPrefs.SetString( KEY_JSON, json );

		Debug.Log("ScheduleLocalNotification intent_id:" + intentId + ",json:" + json );
	}

	//------------------------------
	/**
	 * キャッシュに保存されているすべてのローカル通知を削除
	 */
	public void ClearLocalNotifications()
	{
		// 通知削除
		for( int i = 0 ; i < intentInfoCache.Count ; i ++ )
		{
			int intentId = intentInfoCache[i];
			// Each stored ID is cancelled with the same action name it was scheduled with.
			classInfo.CallStatic( "clearLocalNotifications", currentActivity, ACTION_NAME, intentId );
			Debug.LogWarning("clearLocalNotifications intent_id:" + intentId );
		}

		// キャッシュ削除
		intentInfoCache.Clear();
		// After clearing, Count is 0, so the next schedule reuses ID 1; two schedules after a
		// clear store the list [1, 2].
		PlayerPrefs.SetString( KEY_JSON, string.Empty );

		Debug.Log("ClearLocalNotifications");
	}

}
