namespace MelraRel.Remote.Control
{
    /// <summary>
    /// ANC情報取得の結果コードを表す列挙型
    /// </summary>
    public enum RemoteControlAncResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        Succeeded = 0,

        /// <summary>
        /// 失敗
        /// </summary>
        Failed,

        /// <summary>
        /// キャンセル
        /// </summary>
        Canceled
    }
}
