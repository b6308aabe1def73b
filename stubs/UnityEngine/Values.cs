// Stand-in for the Unity engine's value types, clock and random numbers (the engine itself is not
// rebuilt).
using System.Diagnostics;
using System.Globalization;

namespace UnityEngine
{
  public struct Color
  {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a)
    {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    public static Color white { get { return new Color(1, 1, 1, 1); } }
    public static Color black { get { return new Color(0, 0, 0, 1); } }

    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }
  }

  public struct Vector2
  {
    public float x, y;

    public Vector2(float x, float y)
    {
      this.x = x;
      this.y = y;
    }

    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
    }
  }

  public static class Time
  {
    private static readonly Stopwatch s_sinceStart = Stopwatch.StartNew();

    /// <summary>
    /// Seconds since start; only one level is ever loaded here.
    /// </summary>
    public static float timeSinceLevelLoad { get { return (float)s_sinceStart.Elapsed.TotalSeconds; } }
  }

  public static class Random
  {
    private static readonly System.Random s_random = new System.Random();

    public static float Range(float min, float max)
    {
      lock (s_random)
      {
        return min + (float)s_random.NextDouble() * (max - min);
      }
    }
  }
}
