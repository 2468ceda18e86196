/*
 * Logs an exception as an error, then pauses game time with timeScale zero.
 */
using UnityEngine;
using System;

public sealed class ReplacementException
{
    //例外
    public static void Throw(Exception exception)
    {
        UnityEngine.Debug.LogErrorFormat("ExceptionThrow : {0}", exception.ToString());
        Time.timeScale = 0;
    }
}
