namespace MELDARIA.CommonLib.Net.Interface
{
    /// <summary>
    /// クライアントの相手先情報
    /// </summary>
    public interface IHostInfo
    {
        /// <summary>
        /// ipアドレスを取得する
        /// </summary>
        string GetIPAddress();

        /// <summary>
        /// ポート情報を取得する
        /// </summary>
        int GetPort();
    }
}
