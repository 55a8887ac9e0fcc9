using System.Collections.ObjectModel;

namespace MELDARIA.CommonLib.Net.Interface
{
    /// <summary>
    /// Tcpサーバ処理クラス
    /// </summary>
    public interface ITcpServerResponsibility : ISubject
    {
        /// <summary>
        /// 指定したポート番号でListen状態にする
        /// </summary>
        /// <param name="port">ポート番号</param>
        void Listen(int port);
        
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
        /// 通信を閉じて解放する
        /// </summary>
        void Close();

        /// <summary>
        /// 登録されてるホスト情報を取得する
        /// </summary>
        ObservableCollection<IHostInfo> GetHostInfo();
    }
}
