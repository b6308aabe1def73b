/*
 * Forwards the game's Unity log output to a remote logging server over a Photon UDP peer, and
 * keeps the server's news-of-the-day messages. Awake resolves the server address, creates the peer
 * and registers LogCallbackThreaded. That callback filters each Unity log line and queues it
 * through LogEvent into a locked backlog that any thread may fill. Update, on the main thread,
 * services the peer, connects when disconnected, and drains the backlog with one Request_Log per
 * message while connected. A connection error sets _receivedConnectionErrorTime, which stops
 * queuing and delays reconnecting; after a connect, the news request's response and later change
 * events both replace ServerMessages.
 */
using ExitGames.Client.Photon;
using Quavolia.Common.Network;
using Quavolia.Photon;
using Quavolia.SotA.LoggingServer;
using Quavolia.SotA.Operations;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using DateTime = System.DateTime;

/// <summary>
/// Implements the logging client's event and response interfaces, so it can be passed as the
/// receiver to RcvEvent and RcvOperationResponse. It also implements IPhotonPeerListener, so the
/// peer calls back into it while Update runs Service.
/// </summary>
class NetworkLogging : MonoBehaviour, LoggingClientInterface_client.IEvent, LoggingClientInterface_client.IOperationResponse, IPhotonPeerListener
{
    /// <summary>
    /// Host name resolved in Awake, where port 5057 is appended.
    /// </summary>
    public const string kDefaultAddress = "logging-host.example";

    /// <summary>
    /// 300 seconds. With the random offset set in OnStatusChanged, the pause after an error lasts
    /// between 240 and 300 seconds.
    /// </summary>
    private const float kReconnectTimeSec = 5 * 60.0f;

    private string                      _serverAddress;
    private PhotonPeer                  _peer;
    private LoggingClientInterface_client  _loggingClientInterface;
    /// <summary>
    /// Set while a message is being sent. Anything logged during the send re-enters the log
    /// callback on the sending thread, and this flag keeps it from being queued again; it is kept
    /// per thread, so lines that other threads log meanwhile are still queued.
    /// </summary>
    [ThreadStatic]
    private static bool                 _recursionGuard;

    /// <summary>
    /// Lines waiting to be sent, oldest first. LogEvent fills it from any thread and
    /// SendQueuedMessages empties it on the main thread, each only while holding
    /// _messageBacklogLocker.
    /// </summary>
    private LinkedList<LogMessage> _messageBacklog = new LinkedList<LogMessage>();
    private object _messageBacklogLocker = new object();

    /// <summary>
    /// Zero means no current connection error. Any other value is a shifted Time.timeSinceLevelLoad
    /// stamp that pauses queuing and connecting until Update clears it.
    /// </summary>
    private float _receivedConnectionErrorTime;

    private static ILogger _log = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Last text queued by LogCallbackThreaded, used to drop a line that repeats it.
    /// </summary>
    private string _prevCondition;
    /// <summary>
    /// Last peer debug message, so consecutive repeats are logged only once.
    /// </summary>
    private string _prevDebugReturnMessage;

    /// <summary>
    /// Latest news-of-the-day bag from the server. It starts empty in Awake and is replaced whole
    /// on each response or change event.
    /// </summary>
    public JSONPropertyBag ServerMessages { get; protected set; }
    
    /// <summary>
    /// Raised with the old and new message arrays, only when HandleServerMessagesChanged finds the
    /// message texts differ.
    /// </summary>
    public event Action<JSONPropertyBag[], JSONPropertyBag[]> NewsOfTheDayChanged;
    
    private  struct LogMessage
    {
        public string       Condition;
        public LogType      Type;
    }

    public PhotonPeer Peer { get { return _peer; } }

    void IPhotonPeerListener.DebugReturn(DebugLevel level, string message)
    {
        if (message != _prevDebugReturnMessage)
        {
            _prevDebugReturnMessage = message;
            _log.Debug("NetworkLogging: " + message);
        }
    }

    void IPhotonPeerListener.OnEvent(EventData eventData)
    {
        var inMessage = new PortMessage(eventData);
        // Returns false when the client interface does not recognise the event; that case is only
        // logged.
        if (!_loggingClientInterface.RcvEvent(this, inMessage))
        {
            _log.DebugFormat("Unhandled event: {0}, Parameters: {1}",
                             inMessage.OpCode, inMessage.Parameters);
        }
    }

