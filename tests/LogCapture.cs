/*
 * Captures logging for the lifetime of one test. The constructor redirects standard output into a
 * synchronized StringWriter and registers a threaded log callback. Dispose clears the callback and
 * restores the console writer saved at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Collects what the engine's log hands its callback, and what reaches standard output.
/// </summary>
sealed class LogCapture : IDisposable
{
  private readonly TextWriter m_console = Console.Out;
  private readonly StringWriter m_output = new StringWriter();

  public readonly List<(string Condition, string StackTrace, LogType Type)> Entries = new List<(string, string, LogType)>();

  public LogCapture()
  {
    Console.SetOut(TextWriter.Synchronized(m_output));
    Application.RegisterLogCallbackThreaded((condition, stackTrace, type) =>
    {
      // The threaded callback may run on other threads, so each addition takes the lock.
      lock (Entries)
      {
        Entries.Add((condition, stackTrace, type));
      }
    });
  }

  public string Output
  {
    get { return m_output.ToString(); }
  }

  public void Dispose()
  {
    Application.RegisterLogCallbackThreaded(null);
    Console.SetOut(m_console);
  }
}
