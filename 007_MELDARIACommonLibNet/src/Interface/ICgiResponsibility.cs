using System.Net.Sockets;

namespace MELDARIA.CommonLib.Net.Interface
{
    /// <summary>
    /// Cgi実行クラスインターフェース
    /// </summary>
    public interface ICgiResponsibility
    {
        #region Subject(通知)
        /// <summary>
        /// 指定したコールバック情報を通知デリゲートに追加する
        /// </summary>
        /// <param name="obj">コールバック情報</param>
        void RegisterCallback(ICgiCallback obj);

        /// <summary>
        /// 指定したコールバック情報を通知デリゲートから削除する
        /// </summary>
        /// <param name="obj">コールバック情報</param>
        void ReleaseCallback(ICgiCallback obj);
        #endregion

        #region StartConnectNonSync(GET)
        /// <summary>
        /// 指定したホストに対して、非同期でデータを送信する
        /// </summary>
        void Get(ICgiHostInfo host);

        /// <summary>
        /// 指定したホストに対して、非同期でデータを送信する
        /// </summary>
        void Get(ICgiHostInfo host, int timeout);

        /// <summary>
        /// 指定したホストに対して、非同期でデータを送信する
        /// </summary>
        void Get(ICgiHostInfo host, string userName, string password);

        /// <summary>
        /// 指定したホストに対して、非同期でデータを送信する
        /// </summary>
        void Get(ICgiHostInfo host, string userName, string password, int timeout);
        #endregion

        #region StartConnectNonSync(POST)
        /// <summary>
        /// 指定したホストに対して、非同期でデータを送信する
        /// </summary>
        void Post(ICgiHostInfo host, ICgiPostDataCreator data);

        /// <summary>
        /// 指定したホストに対して、非同期でデータを送信する
        /// </summary>
        void Post(ICgiHostInfo host, ICgiPostDataCreator data, int timeout);

        /// <summary>
        /// 指定したホストに対して、非同期でデータを送信する
        /// </summary>
        void Post(ICgiHostInfo host, ICgiPostDataCreator data, string userName, string password);

        /// <summary>
        /// 指定したホストに対して、非同期でデータを送信する
        /// </summary>
        void Post(ICgiHostInfo host, ICgiPostDataCreator data, string userName, string password, int timeout);
        #endregion

        #region SetProxy
        /// <summary>
        /// プロキシの使用を設定する
        /// </summary>
        void SetProxy(bool value);
        #endregion
    }
}