    void IPhotonPeerListener.OnOperationResponse(OperationResponse operationResponse)
    {
        var inMessage = new PortMessage(operationResponse);
        // A non-zero return code is an error: the response is logged and not passed to the client
        // interface.
        if (operationResponse.ReturnCode != 0)
        {
            string error = string.Format(
                "Received error response \"{0}\" for message={1}",
                operationResponse.DebugMessage,
                inMessage);
            _log.Warn(error);
            return;
        }
        if (operationResponse.DebugMessage != null)
        {
            _log.Debug("DEBUG Message: " + operationResponse.DebugMessage);
        }

        if (!_loggingClientInterface.RcvOperationResponse(this, inMessage))
        {
            _log.Warn("OnOperationResponse: UNKNOWN OpCode: " + inMessage.OpCode);
        }
    }

    void IPhotonPeerListener.OnStatusChanged(StatusCode statusCode)
    {
        switch (statusCode)
        {
        // Every successful connect, reconnects included, asks the server again for the news of the
        // day.
        case StatusCode.Connect:
            {
                _loggingClientInterface.Request_NewsOfTheDay(_peer);
            }
            break;
        case StatusCode.EncryptionEstablished:
            break;
        case StatusCode.Disconnect:
            break;

        // These error statuses start the reconnect pause. A plain Disconnect does not, so Update
        // tries to connect again on the next frame.
        case StatusCode.Exception_Hangup:
        case StatusCode.DisconnectByServer:
        case StatusCode.DisconnectByServerUserLimit:
        case StatusCode.DisconnectByServerLogic:
        case StatusCode.ExceptionOnConnect:
        case StatusCode.Exception:
            {
                _log.Debug("NetworkLogging: OnStatusChanged:" + statusCode);
                // Subtracting a random 0 to 60 seconds spreads retry times. Example: an error at
                // 1000 s with offset 20 stores 980, which Update clears once time passes 1280.
                _receivedConnectionErrorTime = Time.timeSinceLevelLoad - UnityEngine.Random.Range(0, 60f);
            }
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Unity's threaded log callback, which may run on any thread. It drops lines while a send runs
    /// on this thread or during the error pause, and appends the stack trace only for exceptions.
    /// </summary>
    private void LogCallbackThreaded(string condition, string stackTrace, LogType type)
    {
        if (_recursionGuard || _receivedConnectionErrorTime != 0)
            return;

        // The incoming condition is compared before any stack trace is appended, while
        // _prevCondition holds the text after appending.
        if (condition == _prevCondition)
            return; // silently ignore duplicate reports.

        if (condition.StartsWith("Skipped rendering"))
            return;

        if (stackTrace != null && type == LogType.Exception)
            condition = condition + " " + stackTrace;

        _prevCondition = condition;
        
        LogEvent(condition, type);
    }

    /// <summary>
    /// During the error pause a call empties the backlog instead of queuing. LogCallbackThreaded
    /// already returns early then, so only direct callers such as LogSystemInfo reach that branch.
    /// </summary>
    public void LogEvent(string message, LogType type)
    {
        if (_receivedConnectionErrorTime == 0)
        {
            if (string.IsNullOrEmpty(message))
                return;

            // Chop overly-long stack-traces...
            if (message.Length > 8192)
                message = message.Substring(0, 8192) + " ...";

            // Locked because LogCallbackThreaded may call this from several threads while
            // SendQueuedMessages removes nodes on the main thread.
            lock (_messageBacklogLocker)
            {
                _messageBacklog.AddLast(new LinkedListNode<LogMessage>(
                                             new LogMessage() {
                                                 Condition = message,
                                                 Type = type,
                                             }
                                         ));
            }
        }
        else
        {
            lock (_messageBacklogLocker)
            {
                _messageBacklog.Clear();
            }
        }
    }

    public void Awake()
    {
        // Resolved once at start. If the lookup fails or finds no IPv4 address, the host name
        // itself is used.
        _serverAddress = ResolveHost(kDefaultAddress) + ":5057";
        _peer = new PhotonPeer(this, ConnectionProtocol.Udp);
        // In milliseconds, so 30 seconds.
        _peer.DisconnectTimeout = 30 * 1000;
        // We want to limit how much network activity can happen.
        _peer.SentCountAllowance = 15;
        _loggingClientInterface = new LoggingClientInterface_client(_log);
        ServerMessages = new JSONPropertyBag();

        // From here on every Unity log line, including this class's own _log output, reaches
        // LogCallbackThreaded.
        Application.RegisterLogCallbackThreaded(LogCallbackThreaded);
        // Queued now and sent once the first connection is made.
        LogSystemInfo();
        PortDebug.Log(string.Format("{0}, LocalTime={1}, Patch={2}",
            BuildLabelUI.LabelText,
            DateTime.Now,
            AuthParameter.PatchVersion));
    }

    void Update()
    {
        // Ensure base networking functionality.
        _peer.Service();

        // Handle our own reconnect timer...
        if (_receivedConnectionErrorTime != 0)
        {
            var time = Time.timeSinceLevelLoad;
            // Clears the pause once its time is over. It also clears when time is below the stamp,
            // which happens because Time.timeSinceLevelLoad restarts at zero when a level loads.
            if (time < _receivedConnectionErrorTime || _receivedConnectionErrorTime + kReconnectTimeSec < time)
                _receivedConnectionErrorTime = 0;
        }

        // Connect if required
        if (_receivedConnectionErrorTime == 0 && _peer.PeerState == PeerStateValue.Disconnected)
        {
            // Connect does not wait for the result; the Connect status arrives later through
            // OnStatusChanged during Service.
            _peer.Connect(_serverAddress, "Logging");
        }

        // Handle backlog messages if any...
        SendQueuedMessages();

        // Registers the same handler again every frame; OnDestroy removes it by passing null.
        Application.RegisterLogCallbackThreaded(LogCallbackThreaded);
    }

    protected void OnDestroy()
    {
        // Unregistered first, so no further log lines are queued while the peer shuts down.
        Application.RegisterLogCallbackThreaded(null);
        if (_peer != null && _peer.PeerState != PeerStateValue.Disconnected)
        {
            _peer.StopThread();
        }
    }

    /// <summary>
    /// Sends one message with the recursion guard set. The try/finally clears the guard even if
    /// Request_Log throws.
    /// </summary>
    private void SendLogMessage(string condition, LogType type)
    {
        if (_recursionGuard)
            return;

        try
        {
            _recursionGuard = true;
            _loggingClientInterface.Request_Log(_peer, type.ToString(), condition);
        }
        finally
        {
            _recursionGuard = false;
        }
    }

    private void SendQueuedMessages()
    {
        // Drains the whole backlog in one frame. The peer state is checked before every message,
        // so the rest stays queued if the peer is no longer connected.
        while (_peer.PeerState == PeerStateValue.Connected && ServerMessages != null)
        {
            LinkedListNode<LogMessage> first;
            lock (_messageBacklogLocker)
            {
                if ((first = _messageBacklog.First) == null)
                    break;

                // The node is removed under the lock and sent after the lock is released, so
                // threads queuing new lines do not wait on the network call.
                _messageBacklog.Remove(first);
            }

            SendLogMessage(first.Value.Condition, first.Value.Type);
        }
    }

    private static string ResolveHost(string hostString)
    {
        try
        {
            // Returns the first IPv4 (InterNetwork) address, skipping IPv6 results.
            IPAddress[] ipAddresses = Dns.GetHostAddresses(hostString);
            foreach (IPAddress ipAddr in ipAddresses)
            {
                if (ipAddr != null && ipAddr.AddressFamily == AddressFamily.InterNetwork)
                    return ipAddr.ToString();
            }
        }
        catch (Exception ex)
        {
            // The error is logged, and the method falls back to the unresolved host string.
            PortDebug.Log(string.Format("Exception caught! {0} Message: {1}", ex.Source, ex.Message));
        }
        return hostString;
    }

    /// <summary>
    /// Builds one line of hardware facts and queues it directly with LogEvent, not through Unity's
    /// log. String values are quoted, giving a line like SystemInfo: graphicsDeviceName="...",
    /// graphicsMemorySize=..., and so on.
    /// </summary>
    public void LogSystemInfo()
    {
        var sb = new StringBuilder(256);
        string nameValueFormat = "{0}{1}={2}";
        string nameStringValueFormat = "{0}{1}=\"{2}\"";
        var paramSep = ", ";

        sb.Append("SystemInfo: ");
        // The first pair gets an empty separator so the list does not start with ", ".
        sb.AppendFormat(nameStringValueFormat, string.Empty, "graphicsDeviceName",      SystemInfo.graphicsDeviceName);
        sb.AppendFormat(nameValueFormat, paramSep, "graphicsMemorySize",          SystemInfo.graphicsMemorySize);
        sb.AppendFormat(nameValueFormat, paramSep, "graphicsPixelFillRate",       SystemInfo.graphicsPixelFillrate);
        sb.AppendFormat(nameValueFormat, paramSep, "npotSupport",                 SystemInfo.npotSupport);
        sb.AppendFormat(nameStringValueFormat, paramSep, "operatingSystem",             SystemInfo.operatingSystem);
        sb.AppendFormat(nameValueFormat, paramSep, "processorCount",              SystemInfo.processorCount);
        sb.AppendFormat(nameStringValueFormat, paramSep, "processorType",               SystemInfo.processorType);
        sb.AppendFormat(nameValueFormat, paramSep, "renderTargetCount",           SystemInfo.supportedRenderTargetCount);
        sb.AppendFormat(nameValueFormat, paramSep, "supports3DTextures",          SystemInfo.supports3DTextures);
        sb.AppendFormat(nameValueFormat, paramSep, "supportsComputeShaders",      SystemInfo.supportsComputeShaders);
        sb.AppendFormat(nameValueFormat, paramSep, "supportsImageEffects",        SystemInfo.supportsImageEffects);
        sb.AppendFormat(nameValueFormat, paramSep, "supportsInstancing",          SystemInfo.supportsInstancing);
        sb.AppendFormat(nameValueFormat, paramSep, "supportsRenderTextures",      SystemInfo.supportsRenderTextures);
        sb.AppendFormat(nameValueFormat, paramSep, "supportsShadows",             SystemInfo.supportsShadows);
        sb.AppendFormat(nameValueFormat, paramSep, "supportsStencil",             SystemInfo.supportsStencil);
        sb.AppendFormat(nameValueFormat, paramSep, "supportsVertexPrograms",      SystemInfo.supportsVertexPrograms);
        sb.AppendFormat(nameValueFormat, paramSep, "systemMemorySize",            SystemInfo.systemMemorySize);
        
        LogEvent(sb.ToString(), LogType.Log);
    }


    #region NewsOfTheDay stuff

    /// <summary>
    /// Reply to the request sent on connect, handled the same way as a later change event.
    /// </summary>
    void LoggingClientInterface_client.IOperationResponse.NewsOfTheDayResponse(JSONPropertyBag Data)
    {
        HandleServerMessagesChanged(Data);
    }

    void LoggingClientInterface_client.IEvent.NewsOfTheDayChanged(JSONPropertyBag Data)
    {
        HandleServerMessagesChanged(Data);
    }
    
    /// <summary>
    /// Treats a missing message array as empty and compares messages only by their text. The new
    /// bag is stored before the event is raised, so handlers reading ServerMessages see the new
    /// data.
    /// </summary>
    private void HandleServerMessagesChanged(JSONPropertyBag Data)
    {
        JSONPropertyBag[] newData = Data.GetValueAsJSONPropertyBagArray(MessageOfTheDayParameter.kMessagesPropertyKey);
        if (newData == null)
            newData = new JSONPropertyBag[0];
        JSONPropertyBag[] oldData = this.ServerMessages.GetValueAsJSONPropertyBagArray(MessageOfTheDayParameter.kMessagesPropertyKey);
        if (oldData == null)
            oldData = new JSONPropertyBag[0];
        
        this.ServerMessages = Data;
        if (NewsOfTheDayChanged != null)
        {
            // Only invoke if some news was actually different (not just updated server time)
            if (oldData.Length == newData.Length)
            {
                bool changed = false;
                // Stops at the first old text not found in the new array.
                for (int i = 0; i < oldData.Length && !changed; ++i)
                {
                    string oldID = oldData[i].GetValueAsString(MessageOfTheDayParameter.kTextPropertyKey);
                    bool found = false;
                    for (int j = 0; j < newData.Length; ++j)
                    {
                        string newID = newData[j].GetValueAsString(MessageOfTheDayParameter.kTextPropertyKey);
                        if (oldID == newID)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                        changed = true;
                }
                if (changed)
                {
                    NewsOfTheDayChanged(oldData, newData);
                }
            }
            else
            {
                // A different number of messages always counts as a change.
                NewsOfTheDayChanged(oldData, newData);
            }
        }
    }
    #endregion
}
