/*
 * Logging contract with three levels, debug, warn and error. Each level has a plain message, a
 * message with an exception, and format-string variants with an optional format provider. The
 * Is...Enabled flags can be checked before building a message for a level.
 */
using System;

namespace Quavolia.Photon
{
  /// <summary>
  /// The Team Server logger interface
  /// </summary>
  public interface ILogger
  {
    // ------------------------------------------------------------------ //
    // Properties
    // ------------------------------------------------------------------ //
    bool IsDebugEnabled { get; }
    bool IsWarnEnabled { get; }
    bool IsErrorEnabled { get; }

    // ------------------------------------------------------------------ //
    // Methods
    // ------------------------------------------------------------------ //
    void Debug(object message);
    void Debug(object message, Exception exception);

    void DebugFormat(string format, params object[] args);
    /// <summary>
    /// The provider controls culture-specific formatting of args, as in string.Format.
    /// </summary>
    void DebugFormat(IFormatProvider provider, string format, params object[] args);

    void Warn(object message);
    void Warn(object message, Exception exception);

    void WarnFormat(string format, params object[] args);
    void WarnFormat(IFormatProvider provider, string format, params object[] args);

    void Error(object message);
    void Error(object message, Exception exception);

    void ErrorFormat(string format, params object[] args);
    void ErrorFormat(IFormatProvider provider, string format, params object[] args);
  }
}
