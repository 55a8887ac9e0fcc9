namespace MelraRel
{
    /// <summary>
    /// 端末ステータス表示モード区分
    /// </summary>
    public enum TermStateDisplayMode
    {
        /// <summary>
        /// 現物状態表示
        /// </summary>
        PhysicalState,

        /// <summary>
        /// 休止状態表示
        /// </summary>
        LogicalState,

        /// <summary>
        /// 表示しない
        /// </summary>
        Disable,
    }
}
