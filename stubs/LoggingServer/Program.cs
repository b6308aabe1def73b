// Plain stand-in for the game's logging server: the console program. Options: --port (5057 by
// default) on 127.0.0.1, and --news FILE, a bag such as {"m":[{"t":"...","l":true}]}.
using System;
using System.Threading;

namespace LoggingServerStandIn
{
  public static class Program
  {
    public static void Main(string[] args)
    {
      int port = 5057;
      string newsFile = null;
      for (int i = 0; i + 1 < args.Length; i += 2)
      {
        if (args[i] == "--port")
        {
          port = int.Parse(args[i + 1]);
        }
        else if (args[i] == "--news")
        {
          newsFile = args[i + 1];
        }
      }
      using (new LoggingServer(port, newsFile, Console.Out))
      {
        Console.WriteLine("Logging server stand-in on 127.0.0.1:{0}", port);
        Thread.Sleep(Timeout.Infinite);
      }
    }
  }
}
