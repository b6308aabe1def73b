/*
 * Supplies the ILogger used by these classes. UnityLogger forwards each level to the matching
 * UnityEngine.Debug call (Log, LogWarning, LogError), guarded by a per-level enable flag.
 * LogManager hands out a new UnityLogger on every request, so switching a level off affects only
 * the holder of that instance. The format methods check the flag before calling string.Format, so
 * a disabled level skips the formatting work.
 */
using System;

namespace Quavolia.Photon
{
    public class UnityLogger : ILogger
    {
        public UnityLogger()
        {
            // All three levels start enabled; any of them can be switched off later through its
            // setter.
            IsErrorEnabled 
                 = IsWarnEnabled
                 = IsDebugEnabled
                 = true;
        }

        #region ILogger implementation
        public bool IsDebugEnabled { get; set; }
        public bool IsWarnEnabled { get; set; }
        public bool IsErrorEnabled { get; set; }

        public void Debug(object message)
        {
            if (IsDebugEnabled)
            {
                UnityEngine.Debug.Log(message);
            }
        }

        /// <summary>
        /// Logs the message first when one is given, then the exception as a separate entry.
        /// </summary>
        public void Debug(object message, Exception exception)
        {
            if (IsDebugEnabled)
            {
                if (message != null)
                {
                    UnityEngine.Debug.Log(message);
                }
                UnityEngine.Debug.LogException(exception);
            }
        }

        public void DebugFormat(String format, params object[] args)
        {
            if (IsDebugEnabled)
            {
                // string.Format throws FormatException when the format refers to an argument index
                // that args does not have.
                UnityEngine.Debug.Log(string.Format(format, args));
            }
        }

        public void DebugFormat(System.IFormatProvider provider, String format, params object[] args)
        {
            if (IsDebugEnabled)
            {
                UnityEngine.Debug.Log(string.Format(provider, format, args));
            }
        }

        public void Warn(object message)
        {
            if (IsWarnEnabled)
            {
                UnityEngine.Debug.LogWarning(message);
            }
        }

        /// <summary>
        /// Like the Debug overload, but the message goes out as a warning; the exception is still
        /// logged through LogException.
        /// </summary>
        public void Warn(object message, Exception exception)
        {
            if (IsWarnEnabled)
            {
                if (message != null)
                {
                    UnityEngine.Debug.LogWarning(message);
                }
                UnityEngine.Debug.LogException(exception);
            }
        }

        public void WarnFormat(String format, params object[] args)
        {
            if (IsWarnEnabled)
            {
                UnityEngine.Debug.LogWarning(string.Format(format, args));
            }
        }

        public void WarnFormat(System.IFormatProvider provider, String format, params object[] args)
        {
            if (IsWarnEnabled)
            {
                UnityEngine.Debug.LogWarning(string.Format(provider, format, args));
            }
        }

        public void Error(object message)
        {
            if (IsErrorEnabled)
            {
                UnityEngine.Debug.LogError(message);
            }
        }

        public void Error(object message, Exception exception)
        {
            if (IsErrorEnabled)
            {
                if (message != null)
                {
                    UnityEngine.Debug.LogError(message);
                }
                // The message is also the exception's context when it is a UnityEngine.Object.
                UnityEngine.Debug.LogException(exception, message as UnityEngine.Object);
            }
        }

        public void ErrorFormat(String format, params object[] args)
        {
            if (IsErrorEnabled)
            {
                UnityEngine.Debug.LogError(string.Format(format, args));
            }
        }

        public void ErrorFormat(System.IFormatProvider provider, String format, params object[] args)
        {
            if (IsErrorEnabled)
            {
                UnityEngine.Debug.LogError(string.Format(provider, format, args));
            }
        }
        #endregion
    }

    public static class LogManager
    {
        /// <summary>
        /// Returns a fresh UnityLogger on every call. Nothing is cached, and the calling class is
        /// not inspected.
        /// </summary>
        public static ILogger GetCurrentClassLogger()
        {
            return new UnityLogger();
        }
    }
}
