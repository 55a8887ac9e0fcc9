namespace MELDARIA.CommonLib.Net.Interface
{
    /// <summary>
    /// 作成クラスインターフェース
    /// </summary>
    public interface ITcpCreator
    {
        /// <summary>
        /// TcpClient用にクライアント通信関係を取得する
        /// </summary>
        /// <returns>クライアント通信関係</returns>
        ITcpClientResponsibility GetTcpClient();

        /// <summary>
        /// TcpClient用にクライアント通信関係を取得する
        /// </summary>
        /// <param name="workerSize">コレクション数</param>
        /// <returns>クライアント通信関係</returns>
        ITcpClientResponsibility GetTcpClient(int workerSize);

        /// <summary>
        /// TcpServer用の通信関係を取得する
        /// </summary>
        /// <returns>サーバ通信関係</returns>
        ITcpServerResponsibility GetTcpServer();
    }
}
