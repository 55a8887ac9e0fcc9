namespace MELDARIA.CommonLib.Net
{
    /// <summary>
    /// コールバックの種類
    /// </summary>
    public enum UdpCallbackType
    {
        /// <summary>
        /// Event kinds passed to UDP listeners through UdpNotifyEvent.
        /// </summary>
        Sent,
        Received,
        BindingResult,                  // (being unused)
        ServerClosed,
    }
}
