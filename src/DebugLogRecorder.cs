/*
 * Keeps the last 100 log messages in a static list, filled by a handler registered on
 * LogCallbackRegister.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Diagnostics;

public class DebugLogRecorder
{
    private const uint MaxCount = 100;

    /// <summary>
    /// デバッグログリストプロパティ
    /// </summary>
    public static List<DebugLog> Logs { get; private set; }

    /// <summary>
    /// 初期化
    /// </summary>
    public static void Init()
    {
        // The null check makes repeated Init calls harmless: the handler is registered only once.
        if (Logs == null)
        {
            Logs = new List<DebugLog>();
            LogCallbackRegister.LogCallback += LogCallBackHandler;
        }
    }

    /// <summary>
    /// log出力のコールバックメソッド
    /// </summary>
    /// <param name="condition">トレース</param>
    /// <param name="stackTrace">スタックトレース</param>
    /// <param name="type">ログタイプ</param>
    private static void LogCallBackHandler(string condition, string stackTrace, LogType type)
    {
        var systemStackTrace = new StackTrace(true);

        var log = new DebugLog();

        //128文字以上のログは省略して表示する
        if (condition.Length >= 128)
        {
            // A 200-character message, for example, is kept as its first 128 characters plus
            // "...".
            condition = condition.Substring(0, 128) + "...";
        }

        log.condition = condition;
        log.stackTrace = stackTrace;
        log.systemStackTrace = systemStackTrace.ToString();
        log.type = type;
        log.timeStamp = System.DateTime.Now;
        Logs.Add(log);
        // Drops the oldest entries until no more than 100 remain.
        while (MaxCount < Logs.Count)
        {
            Logs.RemoveAt(0);
        }
    }
}
