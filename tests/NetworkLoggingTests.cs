/*
 * Drives the NetworkLogging component frame by frame against a local logging server on port 5057.
 * The server reads its news from a temp file and writes each received line to a StringWriter.
 * Tests add the component, log through Debug, and pump Update until the expected server lines or
 * events appear. Dispose sends OnDestroy to the component before stopping the server.
 */
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Threading;
using ExitGames.Client.Photon;
using LoggingServerStandIn;
using Quavolia.Common.Network;
using UnityEngine;
using Xunit;

/// <summary>
/// NetworkLogging against the logging server stand-in on 127.0.0.1:5057, which the hosts entry
/// for logging-host.example points at.
/// </summary>
public sealed class NetworkLoggingTests : IDisposable
{
  private readonly string m_newsFile = Path.GetTempFileName();
  private readonly StringWriter m_serverOutput = new StringWriter();
  private readonly GameObject m_gameObject = new GameObject("Logging");
  private LoggingServer m_server;

  public void Dispose()
  {
    m_gameObject.SendMessage("OnDestroy");
    m_server?.Dispose();
    File.Delete(m_newsFile);
  }

  private string[] ServerLines
  {
    get
    {
      lock (m_serverOutput)
      {
        // Empty entries are dropped, so a trailing newline adds no line.
        return m_serverOutput.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
      }
    }
  }

  /// <summary>
  /// The news file is written before the server starts, and tests rewrite it later to change the
  /// news.
  /// </summary>
  private void StartServer(string news)
  {
    File.WriteAllText(m_newsFile, news);
    m_server = new LoggingServer(5057, m_newsFile, TextWriter.Synchronized(m_serverOutput));
  }

  /// <summary>
  /// Runs frames until the condition holds, as the engine runs Update.
  /// </summary>
  private void RunFramesUntil(Func<bool> condition)
  {
    // Pumps Update about every 10 ms for up to 10 seconds. The final assertion makes a timeout
    // fail the test rather than let it continue.
    for (var time = Stopwatch.StartNew(); !condition() && time.ElapsedMilliseconds < 10000; Thread.Sleep(10))
    {
      m_gameObject.SendMessage("Update");
    }
    Assert.True(condition());
  }

  private static string News(params string[] ids)
  {
    // For example, News("a","b") gives {"m":[{"t":"a","l":true},{"t":"b","l":true}]}.
    return "{\"m\":[" + string.Join(",", ids.Select(id => "{\"t\":\"" + id + "\",\"l\":true}")) + "]}";
  }

  [Fact]
  public void SendsTheSystemInfoTheStartupLineAndEachLineLoggedAfter()
  {
    StartServer("{}");
    m_gameObject.AddComponent<NetworkLogging>();
    Debug.LogWarning("first line");

    // Three lines arrive: the system info, the startup line with build label, local time and
    // patch, then the warning.
    RunFramesUntil(() => ServerLines.Length == 3);

    string[] lines = ServerLines;
    Assert.StartsWith("Log SystemInfo: graphicsDeviceName=\"none\", graphicsMemorySize=0,", lines[0]);
    Assert.Equal("Log " + BuildLabelUI.LabelText + ", LocalTime=", lines[1].Substring(0, lines[1].IndexOf('=') + 1));
    Assert.EndsWith(", Patch=disco-banana.1", lines[1]);
    Assert.Equal("Warning first line", lines[2]);
  }

  [Fact]
  public void DropsRepeatsAndSkippedRenderingAddsStackTracesAndCutsLongLines()
  {
    StartServer("{}");
    m_gameObject.AddComponent<NetworkLogging>();
    Debug.Log("again");
    Debug.Log("again");
    Debug.Log("Skipped rendering frame");
    try
    {
      throw new InvalidOperationException("broken");
    }
    catch (InvalidOperationException e)
    {
      Debug.LogException(e);
    }
    Debug.Log(new string('x', 9000));
    Debug.Log("again");

    // Six lines arrive in all: the two startup lines and four kept entries. The immediate repeat
    // of "again" and the skipped-rendering line are dropped, while the later "again" that follows
    // other lines is sent.
    RunFramesUntil(() => ServerLines.Length == 6);

    string[] lines = ServerLines.Skip(2).ToArray();
    Assert.Equal("Log again", lines[0]);
    Assert.StartsWith("Exception broken    at NetworkLoggingTests.", lines[1]);
    // The 9000-character message is cut to its first 8192 characters followed by " ...".
    Assert.Equal("Log " + new string('x', 8192) + " ...", lines[2]);
    Assert.Equal("Log again", lines[3]);
  }

  [Fact]
  public void AfterAConnectionErrorBacksOffAndDropsLines()
  {
    NetworkLogging logging = m_gameObject.AddComponent<NetworkLogging>();
    using (var log = new LogCapture())
    {
      // No server is running yet, so connecting fails, and this console message marks that
      // failure.
      RunFramesUntil(() => log.Output.Contains("NetworkLogging: OnStatusChanged:ExceptionOnConnect"));
    }
    // Even once the server is up, 20 frames of about 10 ms bring no reconnect, and the line logged
    // meanwhile is not sent.
    StartServer("{}");
    Debug.Log("dropped");
    for (int frame = 0; frame < 20; frame++)
    {
      m_gameObject.SendMessage("Update");
      Thread.Sleep(10);
    }

    Assert.Equal(PeerStateValue.Disconnected, logging.Peer.PeerState);
    Assert.Empty(ServerLines);
  }

  [Fact]
  public void NewsOfTheDayReplacesServerMessagesAndRaisesItsChange()
  {
    StartServer(News("a"));
    NetworkLogging logging = m_gameObject.AddComponent<NetworkLogging>();
    var changes = new List<(JSONPropertyBag[] Old, JSONPropertyBag[] New)>();
    logging.NewsOfTheDayChanged += (oldNews, newNews) => changes.Add((oldNews, newNews));

    RunFramesUntil(() => changes.Count == 1);
    Assert.Empty(changes[0].Old);
    Assert.Equal("a", logging.ServerMessages.GetValueAsJSONPropertyBagArray("m")[0].GetValueAsString("t"));

    File.WriteAllText(m_newsFile, News("b"));
    // The rewritten file is picked up and raises a second change carrying the old and new arrays.
    RunFramesUntil(() => changes.Count == 2);
    Assert.Equal("a", changes[1].Old[0].GetValueAsString("t"));
    Assert.Equal("b", changes[1].New[0].GetValueAsString("t"));
  }

  [Fact]
  public void NewsWithTheSameIdsReplacesServerMessagesButRaisesNothing()
  {
    StartServer(News("a", "b"));
    NetworkLogging logging = m_gameObject.AddComponent<NetworkLogging>();
    int changes = 0;
    logging.NewsOfTheDayChanged += (oldNews, newNews) => changes++;
    RunFramesUntil(() => changes == 1);

    // The same ids appear in the other order, with every "l" flipped to false. The stored messages
    // change, but since the ids match, no event is raised.
    File.WriteAllText(m_newsFile, News("b", "a").Replace("true", "false"));
    RunFramesUntil(() => !logging.ServerMessages.GetValueAsJSONPropertyBagArray("m")[0].GetValueAsBoolean("l"));

    Assert.Equal(1, changes);
  }
}
