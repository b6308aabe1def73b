// Stand-in for the Unity engine's SystemInfo (the engine itself is not rebuilt): what .NET tells of
// this machine, and none, 0 or false for graphics, since no renderer runs here.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
  public static class SystemInfo
  {
    public static string graphicsDeviceName { get { return "none"; } }
    public static int graphicsMemorySize { get { return 0; } }
    public static int graphicsPixelFillrate { get { return 0; } }
    public static bool npotSupport { get { return false; } }
    public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
    public static int processorCount { get { return Environment.ProcessorCount; } }
    public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
    public static int supportedRenderTargetCount { get { return 0; } }
    public static bool supports3DTextures { get { return false; } }
    public static bool supportsComputeShaders { get { return false; } }
    public static bool supportsImageEffects { get { return false; } }
    public static bool supportsInstancing { get { return false; } }
    public static bool supportsRenderTextures { get { return false; } }
    public static bool supportsShadows { get { return false; } }
    public static int supportsStencil { get { return 0; } }
    public static bool supportsVertexPrograms { get { return false; } }

    /// <summary>
    /// In megabytes.
    /// </summary>
    public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
  }
}
