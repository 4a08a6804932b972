using System;
using UnityEngine;

/// <summary>
/// Game-wide log switch: a line reaches Debug only when State holds its level. DataManager sets
/// State (All in the editor, Log | Exception on devices, so warnings are then dropped).
/// </summary>
public class Logger
{
    [Flags]
    public enum Mask
    {
        Log = 1,
        Warning = 2,
        Exception = 4,
        All = Log | Warning | Exception,
    }

    public static Mask State = Mask.All;

    public static void Log(string message)
    {
        if ((State & Mask.Log) != 0)
        {
            Debug.Log(message);
        }
    }

    public static void Warning(string message)
    {
        if ((State & Mask.Warning) != 0)
        {
            Debug.LogWarning(message);
        }
    }

    // Errors are what the callers report from caught exceptions.
    public static void Error(string message)
    {
        if ((State & Mask.Exception) != 0)
        {
            Debug.LogError(message);
        }
    }
}
