namespace MelraRel.Remote
{
    /// <summary>
    /// 接続結果を表す定数列挙型
    /// </summary>
    public enum ConnectResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        Succeeded = 1,

        /// <summary>
        /// 失敗
        /// </summary>
        Failed = -1,

        /// <summary>
        /// 未確立
        /// </summary>
        NotEstablished = -2,

        /// <summary>
        /// 拒否
        /// </summary>
        Refused = -3,

        /// <summary>
        /// 挨拶エラー
        /// </summary>
        GreetingError = -4,
    }

    /// <summary>
    /// FTPログイン結果を表す定数列挙型
    /// </summary>
    public enum FtpLoginResult
    {
        /// <summary>
        /// ログイン成功
        /// </summary>
        Success = 0,

        /// <summary>
        /// ログイン成功、設定ファイルなし
        /// </summary>
        SuccessSettingFileNone = 1,

        /// <summary>
        /// ログイン未接続
        /// </summary>
        NotEstablished = 2,

        /// <summary>
        /// ログイン接続不可
        /// </summary>
        Refused = 3,

        /// <summary>
        /// ログイン失敗
        /// </summary>
        Fail = 4,
    }
}
