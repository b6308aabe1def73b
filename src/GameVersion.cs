using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The version of this build. The build server stamps Build and Date (dotnet build
/// -p:BuildNumber=N); a build without a number, as committed to source control, is Build 0.
/// </summary>
public static class GameVersion
{
  public static int Build = int.Parse(Stamp("BuildNumber"));
  public static string Date = Stamp("BuildDate");

  /// <summary>
  /// The player the code runs as, such as Linux.
  /// </summary>
  public static string Platform
  {
    get { return Application.platform.ToString().Replace("Player", string.Empty); }
  }

  public static int Bit
  {
    get { return System.IntPtr.Size * 8; }
  }

  private static string Stamp(string key)
  {
    return typeof(GameVersion).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value;
  }
}
