namespace MelraRel.CommonCtrl.Pattern
{
    /// <summary>
    /// 開閉列挙型
    /// </summary>
    public enum OpenClose
    {
        /// <summary>
        /// 開
        /// </summary>
        Open,

        /// <summary>
        /// 閉
        /// </summary>
        Close,
    }
}
