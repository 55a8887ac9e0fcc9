using System;


namespace MELDARIA.CommonLib.Net.Interface
{
    /// <summary>
    /// Udpクラスインターフェース
    /// </summary>
    public interface IUdpResponsibility : ISubject
    {
        /// <summary>
        /// 指定したホストに対して、非同期でデータを送信する
        /// </summary>
        /// <param name="host">ホスト情報</param>
        /// <param name="data">送信データ</param>
        void Send(IHostInfo host, Byte[] data);
    }
}
