namespace MelraRel.CommonCtrl
{
    /// <summary>
    /// テンプレートの種類を示す列挙型
    /// </summary>
    public enum TemplateType
    {
        /// <summary>
        /// 機能
        /// </summary>
        Function,

        /// <summary>
        /// C/出力パターン
        /// </summary>
        COutPattern,

        /// <summary>
        /// 自由記入項目1
        /// </summary>
        Data1,

        /// <summary>
        /// 自由記入項目2
        /// </summary>
        Data2,

        /// <summary>
        /// 自由記入項目3
        /// </summary>
        Data3,
    }
}
