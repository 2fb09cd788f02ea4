using UnityEngine;
using System;

/// <summary>
/// Utils functions
/// </summary>
public static class Utils
{

    #region Logging


    // Logging
    public enum eLogLevel
    {
        NORMAL,		// Just a normal log
        WARNING,	// Warning
        ERROR 		// Error
    };


    /// <summary>
    /// Log wrapper for Unity debug log
    /// </summary>
    /// <param name="text">Text to log</param>
    public static void DebugLog(String text)
    {
        // Debug.isDebugBuild is true in the editor and in development builds, so release builds
        // drop these messages.
        if (Debug.isDebugBuild)
            Debug.Log(text);
    }


    /// <summary>
    /// Log wrapper for Unity warning log
    /// </summary>
    /// <param name="text">Text to log</param>
    public static void DebugLogWarning(String text)
    {
        if (Debug.isDebugBuild)
            Debug.LogWarning(text);
    }

    
    /// <summary>
    /// Log wrapper for Unity error log
    /// </summary>
    /// <param name="text">Text to log</param>
    public static void DebugLogError(String text)
    {
        if (Debug.isDebugBuild)
            Debug.LogError(text);
    }
    
    
    /// <summary>
    /// Log wrapper for Unity Exception log
    /// </summary>
    public static void DebugLogException(Exception exception, UnityEngine.Object context)
    {
        // In release builds the exception is neither logged nor rethrown.
        if (Debug.isDebugBuild)
            Debug.LogException(exception, context);
    }
    #endregion

}
