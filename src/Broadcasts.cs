using FishNet.Broadcast;

/// <summary>
/// The login a client sends once connected.
/// </summary>
public struct LoginBroadcast : IBroadcast
{
    public string username;
    public string password;
}

/// <summary>
/// A message from the server for the log window.
/// </summary>
public struct LogBroadcast : IBroadcast
{
    public string message;
}
