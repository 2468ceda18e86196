/*
 * Relays every Unity log message to LogCallback subscribers, hooking Unity once when the class is
 * first used.
 */
using UnityEngine;

/// <summary>
/// ログ出力を購読するためのコールバック登録クラス
/// </summary>
public static class LogCallbackRegister
{
    static LogCallbackRegister()
    {
        // The empty default keeps the invoke from being null.
        LogCallback = (condition, stackTrace, type) => { };
        Application.RegisterLogCallback(HandleLog);
    }

    public static event Application.LogCallback LogCallback;

    private static void HandleLog(string condition, string stackTrace, LogType type)
    {
        LogCallback(condition, stackTrace, type);
    }
}
