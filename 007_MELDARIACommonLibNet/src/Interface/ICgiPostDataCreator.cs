namespace MELDARIA.CommonLib.Net.Interface
{
    /// <summary>
    /// post data作成インターフェース
    /// </summary>
    public interface ICgiPostDataCreator
    {
        /// <summary>
        /// post data取得
        /// </summary>
        /// <returns>post data</returns>
        byte[] GetPostData();

        /// <summary>
        /// Content-Type値を取得
        /// </summary>
        /// <returns></returns>
        string GetContentType();
    }
}
