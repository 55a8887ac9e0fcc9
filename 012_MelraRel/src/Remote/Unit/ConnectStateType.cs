namespace MelraRel.Remote.Unit
{
    /// <summary>
    /// リモートユニット情報接続状態列挙型
    /// </summary>
    public enum ConnectStateType
    {
        /// <summary>
        /// アイドル
        /// </summary>
        idle,

        /// <summary>
        /// 接続中
        /// </summary>
        connecting,

        /// <summary>
        /// 接続済み
        /// </summary>
        connected
    }
}
