/*
 * Logging entry points whose calls the compiler drops unless the ENABLE_LOG symbol is defined, so
 * their arguments are not even evaluated without it. When compiled in, each method first asks
 * CheckIfLog. CheckIfLog returns true only when the ApplicationManager singleton exists,
 * AppDebugIniUtility is instantiated and its IsDebugEnabled flag is set.
 */
using UnityEngine;
using BelmeZa;
using System.Diagnostics;

public class DebugNex
{

    [Conditional("ENABLE_LOG")]
    public static void Log(object aMessage)
    {
        if (CheckIfLog())
        {
        }
    }

    [Conditional("ENABLE_LOG")]
    public static void Log(object aMessage, Object aObject)
    {
        if (CheckIfLog())
        {
        }
    }



    [Conditional("ENABLE_LOG")]
    public static void LogWarning(object aMessage)
    {
        if (CheckIfLog())
        {
        }
    }
    [Conditional("ENABLE_LOG")]
    public static void LogWarning(object aMessage, Object aObject)
    {
        if (CheckIfLog())
        {
        }
    }


    [Conditional("ENABLE_LOG")]
    public static void LogError(object aMessage)
    {
        if (CheckIfLog())
        {
        }
    }
    [Conditional("ENABLE_LOG")]
    public static void LogError(object aMessage, Object aObject)
    {
        if (CheckIfLog())
        {
        }
    }

    /// <summary>
    /// ApplicationManager is checked first, so AppDebugIniUtility is never queried before that
    /// singleton exists; either absence returns false rather than failing.
    /// </summary>
    static bool CheckIfLog()
    {
        if (MonoSingleton<ApplicationManager>.IsInstantiated)
        {
            if (AppDebugIniUtility.IsInstanciated)
            {
                return AppDebugIniUtility.Instance.IsDebugEnabled;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }
}
