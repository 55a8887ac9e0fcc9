using System.Collections.ObjectModel;

namespace MELDARIA.CommonLib.Net.Interface
{
    /// <summary>
    /// TCPクライアント通信クラスインターフェース
    /// </summary>
    public interface ITcpClientResponsibility : ISubject
    {
        /// <summary>
        /// 指定したホストに対して、非同期で接続を開始する
        /// </summary>
        /// <param name="host">ホスト情報</param>
        void Connect(IHostInfo host);

        /// <summary>
        /// 指定したホストに対して、タイムアウト付きで接続を開始する
        /// </summary>
        /// <param name="host">ホスト情報</param>
        /// <param name="timeout">タイムアウト</param>
        void Connect(IHostInfo host, int timeout);

        /// <summary>
        /// 指定したワーカに対して、データを送信する
        /// </summary>
        /// <param name="host">ホスト情報</param>
        /// <param name="data">送信データ</param>
        void Send(IHostInfo host, byte[] data);

        /// <summary>
        /// TCPのみで適応（TCPではmanagerパラメータのみで有効）
        /// </summary>
        /// <param name="host">ホスト情報</param>
        /// <param name="timeout">タイムアウト</param>
        void SetTimeout(IHostInfo host, int timeout);

        /// <summary>
        /// 指定したワーカの通信を閉じて解放する
        /// </summary>
        /// <param name="host">ホスト情報</param>
        void Disconnect(IHostInfo host);

        /// <summary>
        /// 登録されてるホスト情報を取得する
        /// </summary>
        ObservableCollection<IHostInfo> GetHostInfo();
    }
}
