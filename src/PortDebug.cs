// PortDebug.cs
// Custom Debug wrapper which uses Logger instead
//

using Quavolia.Photon;
using System;

/// <summary>
/// Offers the same method names as UnityEngine.Debug but sends each call to a logger from
/// LogManager. Log maps to Debug, LogWarning to Warn and LogError to Error.
/// </summary>
public static class PortDebug
{
    /// <summary>
    /// One logger serves every call. With UnityLogger it writes back through UnityEngine.Debug, so
    /// output still reaches Unity's log callbacks.
    /// </summary>
    private static ILogger m_loggerInstance = LogManager.GetCurrentClassLogger();

    public static void Log(object message)
    {
        m_loggerInstance.Debug(message);
    }

    /// <summary>
    /// The context object is accepted but not passed on; the same holds for the LogWarning and
    /// LogError overloads that take a context.
    /// </summary>
    public static void Log(object message, UnityEngine.Object context)
    {
        m_loggerInstance.Debug(message);
    }

    public static void LogFormat(String format, params object[] args)
    {
        m_loggerInstance.DebugFormat(format, args);
    }

    /// <summary>
    /// The provider controls the culture used to format the arguments, such as numbers and dates.
    /// </summary>
    public static void LogFormat(System.IFormatProvider provider, String format, params object[] args)
    {
        m_loggerInstance.DebugFormat(provider, format, args);
    }

    public static void LogWarning(object message)
    {
        m_loggerInstance.Warn(message);
    }

    public static void LogWarning(object message, UnityEngine.Object context)
    {
        m_loggerInstance.Warn(message);
    }

    public static void LogWarningFormat(String format, params object[] args)
    {
        m_loggerInstance.WarnFormat(format, args);
    }

    public static void LogWarningFormat(System.IFormatProvider provider, String format, params object[] args)
    {
        m_loggerInstance.WarnFormat(provider, format, args);
    }

    public static void LogError(object message)
    {
        m_loggerInstance.Error(message);
    }

    public static void LogError(object message, UnityEngine.Object context)
    {
        m_loggerInstance.Error(message);
    }

    public static void LogErrorFormat(String format, params object[] args)
    {
        m_loggerInstance.ErrorFormat(format, args);
    }

    public static void LogErrorFormat(System.IFormatProvider provider, String format, params object[] args)
    {
        m_loggerInstance.ErrorFormat(provider, format, args);
    }

    public static void LogException(System.Exception e)
    {
        // No message: as with UnityEngine.Debug.LogException, only the exception is logged.
        m_loggerInstance.Error(null, e);
    }
}
