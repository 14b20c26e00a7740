/// <summary>
/// Byte-backed results of network operations and server connection states, each numbered from 0.
/// </summary>
public enum NetOpResult : byte
{
  Success,
  Failed,
  TimeExpired,
}

public enum ServerConnectionState : byte
{
  Inited,
  Connected,
  FailedtoConnect,
  Disconnected,
}
