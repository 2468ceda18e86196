using System.Diagnostics;

/// <summary>
/// LogableDebug
/// デバッグログ用クラス
/// iPhoneなどで動作する際、メモリを使用しないように
/// </summary>
public static class XDebug
{
	/// <summary>
	/// ログを表示
	/// </summary>
	/// <param name="msg">表示するメッセージ</param>
	[Conditional("XDEBUG_TRACE_ON")]
	static public void Log(object msg)
	{
		// Calls to these methods, including argument evaluation, are removed at compile time
		// unless XDEBUG_TRACE_ON is defined, so release builds pay nothing for log strings.
		UnityEngine.Debug.Log(msg);
	}

	/// <summary>
	/// ワーニングログを表示
	/// </summary>
	/// <param name="msg">表示するメッセージ</param>
	[Conditional("XDEBUG_TRACE_ON")]
	static public void LogWarning(string msg)
	{
		UnityEngine.Debug.LogWarning(msg);
	}

	/// <summary>
	/// エラーログを表示
	/// </summary>
	/// <param name="msg">表示するメッセージ</param>
	[Conditional("XDEBUG_TRACE_ON")]
	static public void LogError(string msg)
	{
		UnityEngine.Debug.LogError(msg);
	}
}
