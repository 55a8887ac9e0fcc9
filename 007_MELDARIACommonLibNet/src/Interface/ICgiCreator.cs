namespace MELDARIA.CommonLib.Net.Interface
{
    /// <summary>
    /// 作成クラスインターフェース
    /// </summary>
    public interface ICgiCreator
    {
        /// <summary>
        /// クライアント通信関係を取得する
        /// </summary>
        /// <returns>クライアント通信関係</returns>
        ICgiResponsibility GetCgiWorker();
    }
}
