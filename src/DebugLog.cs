/*
 * Holds one captured log entry and formats it as a rich-text line for the in-game console.
 */
using UnityEngine;
using System;

// デバッグログの全情報
public class DebugLog
{
    public string ToString()
    {
        // Timestamps use "yyyy/MM/dd HH:mm:ss.fff". Asserts, errors and exceptions gain both stack
        // traces and red color, while warnings are only colored yellow.
        string formatStr = this.timeStamp.ToString("yyyy/MM/dd HH:mm:ss.fff") + " " + this.condition;
        if (LogType.Assert == this.type || LogType.Error == this.type || LogType.Exception == this.type)
        {
            formatStr = "<color=red>" + formatStr + "\n[stackTrace]" + stackTrace + "\n[systemStackTrace]" + this.systemStackTrace + "</color>";
        }

        if (LogType.Warning == this.type)
        {
            formatStr = "<color=yellow>" + formatStr + "</color>";
        }

        return formatStr;
    }

    private const string formatStr = "{4}\n[condition]{0}[stackTrace]{1}[systemStackTrace]{2}[type]{3}";
    public string condition;
    public string stackTrace;
    public string systemStackTrace;
    public LogType type;
    public DateTime timeStamp;
}
