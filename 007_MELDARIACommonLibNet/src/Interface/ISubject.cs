namespace MELDARIA.CommonLib.Net.Interface
{
    /// <summary>
    /// 通信結果通知メソッドインタフェース
    /// </summary>
    public interface ISubject
    {
        /// <summary>
        /// 指定したコールバック情報を通知デリゲートに追加する
        /// </summary>
        /// <param name="obj">コールバック情報</param>
        void RegisterCallback(object obj);

        /// <summary>
        /// 指定したコールバック情報を通知デリゲートから削除する
        /// </summary>
        /// <param name="obj">コールバック情報</param>
        void ReleaseCallback(object obj);
    }
}
