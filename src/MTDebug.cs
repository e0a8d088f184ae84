using UnityEngine;

/// <summary>
/// The game's log calls, written to the engine log.
/// </summary>
public static class MTDebug
{
    public static void LogError(object message)
    {
        Debug.LogError(message);
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
        Debug.LogErrorFormat(format, args);
    }
}
