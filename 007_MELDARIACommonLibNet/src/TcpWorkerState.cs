/*
 * Names the states a TCP worker can hold, from Idle through connecting, waiting and closing.
 */
namespace MELDARIA.CommonLib.Net
{
    /// <summary>
    /// Tcpワーカの状態
    /// </summary>
    public enum TcpWorkerState
    {
        Idle,                           
        PreparingToWait,
        Waiting,
        PreparingToClose,
        Connecting,
        PreparingToConnect,
        ReceivingSendCallback,
    }
}
