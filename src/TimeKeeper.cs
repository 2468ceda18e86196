/*
 * Keeps a game clock that starts from a given time and advances with Unity's real time since
 * startup, so changing the device clock after Reset does not move it. A single TimeKeeper lives on
 * a root GameObject found or created on first use and kept across scene loads. Game days and
 * weekdays are shifted to change at five o'clock.
 */
using UnityEngine;
using System;

#pragma warning disable 0219
public class TimeKeeper : MonoBehaviour
{
	const int GAME_DATE_CHANGE_HOUR = 5;

	const string GAME_OBJECT_NAME = "TimeKeeper";

	DateTime mNowTime;
	float mStartupTime;

    /////////////////////////////////////////////////////////////////
    private static TimeKeeper instance = null;

    public static DateTime Now
    {
        get { return GetInstance().GetNow(); }
    }

	public static TimeKeeper GetInstance()
	{
		if( instance == null )
		{
			// The leading slash limits the search to root objects; AddComponent runs Awake at
			// once, so a new instance is already reset to device time.
			GameObject go = GameObject.Find( "/" + GAME_OBJECT_NAME );
			if( go == null )
			{
				go = new GameObject( GAME_OBJECT_NAME );
				instance = go.AddComponent< TimeKeeper >();
			}
			else if( go.GetComponent< TimeKeeper >() == null )
			{
				instance = go.AddComponent< TimeKeeper >();
			}
			else
			{
				instance = go.GetComponent< TimeKeeper >();
			}
		}
		return instance;
	}

	public static void RemoveInstance()
	{
		if( instance != null )
		{
			GameObject.Destroy( instance.gameObject );
			instance = null;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad( gameObject );

		// System.DateTime.Now は端末の時刻修正問題
		// 時刻はサーバーから正しい日付情報を受け取って初期化します
		Reset(System.DateTime.Now);
	}

	/// <summary>
	/// 時刻リセット
	/// </summary>
	public void Reset(System.DateTime nowTime)
	{
		mStartupTime = Time.realtimeSinceStartup;
		mNowTime = nowTime;
		Debug.Log("--Time Reset\nnow:" + mNowTime + "\n,startup:" + mStartupTime + "\n,Now:" + GetNow());
	}

	public DateTime GetNow()
	{
		// Example: Reset at 10 s of real time with 12:00:00, then at 25 s this returns 12:00:15.
		return mNowTime + TimeSpan.FromSeconds( Time.realtimeSinceStartup - mStartupTime );
	}

	public DateTime GetApiTime()
	{
		return mNowTime;
	}

	/// <summary>
	/// 現在時刻の日付をチェックする.
	/// </summary>
	/// <param name="startDate">allow from date.</param>
	/// <param name="endDate">deny on end date.</param>
	/// <returns>true: allow in range / false: deny out of range.</returns>
	public bool IsActiveDate( string startDate, string endDate )
	{
		DateTime nowTime = GetNow();

		// 開始する前は false
		DateTime dtStart;
		if ( !string.IsNullOrEmpty(startDate) && DateTime.TryParse(startDate, out dtStart) )
		{
			if ( nowTime < dtStart ) return false;
		}

		// 終了日は false
		DateTime dtEnd;
		if ( !string.IsNullOrEmpty(endDate) && DateTime.TryParse(endDate, out dtEnd) )
		{
			// The end time itself still counts as active, since only times strictly after it
			// return false; an empty or unparsable bound is skipped.
			if ( dtEnd < nowTime ) return false;
		}

		return true;
	}

	/// <summary>
	/// ゲーム内の日数として扱う日付を返す
	/// </summary>
	/// <remarks>
	/// 例えば02/26/2099 00:00:00となる端末時刻を渡すと02/25/2099 19:00:00が返ってくる
	/// </remarks>
	public DateTime GetGameTime()
	{
		return this.GetNow().AddHours(-GAME_DATE_CHANGE_HOUR);
	}

	/// <summary>
	/// ゲーム内の曜日として扱う、ゲーム内時間の曜日を返す
	/// </summary>
	/// <remarks>
	/// 例えば、日曜の早朝04:00:00が渡された場合は、土曜日が帰ってくる
	/// </remarks>
	public int GetGameWeek()
	{
		int ret = (int)GetGameTime().DayOfWeek;
		// DayOfWeek gives 0 for Sunday, which is swapped for GameWeek.Sunday; with the five-hour
		// shift, Sunday 04:00 reports Saturday.
		if (ret == 0)
		{
			ret = GameWeek.Sunday;
		}
		return ret;
	}
}
