//----------------------------------------------
// NotificationObserver.cs
//  IOS/ANDROIDからの通知を受け取る
//----------------------------------------------
using UnityEngine;
using System;
using DraneLin;


#pragma warning disable 1591
//=============================================
/**
 * IOS/ANDROIDからの通知を受け取る
 *
 */
//=============================================
public class NotificationObserver : SingletonMonoBehaviour<NotificationObserver>
{
	// ローカル通知
	private NotificationUtility notification;

	/////////////////////////////////////////////////////////
	//_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
	//_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/

	/// <summary>
	/// 初期化時に呼ばれます。
	/// </summary>
	/// <remarks>
	/// ゲームオブジェクトがオンになっていないと呼び出されません。
	/// 自身以外の初期化が終わっていることを期待してはいけません。
	/// </remarks>
	void Awake()
	{
		// Created in Awake, before any pause or quit callback can use it. Its constructor also
		// restores the notification IDs saved in PlayerPrefs, so the clear below can cancel
		// reminders scheduled in an earlier run.
		notification = new NotificationUtility();

		// 通知解除
		// スリープしてる間に通知がきている可能性があるので削除する
		notification.ClearLocalNotifications();
	}

	//-------------------------------------------------
	/**
	 * ポーズ状態監視
	 */
	private void OnApplicationPause( bool isPaused )
	{
		// Going to the background schedules fresh reminders from the current stamina. Coming back
		// cancels every saved reminder, so ones meant for the background are removed while the app
		// is in front.
		if( isPaused )
		{
			LocalNotificationAllRegister();
		}
		else
		{
			LocalNotificationDelete();
		}
	}

	//-------------------------------------------------
	/**
	 * 終了
	 */
	private void OnApplicationQuit()
	{
		// 起動して無い場合は通知が切られているので再設定する
		// Androidはバックグラウンドだと通知なくなる
		LocalNotificationAllRegister();
	}

	//-------------------------------------------------
	/**
	 * ローカル通知全予約
	 */
	protected virtual void LocalNotificationAllRegister()
	{
		int secondsPerMinute = 60;
		// secondsPerStamina is 30 minutes (1800 s) per point still needed. Example: stamina 7 of
		// 10 gives 3 × 1800 = 5400 s.
		int secondsPerStamina = secondsPerMinute * 30;
		Player player = PlayerData.Instance.GetPlayer();

		int seconds = 0;
		int pvpSeconds = 0;

		string message1 = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("PN_FULLSTAMINA");
		string message2 = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("PN_FULLLEAGUETOKEN");

		//今時点のスタミナを取る
		int currentStamina = player.GetStamina();
		// Both caps are fixed at 10. A stamina at or above 10 makes the need zero or negative,
		// which skips that reminder below.
		int maxStamina = 10;							// 課金があるスタミナはこれからじゃないとよめないから
		int needStamina = maxStamina - currentStamina;

		int currentPvPStamina = player.GetPvpStamina();
		int maxPvPStamina = 10;							// 課金があるスタミナはこれからじゃないとよめないから
		int needPvPStamina = maxPvPStamina - currentPvPStamina;

		seconds = needStamina * secondsPerStamina;
		// PvP stamina uses the same 30-minute rate: PvP stamina 4 gives (10 − 4) × 1800 = 10800 s,
		// a reminder three hours out.
		pvpSeconds = needPvPStamina * secondsPerStamina;

		// スタミナ回復通知
		// 【X残り時間】
		if(seconds > 0){
			ScheduleLocalNotification(message1, seconds);
		}

		// PVPスタミナが回復通知
		// 【X残り時間】
		if(pvpSeconds > 0){
			ScheduleLocalNotification(message2, pvpSeconds);
		}

	}

	/**
	* ローカル通知を送信。
	* @param message 通知に表示する文字
	* @param seconds 通知を表示する時間
	*/
	protected virtual void ScheduleLocalNotification(string message, int seconds)
	{
		DateTime date = TimeKeeper.Now;
		// The same message goes in as both text and ticker. The target time is an absolute
		// DateTime, which NotificationUtility turns back into seconds from TimeKeeper.Now.
		notification.ScheduleLocalNotification("ドラサマ", message, message, date.AddSeconds(seconds));
	}

	/**
	* 登録していたローカル通知を全て消去。
	*/
	protected virtual void LocalNotificationDelete()
	{
		notification.ClearLocalNotifications();
	}

}
