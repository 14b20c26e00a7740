/*
 * Keeps one persistent TCP connection to a game server and exchanges packets over it from Unity
 * coroutines. Callers queue three kinds of work into static collections: events with no reply,
 * posts that run a callback once sent, and requests that wait for a reply. Start runs the outer
 * loop. It connects on a background thread, then runs ProcessConnection, which sends the login
 * first. ProcessConnection then drains the send queue into the SocketSession each frame, matches
 * responses to pending request ids and forwards server posts to ServerEventReceived. When the
 * session drops, Start waits and reconnects. The queues are static, so work queued while
 * disconnected is sent on the next connection.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

using CommonNetwork;


public class ServerConnection : MonoBehaviour
{
  /// <summary>
  /// A queued packet plus the send marker returned by the session. A null marker means the packet
  /// has not yet been handed to the current session.
  /// </summary>
  private class Entry
  {
    public Packet packet;
    public uint? marker;
  }

  [SerializeField] private bool _debug = false;
  [SerializeField] private bool _socketDebug = false;
  [SerializeField] private bool _useServer = true;
  [SerializeField] private string _iP = "game-server.example";
  [SerializeField] private int _port = 11000;
  [SerializeField] private float _connectionReadTimeout = 15.0f;
  [SerializeField] private float _connectionKeepAlivePeriod = 1.0f;
  [SerializeField] private float _reconnectTimeout = 30.0f;

  private const string _logHeader = "CONNECTION: ";

  public static ServerConnection Instance { get; private set; }
  public static ServerConnectionState State { get; private set; }

  /// <summary>
  /// Volatile because the connect thread in CreateSocketSession assigns it while coroutines on the
  /// main thread poll it.
  /// </summary>
  private volatile SocketSession _socketSession;
  private static readonly List<Entry> _sendQueue = new List<Entry>();
  /// <summary>
  /// Pending request replies keyed by packet id. A null value means the reply is awaited but has
  /// not arrived, and ProcessConnection stores only responses whose key already exists.
  /// </summary>
  private static readonly Dictionary<uint, byte[]> _responses = new Dictionary<uint, byte[]>();
  private static readonly Dictionary<uint, Action> _postCallbacks = new Dictionary<uint, Action>();
  /// <summary>
  /// Set by ProcessConnection just before the login request, so the next Request call jumps the
  /// queue.
  /// </summary>
  private static bool _needToSendFirstMessage = false;

  public static event Action<bool> IsLoggadInChanged;
  public static event Action<BinaryReader> ServerEventReceived;

  private enum IPTYPE {
    LOCAL_IP,
    PUBLIC_IP
  }

  private enum ADDRESSFAM{
    IPv4,
    IPv6
  }

  /// <summary>
  /// Yields false each frame while the web request is pending and delaySec has not passed, then
  /// yields once whether it completed. For example, with delaySec 5 and no reply, the caller sees
  /// false for about 5 s and then a final false.
  /// </summary>
  public static System.Collections.Generic.IEnumerator<bool> CheckInAppVerifierConnection(float delaySec)
  {
    float timeMark = Time.realtimeSinceStartup;

    WWW www = new WWW("https://verify.game.example:593/");
    while (!www.isDone && Time.realtimeSinceStartup - timeMark < delaySec)
      yield return false;

    yield return www.isDone;
  }


  private static bool _isLoggedIn = false;
  public static bool IsLoggedIn
  {
    get
    {
      return _isLoggedIn;
    }
    // Raises IsLoggadInChanged only on an actual change, so repeated SetNotLoggedIn calls do not
    // refire it.
    private set
    {
      if (_isLoggedIn == value)
        return;

      _isLoggedIn = value;
      if (IsLoggadInChanged != null)
        IsLoggadInChanged(value);
    }
  }

  public static bool IsWrongVersion { get; private set; }

  public static uint UserId { get; private set; }
  public static ClientValidationStatus ValidationStatus { get; private set; }

  /// <summary>
  /// Queued with no callback. It goes out when a session is processing and leaves the queue once
  /// the session's send counter passes its marker.
  /// </summary>
  public static void Event(IEnumerable<byte> content)
  {
    if (content == null)
      throw new ArgumentNullException("content");

    var packet = new Packet
    {
      content = content.ToArray()
    };

    _sendQueue.Add(new Entry { packet = packet });
  }

  /// <summary>
  /// The callback is keyed by packet id. ProcessConnection runs it once the session reports the
  /// packet sent, not on any server reply.
  /// </summary>
  public static void Post(IEnumerable<byte> content, Action callback = null)
  {
    if (content == null)
      throw new ArgumentNullException("content");

    var packet = new Packet
    {
      content = content.ToArray(),
      type = PacketType.Post
    };

    if (callback != null)
      _postCallbacks[packet.id] = callback;

    _sendQueue.Add(new Entry { packet = packet });
  }

  public static void Request(IEnumerable<byte> content, TimeSpan timeout, Action<byte[]> callback)
  {
    if (content == null)
      throw new ArgumentNullException("content");

    if (callback == null)
      throw new ArgumentNullException("callback");

    // Needs a live Instance, since the wait runs as a coroutine on it.
    Instance.StartCoroutine(RequestAsync(content, timeout, callback));
  }

  /// <summary>
  /// As an iterator, none of this body runs until the first MoveNext, including the argument checks
  /// and the queueing. It yields null each frame while waiting. Its final value is the response
  /// bytes, or null if the timeout expired or the pending key was removed.
  /// </summary>
  public static IEnumerator<byte[]> Request(IEnumerable<byte> content, TimeSpan timeout)
  {
    if (content == null)
      throw new ArgumentNullException("content");

    if (timeout < TimeSpan.Zero)
      throw new ArgumentOutOfRangeException("timeout");

    var expireTime = DateTime.Now + timeout;

    var packet = new Packet
    {
      type = PacketType.Request,
      content = content.ToArray()
    };

    // The login request must be the first packet a new session sends, so it goes to the head of
    // the queue with a fixed id of 1.
    if (_needToSendFirstMessage)
    {
      packet.id = 1;
      _sendQueue.Insert(0, new Entry { packet = packet });
      _needToSendFirstMessage = false;
    }
    else
      _sendQueue.Add(new Entry { packet = packet });

    // Registers the id as pending. Without this, ProcessConnection would discard the reply as
    // expired.
    _responses[packet.id] = null;

    byte[] response = null;
    while (DateTime.Now < expireTime && _responses.TryGetValue(packet.id, out response) && response == null)
      yield return null;

    // Removes the entry on both success and timeout, so a reply arriving later is logged as
    // expired.
    if(_responses.TryGetValue(packet.id, out response))
      _responses.Remove(packet.id);

    yield return response;
  }

  /// <summary>
  /// Drives the request iterator and hands its last yielded value to the callback, which is null on
  /// timeout.
  /// </summary>
  private static IEnumerator RequestAsync(IEnumerable<byte> content, TimeSpan timeout, Action<byte[]> callback)
  {
    var requestCoroutine = Request(content, timeout);

    byte[] lastMoveNext = null;
    while (requestCoroutine.MoveNext())
    {
      lastMoveNext = requestCoroutine.Current;
      yield return requestCoroutine.Current;
    }

    if (callback != null)
      callback(lastMoveNext);
  }

  /// <summary>
  /// Returns false and does nothing unless a connected session exists. After a stop, the Start loop
  /// notices the drop and reconnects later.
  /// </summary>
  public static bool Disconnect()
  {
    if (!Instance || Instance._socketSession == null)
      return false;

    if (Instance._socketSession.CurrState != CommonNetwork.ConnectionState.Connected)
      return false;

    Instance._socketSession.Stop();

    return true;
  }

  public bool UseServer
  {
    get
    {
      return _useServer;
    }
  }
  
  private void Awake()
  {
    var handler = new ServerEventHandler();

    bool isBC = AntiCheatManager.IsBuildCraftBlocked;

    // Keeps a single instance. A duplicate removes only this component, and the surviving one
    // persists across scene loads.
    if (Instance && Instance != this)
    {
      DestroyImmediate(this);
      return;
    }

    Instance = this;
    DontDestroyOnLoad(gameObject);
  }

  private void OnDestroy()
  {
    if (_socketSession != null)
      _socketSession.Stop();

    if (Instance == this)
      Instance = null;
  }

  /// <summary>
  /// Each pass tries to connect when the network is available and records State from the outcome.
  /// It runs ProcessConnection while connected, then waits before the next attempt.
  /// </summary>
  private IEnumerator Start()
  {
    if (!_useServer)
      yield break;

    while (enabled)
    {
      SocketSession.debug = _socketDebug;
      if (NativePlugin.IsNetworkAvailable())
      {
        var readTimeout = TimeSpan.FromSeconds(_connectionReadTimeout);
        yield return StartCoroutine(CreateSocketSession(_iP, (ushort)_port,
          timeout: readTimeout, keepAlivePeriod: TimeSpan.FromSeconds(_connectionKeepAlivePeriod)));
      }

      SocketSession.debug = _socketDebug;
      if (_socketSession == null)
      {
        State = ServerConnectionState.FailedtoConnect;
        if(_debug)
          Debug.Log(_logHeader + "FailedtoConnect");
      }
      else if (_socketSession.CurrState != CommonNetwork.ConnectionState.Connected)
      {
        State = ServerConnectionState.Disconnected;
        if (_debug)
          Debug.Log(_logHeader + "Disconnected");

        _socketSession = null;
      }
      else
      {
        State = ServerConnectionState.Connected;
        if (_debug)
          Debug.Log(_logHeader + "Connected");

        SocketSession.debug = _socketDebug;
        yield return StartCoroutine(ProcessConnection(_socketSession));

        SocketSession.debug = _socketDebug;
        State = ServerConnectionState.Disconnected;
        if (_debug)
          Debug.Log(_logHeader + "Disconnected");

        _socketSession = null;
      }

      SocketSession.debug = _socketDebug;

      // Waits at least 1 s, then up to _reconnectTimeout unless something is queued. With the
      // default 30, an idle client retries after 30 s, but a packet queued at second 3 triggers a
      // retry then.
      var timeMarker = DateTime.Now;
      // now + some time (1s)
      var reconnectTime = TimeSpan.FromSeconds(_reconnectTimeout);
      while (DateTime.Now - timeMarker < TimeSpan.FromSeconds(1))
        yield return null;

      while (DateTime.Now - timeMarker < reconnectTime)
      {
        SocketSession.debug = _socketDebug;
        if (_sendQueue.Any())
          break;

        yield return null;
      }

      if (_debug)
        Debug.Log(_logHeader + "reconnect after timeout");
    }
  }
  
  /// <summary>
  /// The blocking DNS lookup and connect run on a background thread so frames keep running. The
  /// coroutine polls until the thread has set _socketSession, caught an exception, or timeout has
  /// passed. Start reads the result through _socketSession, which stays null on failure.
  /// </summary>
  private IEnumerator CreateSocketSession(string ip, ushort port, TimeSpan timeout, TimeSpan keepAlivePeriod)
  {
    Exception connectThreadException = null;
    ThreadStart connectThread = () =>
    {
      try
      {
        // Prefers an IPv6 address of the host, falls back to IPv4, and finally passes the host
        // string unchanged to TcpClient. A DNS exception skips the fallbacks and ends the attempt.
        var ipaddr = getIPAddress(ip, IPTYPE.PUBLIC_IP, ADDRESSFAM.IPv6);
        if(string.IsNullOrEmpty(ipaddr))
          ipaddr = getIPAddress(ip, IPTYPE.PUBLIC_IP, ADDRESSFAM.IPv4);
        if(string.IsNullOrEmpty(ipaddr))
          ipaddr = ip;

        var client = new TcpClient();
        client.Connect(ipaddr, port);
        _socketSession = new SocketSession(client.Client, readTimeout: timeout, keepAlivePeriod: keepAlivePeriod);
      }
      catch (Exception ex)
      {
        connectThreadException = ex;
      }
    };

    var thread = new Thread(connectThread) { IsBackground = true };
    thread.Start();

    var timeMarker = DateTime.Now;
    while (_socketSession == null && connectThreadException == null && DateTime.Now - timeMarker <= timeout)
      yield return null;

    if (_debug)
    {
      if (_socketSession != null)
        Debug.Log(_logHeader + "socket created");
      else if (connectThreadException != null)
      {
        Debug.LogWarning(_logHeader + "Can't connect to " + ip + ":" + port.ToString() + ", exception");
        Debug.LogWarning(connectThreadException);
      }
      else
        Debug.LogWarning(_logHeader + "Can't connect to " + ip + ":" + port.ToString() + ", timeout expired");
    }
  }

  private IEnumerator ProcessConnection(SocketSession session)
  {
    if (session == null)
      throw new ArgumentNullException("session");

    if (session.CurrState != ConnectionState.Connected)
      throw new ArgumentException("connection is not active");

    SocketSession.debug = _socketDebug;

    using (var stream = new MemoryStream())
    using (var writer = new BinaryWriter(stream))
    {
      // The login packet is an operation byte followed by the serialized login data.
      var loginData = new LoginData
      {
        platform = (byte)NativePlugin.GetOS(),
        protocolVersion = 6,
        udid = Useful.OUDID,
        version = NativePlugin.GetBundleBuildVersion(),
        login = NativeSocialServiceManager.IsAuthenticated() ? NativeSocialServiceManager.GetAccountID() : string.Empty
      };
      Debug.Log(string.Format("CONNECTION: login, version: {0}, protocol: {1} udid: {2}, platform: {3}",
              loginData.version, loginData.protocolVersion, loginData.udid, loginData.platform));
      writer.Write((byte)OperationType.Login);
      loginData.Serialize(writer);
      stream.Seek(0, SeekOrigin.Begin);

      _needToSendFirstMessage = true;
      // Sent through Request so its reply reaches OnLoginResponse. After the 10 s timeout the
      // callback gets null and the session is stopped.
      ServerConnection.Request(stream.ToArray(),
                               timeout: TimeSpan.FromSeconds(10.0),
                               callback: OnLoginResponse);
    }

    yield return null;

    while (true)
    {
      // On disconnect, markers are cleared so every entry still queued is sent again on the next
      // session. It then waits out Disconnecting before returning to Start.
      if (session.CurrState != ConnectionState.Connected)
      {
        SetNotLoggedIn();
        foreach (var entry in _sendQueue)
          entry.marker = null;

        while (session.CurrState == ConnectionState.Disconnecting)
          yield return null;

        yield break;
      }

      // Each frame sends unmarked entries and removes confirmed ones. If TrySend returns null, the
      // entry is tried again next frame. After RemoveAt, the i-- and i++ cancel out so the same
      // index is checked again.
      for (int i = 0; i < _sendQueue.Count;)
      {
        var entry = _sendQueue[i];
        if (entry.marker == null)
          entry.marker = session.TrySend(entry.packet.SerializeToBytes());
        else if (entry.marker.Value < session.SendCounter)
        {
          // An entry counts as sent once SendCounter has moved past its marker. For example,
          // marker 4 is removed when SendCounter reaches 5.
          _sendQueue.RemoveAt(i);
          i--;

          if (entry.packet.type == PacketType.Post)
          {
            Action callback;
            if (_postCallbacks.TryGetValue(entry.packet.id, out callback))
            {
              if (callback != null)
                callback();
              _postCallbacks.Remove(entry.packet.id);
            }
          }
        }

        i++;
      }

      // At most one received packet is handled per frame.
      var content = session.TakeReceived();
      if (content == null)
      {
        yield return null;
        continue;
      }

      var packet = new Packet().DeserializeFrom(content);
      switch (packet.type)
      {
        case PacketType.Post:
          if (ServerEventReceived != null)
          {
            using (var stream = new MemoryStream(packet.content))
            using (var reader = new BinaryReader(stream))
            {
              // Handler exceptions are logged so one bad post does not end the connection
              // coroutine.
              try
              {
                ServerEventReceived(reader);
              }
              catch (Exception ex)
              {
                Debug.LogError(_logHeader + "can't handle post");
                Debug.LogException(ex);
              }
            }
          }

          break;
        case PacketType.Response:
          uint requestId;
          using (var stream = new MemoryStream(packet.content))
          using (var reader = new BinaryReader(stream))
          {
            // A response starts with the 4-byte id of the request it answers, and the rest is the
            // payload. For example, 10 content bytes give a 6-byte payload handed to the waiting
            // Request.
            requestId = reader.ReadUInt32();
            packet.content = reader.ReadBytes(packet.content.Length - (int)stream.Position);
          }

          if (_responses.ContainsKey(requestId))
            _responses[requestId] = packet.content;
          else
            Debug.LogWarning(_logHeader + "received expired response " + requestId);
          break;
        default:
          Debug.LogWarning(_logHeader + "received packet with unexpected type: " + packet.type);
          break;
      }

      yield return null;
    }
  }

  /// <summary>
  /// The payload starts with a result byte. Success adds a 4-byte user id and a status byte, while
  /// WrongClientVersion adds a string. A timeout or any result other than Success stops the
  /// session, so Start reconnects.
  /// </summary>
  private void OnLoginResponse(byte[] content)
  {
    if (content == null)
    {
      if (_debug)
        Debug.Log(_logHeader + "login result: timeout expired");
      SetNotLoggedIn();
      return;
    }

    using (var stream = new MemoryStream(content))
    using (var reader = new BinaryReader(stream))
    {
      var loginResult = (LoginResultType)reader.ReadByte();
      var info = string.Empty;

      switch (loginResult)
      {
        case LoginResultType.Success:
          UserId = reader.ReadUInt32();
          ValidationStatus = (ClientValidationStatus)reader.ReadByte();
          info = "userId: " + UserId;
          break;
        case LoginResultType.WrongClientVersion:
          var version = reader.ReadString();
          info = "actual version: " + version;
          break;
      }

      if (_debug)
        Debug.Log(_logHeader + "login result: " + loginResult + " " + info);

      IsLoggedIn = loginResult == LoginResultType.Success;

      IsWrongVersion = loginResult == LoginResultType.WrongClientVersion ;

      if (!IsLoggedIn)
        SetNotLoggedIn();
    }
  }

  /// <summary>
  /// Stopping the session makes ProcessConnection see the disconnect on its next frame.
  /// </summary>
  private void SetNotLoggedIn()
  {
    if (_socketSession != null)
      _socketSession.Stop();

    IsLoggedIn = false;
  }

  /// <summary>
  /// Returns the last address of the requested family in the lookup, or an empty string when none
  /// match. It returns null when IPv6 is requested but unsupported, the host name is empty, or the
  /// type is neither value. DNS errors propagate to the caller.
  /// </summary>
  private string getIPAddress(string hostName, IPTYPE ipType, ADDRESSFAM Addfam) {
    if(Addfam == ADDRESSFAM.IPv6)
    {
      if (!System.Net.Sockets.Socket.OSSupportsIPv6)
        return null;
    }

    if (ipType == IPTYPE.LOCAL_IP) {
      IPHostEntry host;
      string localIP = string.Empty;
      host = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
      foreach (IPAddress ip in host.AddressList)
      {
        if(Addfam == ADDRESSFAM.IPv4)
        {
          if (ip.AddressFamily == AddressFamily.InterNetwork)
            localIP = ip.ToString();
        }
        else if (Addfam == ADDRESSFAM.IPv6)
        {
          if (ip.AddressFamily == AddressFamily.InterNetworkV6)
            localIP = ip.ToString();
        }
      }
      return localIP;
    } else if (ipType == IPTYPE.PUBLIC_IP) {
      if(string.IsNullOrEmpty(hostName))
        return null;

      IPHostEntry host;
      string publicIP = string.Empty;
      host = System.Net.Dns.GetHostEntry(hostName);
      foreach (IPAddress ip in host.AddressList) {
        if(Addfam == ADDRESSFAM.IPv4)
        {
          if (ip.AddressFamily == AddressFamily.InterNetwork)
            publicIP = ip.ToString();
        }
        else if (Addfam == ADDRESSFAM.IPv6)
        {
          if (ip.AddressFamily == AddressFamily.InterNetworkV6)
            publicIP = ip.ToString();
        }
      }
      return publicIP;
    }
    return null;
  }
}
