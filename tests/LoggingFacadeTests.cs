/*
 * Checks that PortDebug and UnityLogger route messages to the engine log with the expected
 * LogType. LogCapture is used to see both the callback entries and the console text.
 */
using System;
using System.Globalization;
using Quavolia.Photon;
using UnityEngine;
using Xunit;

public class LoggingFacadeTests
{
  [Fact]
  public void PortDebug_EachLevelReachesTheConsoleAndTheCallbackWithItsType()
  {
    using (var log = new LogCapture())
    {
      PortDebug.Log("started");
      // German culture formats 1.5 with a decimal comma, hence "low 1,5".
      PortDebug.LogWarningFormat(CultureInfo.GetCultureInfo("de-DE"), "low {0}", 1.5);
      PortDebug.LogErrorFormat("failed {0}", 2);
      // Only the exception's message reaches the log, with type Exception.
      PortDebug.LogException(new InvalidOperationException("broken"));

      Assert.Equal(new[]
      {
        ("started", LogType.Log), ("low 1,5", LogType.Warning), ("failed 2", LogType.Error), ("broken", LogType.Exception),
      }, log.Entries.ConvertAll(e => (e.Condition, e.Type)));
      // Console lines take the form "Type: message". Carriage returns are removed so line endings
      // do not matter.
      Assert.Equal("Log: started\nWarning: low 1,5\nError: failed 2\nException: broken\n", log.Output.Replace("\r", ""));
    }
  }

  [Fact]
  public void UnityLogger_ALevelWhoseFlagIsOffLogsNothing()
  {
    var logger = new UnityLogger { IsWarnEnabled = false };
    using (var log = new LogCapture())
    {
      logger.Warn("hidden");
      logger.WarnFormat("hidden {0}", 1);
      logger.Warn("hidden", new Exception("hidden"));

      Assert.Empty(log.Entries);
    }
  }

  [Fact]
  public void UnityLogger_ExceptionOverloadsLogTheMessageFirst()
  {
    var logger = new UnityLogger();
    using (var log = new LogCapture())
    {
      logger.Debug("context", new Exception("first"));
      // With a null message only the exception entry is written. Debug logs at the plain Log type.
      logger.Debug(null, new Exception("second"));
      logger.Error("failed", new Exception("third"));

      Assert.Equal(new[]
      {
        ("context", LogType.Log), ("first", LogType.Exception), ("second", LogType.Exception), ("failed", LogType.Error),
        ("third", LogType.Exception),
      }, log.Entries.ConvertAll(e => (e.Condition, e.Type)));
    }
  }
}
