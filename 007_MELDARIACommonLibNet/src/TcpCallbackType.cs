/*
 * Lists the event kinds passed as the type argument of TcpNotifyEvent.
 */
namespace MELDARIA.CommonLib.Net
{
    /// <summary>
    /// コールバックの種類
    /// </summary>
    public enum TcpCallbackType
    {
        Connected,                      
        Disconnected,
        Sent,
        Received,
        BindingResult,
        ServerClosed,
    }
}
