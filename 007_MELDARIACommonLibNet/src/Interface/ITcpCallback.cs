using System;

namespace MELDARIA.CommonLib.Net.Interface
{
    /// <summary>
    /// TcpCallbackインタフェース
    /// </summary>
    public interface ITcpCallback
    {
        /// <summary>
        /// TCP通信中に発生した例外
        /// </summary>
        /// <param name="host">通信相手情報</param>
        /// <param name="e">例外</param>
        void TcpException(IHostInfo host, Exception e);

        /// <summary>
        /// TCP通信の受信データを通知する
        /// </summary>
        /// <param name="host">通信相手情報</param>
        /// <param name="type">種別</param>
        /// <param name="data">受信データ</param>
        void TcpNotifyEvent(IHostInfo host, TcpCallbackType type, object data);
    }

}
