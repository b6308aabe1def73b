// Stand-in for the Unity engine's application, log and platform types (the engine itself is not
// rebuilt): the log goes to standard output and to the one registered callback.
using System;

namespace UnityEngine
{
  public enum RuntimePlatform
  {
    OSXPlayer,
    WindowsPlayer,
    LinuxPlayer,
  }

  public enum LogType
  {
    Error,
    Assert,
    Warning,
    Log,
    Exception,
  }

  public static class Application
  {
    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    private static LogCallback s_logCallback;

    /// <summary>
    /// True, as in a player; a host sets false to act as the editor.
    /// </summary>
    public static bool isPlaying = true;

    public static RuntimePlatform platform =
      OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
      : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer
      : RuntimePlatform.LinuxPlayer;

    /// <summary>
    /// One callback at a time: a new one replaces the one before.
    /// </summary>
    public static void RegisterLogCallbackThreaded(LogCallback handler)
    {
      s_logCallback = handler;
    }

    internal static void Log(string condition, string stackTrace, LogType type)
    {
      Console.WriteLine("{0}: {1}", type, condition);
      s_logCallback?.Invoke(condition, stackTrace, type);
    }
  }

  public static class Debug
  {
    public static void Log(object message)
    {
      Application.Log(Convert.ToString(message), string.Empty, LogType.Log);
    }

    public static void LogWarning(object message)
    {
      Application.Log(Convert.ToString(message), string.Empty, LogType.Warning);
    }

    public static void LogError(object message)
    {
      Application.Log(Convert.ToString(message), string.Empty, LogType.Error);
    }

    public static void LogException(Exception exception)
    {
      Application.Log(exception.Message, exception.StackTrace, LogType.Exception);
    }

    public static void LogException(Exception exception, Object context)
    {
      LogException(exception);
    }
  }
}
