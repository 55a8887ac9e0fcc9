namespace MelraRel
{
    /// <summary>
    /// Implicit values Ascii=0, Numeric=1, Any=2; reordering changes any stored or compared number.
    /// </summary>
    public enum TBInputType
    {
        /// <summary>
        /// ASCII入力可
        /// </summary>
        Ascii,

        /// <summary>
        /// 数値入力専用。数値以外が入ると内容が削除される。
        /// </summary>
        Numeric,

        /// <summary>
        /// 新規のタグ/IDコード入力用に追加(数値以外、スペース入力不可)
        /// ID、タグ
        ///     数字のみ;数字以外入力不可,数字全部消したら空白になってよい
        ///     先頭が数字;先頭がが数字か＊もしくは先頭がスペース以外が入力されたら空白に戻す。
        /// </summary>
        Any
    }
}
