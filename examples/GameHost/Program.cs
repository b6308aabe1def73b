// The start: plays the engine's part (a scene and its frames) and, with --torrent FILE --dir DIR,
// the patcher's part, driving the project's own classes through the stand-ins under stubs/.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Quavolia.SotA.Operations;
using UnityEngine;

static class Program
{
  /// <summary>
  /// Set by the input thread when console input ends and read by the frame loop; volatile makes
  /// sure the loop sees that write.
  /// </summary>
  private static volatile bool s_inputEnded;

  static void Main(string[] args)
  {
    // The scene, as the engine loads it: each object's fields are set before it wakes.
    var theme = new GameObject("Theme");
    theme.SetActive(false);
    theme.AddComponent<UITheme>().m_fontEntries = new[]
    {
      FontEntry("Body", new UITheme.FontStyle { m_font = new GameObject("Body font").AddComponent<UIFont>() }),
      FontEntry("Title", new UITheme.FontStyle
      {
        m_font = new GameObject("Title font").AddComponent<UIFont>(),
        m_fontColor = new Color(1f, 0.8f, 0.2f, 1f),
        m_shadow = true,
        m_shadowDistance = 2,
      }),
    };
    theme.SetActive(true);

    var labels = new GameObject("Labels");
    labels.SetActive(false);
    UILabel buildLabel = labels.AddComponent<UILabel>();
    labels.AddComponent<UILabel>().text = "Welcome";
    labels.AddComponent<UIThemedLabel>().FontTheme = "Title";
    labels.AddComponent<BuildLabelUI>().buildLabel = buildLabel;
    labels.SetActive(true);

    var logging = new GameObject("Logging");
    // Prints each item's text on every change; the old news is not used.
    logging.AddComponent<NetworkLogging>().NewsOfTheDayChanged += (oldNews, news) =>
    {
      foreach (var item in news)
      {
        Console.WriteLine("News: " + item.GetValueAsString(MessageOfTheDayParameter.kTextPropertyKey));
      }
    };

    GameObject[] scene = { theme, labels, logging };
    Send(scene, "Start");
    // Runs after Start has reached every object, so these are the values the labels end up with.
    foreach (UILabel label in labels.GetComponents<UILabel>())
    {
      Console.WriteLine("Label \"{0}\": font {1}, color {2}, shadow {3} {4} {5}", label.text,
        label.bitmapFont.gameObject.name, label.color, label.effectStyle, label.effectColor, label.effectDistance);
    }

    // Null unless both --torrent and --dir are given with a value each; the frame loop and the
    // shutdown then skip the patcher.
    MonoTorrentManager patcher = StartPatcher(Option(args, "--torrent"), Option(args, "--dir"));

    // The frames, ten a second; each line of input is the game's own output.
    var input = new ConcurrentQueue<string>();
    // A background thread, so a ReadLine still waiting on input does not keep the process alive
    // once Main returns.
    new Thread(() =>
    {
      for (string line; (line = Console.ReadLine()) != null; )
      {
        input.Enqueue(line);
      }
      s_inputEnded = true;
    }) { IsBackground = true }.Start();

    // Stays at MaxValue until input ends; after that the loop runs about two more seconds, roughly
    // 20 frames at 100 ms, so queued lines are still logged.
    DateTime end = DateTime.MaxValue;
    string progress = null;
    while (DateTime.Now < end)
    {
      Send(scene, "Update");
      // Each frame empties the queue, passing along every line that arrived since the last frame.
      for (string line; input.TryDequeue(out line); )
      {
        Debug.Log(line);
      }
      if (patcher != null)
      {
        patcher.PollWatchedTorrent();
        string now = string.Format("Progress {0:F1}%, down {1} B/s, up {2} B/s, uploaded {3} B",
          patcher.ActiveDownloadProgressPercent, patcher.GlobalDownloadSpeed, patcher.GlobalUploadSpeed, patcher.TotalBytesUploaded);
        // Prints only when the text changes, so steady progress is not repeated every 100 ms.
        if (now != progress)
        {
          Console.WriteLine(progress = now);
        }
      }
      // The MaxValue check sets the deadline once instead of pushing it back every frame.
      if (s_inputEnded && end == DateTime.MaxValue)
      {
        end = DateTime.Now.AddSeconds(2);
      }
      Thread.Sleep(100);
    }

    Send(scene, "OnDestroy");
    patcher?.Shutdown();
  }

  private static MonoTorrentManager StartPatcher(string torrent, string dir)
  {
    if (torrent == null || dir == null)
    {
      return null;
    }
    var patcher = new MonoTorrentManager(new PatchClientPreferences());
    // Start goes first; the calls after it work on the started manager.
    patcher.Start(Path.Combine(dir, "dht.nodes"), dir);
    patcher.SeedOldTorrents();
    Console.WriteLine("Download size: {0} bytes", patcher.GetDownloadSizeForTorrent(torrent));
    Console.WriteLine("AddTorrent: {0}", patcher.AddTorrent(torrent));
    Console.WriteLine("State: {0}, progress {1:F1}%", patcher.WatchedTorrent?.State, patcher.ActiveDownloadProgressPercent);
    return patcher;
  }

  private static UITheme.FontEntry FontEntry(string name, UITheme.FontStyle style)
  {
    return new UITheme.FontEntry { m_name = name, m_style = style };
  }

  private static void Send(GameObject[] scene, string methodName)
  {
    foreach (GameObject gameObject in scene)
    {
      gameObject.SendMessage(methodName);
    }
  }

  private static string Option(string[] args, string name)
  {
    int index = Array.IndexOf(args, name);
    // Only the first occurrence counts, and a name with no value after it gives null. With args
    // "--torrent", "a.torrent", "--dir", --dir is at index 2 and 3 is not less than 3, so the
    // result is null.
    return index >= 0 && index + 1 < args.Length ? args[index + 1] : null;
  }
}
