namespace MELDARIA.CommonLib.Net.Interface
{
    /// <summary>
    /// 作成クラスインターフェース
    /// </summary>
    public interface IUdpCreator
    {
        /// <summary>
        /// Udpクライアント用に、クライアント通信関係を取得する
        /// </summary>
        /// <returns>クライアント通信関係</returns>
        IUdpClientResponsibility GetUdpClient();

        /// <summary>
        /// Udpサーバ用に、サーバ通信関係を取得する
        /// </summary>
        /// <returns>サーバ通信関係</returns>
        IUdpServerResponsibility GetUdpServer();
    }
}
