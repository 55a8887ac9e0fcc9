/*
 * Contract exposing a settable pattern number as a string and a settable unsigned 16-bit
 * identifier.
 */
namespace MelraRel.CommonCtrl.Pattern
{
    /// <summary>
    /// インインタフェースをインスタンスするとItemsControlにRlItemが
    /// 生成され、そのRlItemのDataContextにRandomLinkSystemDataを
    /// 指定したSystemDataが紐づけられます。
    /// </summary>
    public interface IRlSystemDataSource
    {
        string PatternNo { get; set; }
        ushort MyID { get; set; }
    }
}
