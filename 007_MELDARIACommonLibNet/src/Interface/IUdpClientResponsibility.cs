using System.Net;

namespace MELDARIA.CommonLib.Net.Interface
{
    /// <summary>
    /// UDPクライアント通信クラスインターフェース
    /// </summary>
    public interface IUdpClientResponsibility : IUdpResponsibility
    {
        /// <summary>
        /// 指定したポートを開き、非同期でデータを受信を開始する
        /// </summary>
        /// <param name="port">ポート番号</param>
        void Bind(int port);

        /// <summary>
        /// 指定したポートを開き、非同期でデータを受信を開始する
        /// </summary>
        /// <param name="ipAddress">アドレスファミリでクライアントの IP アドレスを取得 </param>
        /// <param name="port">ポート番号</param>
        void Bind(IPAddress ipAddress, int port);

        /// <summary>
        /// Udp通信を閉じる
        /// </summary>
        void Close();
    }
}
