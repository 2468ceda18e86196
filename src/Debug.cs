/*
 * Replaces UnityEngine.Debug for unqualified calls in the global namespace. C# looks up a type in
 * the enclosing namespace before types brought in by using directives, so code such as Debug.Log
 * there binds to this class. The three properties forward to UnityEngine.Debug. Every method is
 * empty, so logs, asserts and breaks are dropped.
 */
using UnityEngine;

public static class Debug
{
    /// <summary>
    /// Both get and set forward, so this flag still reaches Unity.
    /// </summary>
    public static bool developerConsoleVisible { get { return UnityEngine.Debug.developerConsoleVisible; }  set { UnityEngine.Debug.developerConsoleVisible = value; } }

    public static bool isDebugBuild { get { return UnityEngine.Debug.isDebugBuild; } }

    public static ILogger logger{ get { return UnityEngine.Debug.logger; } }
    /// <summary>
    /// These are ordinary methods without a Conditional attribute. Callers still evaluate their
    /// arguments, such as string concatenation in a message, before the call is discarded.
    /// </summary>
    public static void Assert (bool condition)
    {
        // nop
    }

    /// <summary>
    /// Object here is UnityEngine.Object, since System is not imported. A Unity object passed as
    /// the second argument therefore picks this overload over the one taking object msg.
    /// </summary>
    public static void Assert (bool condition, Object context)
    {
        // nop
    }

    public static void Assert (bool condition, object msg)
    {
        // nop
    }

    public static void Assert (bool condition, object msg, Object context)
    {
        // nop
    }


    public static void AssertFormat (bool condition, string format, params object[] args)
    {
        // nop
    }


    public static void AssertFormat (bool condition, Object context, string format, params object[] args)
    {
        // nop
    }


    /// <summary>
    /// No pause happens, so execution simply continues past a Break call.
    /// </summary>
    public static void Break ()
    {
        // nop
    }

    public static void ClearDeveloperConsole ()
    {
        // nop
    }

    public static void Log (object msg)
    {
        // nop
    }

    public static void Log (object msg, Object context)
    {
        // nop
    }

    public static void LogAssertion (object msg)
    {
        // nop
    }

    public static void LogAssertion (object msg, Object context)
    {
        // nop
    }

    public static void LogAssertionFormat (string format, params object[] args)
    {
        // nop
    }

    public static void LogAssertionFormat (Object context, string format, params object[] args)
    {
        // nop
    }

    public static void LogError (object msg)
    {
        // nop
    }

    public static void LogError (object msg, Object context)
    {
        // nop
    }

    public static void LogErrorFormat (string format, params object[] args)
    {
        // nop
    }

    public static void LogErrorFormat (Object context, string format, params object[] args)
    {
        // nop
    }

    /// <summary>
    /// Exceptions passed here are neither logged nor rethrown.
    /// </summary>
    public static void LogException (System.Exception e)
    {
        // nop
    }

    public static void LogException (System.Exception e, Object context)
    {
        // nop
    }

    public static void LogFormat (string format, params object[] args)
    {
        // nop
    }

    public static void LogFormat (Object context, string format, params object[] args)
    {
        // nop
    }

    public static void LogWarning (object msg)
    {
        // nop
    }

    public static void LogWarning (object msg, Object context)
    {
        // nop
    }

    public static void LogWarningFormat (string format, params object[] args)
    {
        // nop
    }

    public static void LogWarningFormat (Object context, string format, params object[] args)
    {
        // nop
    }
}
