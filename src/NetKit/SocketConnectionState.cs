/// <summary>
/// Life cycle of a NetKit.SocketConnection. UnInit is what SocketMgr reports before any connection
/// exists. It sits in the global namespace because code outside NetKit (FTEModule) names it
/// without importing NetKit.
/// </summary>
public enum SocketConnectionState
{
    UnInit,
    Connecting,
    Connected,
    Closing,
    Closed,
    Interrupt,
}
