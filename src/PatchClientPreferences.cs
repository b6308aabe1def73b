/// <summary>
/// The patcher's settings, as a fresh install has them.
/// </summary>
class PatchClientPreferences
{
    public int P2PListenPort = 6881;
    public bool UseBitTorrent = true;

    /// <summary>
    /// Bytes per second; 0 is no limit.
    /// </summary>
    public int MaxUploadSpeed = 0;
}
