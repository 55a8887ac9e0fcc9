using System;


namespace MELDARIA.CommonLib.Net.Interface
{
    /// <summary>
    /// UdpCallbackインタフェース
    /// </summary>
    public interface IUdpCallback
    {
        /// <summary>
        /// UDP通信中に発生した例外
        /// </summary>
        /// <param name="host">通信相手情報</param>
        /// <param name="e">例外</param>
        void UdpException(IHostInfo host, Exception e);

        /// <summary>
        /// UDP通信の受信データを通知する
        /// </summary>
        /// <param name="host">通信相手情報</param>
        /// <param name="type">種別</param>
        /// <param name="data">受信データ</param>
        void UdpNotifyEvent(IHostInfo host, UdpCallbackType type, object data);
    }

}
