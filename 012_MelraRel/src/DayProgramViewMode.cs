using System.Windows;

namespace MelraRel
{
    /// <summary>
    /// 表示モード
    /// </summary>
    public enum DayProgramViewMode
    {
        /// <summary>
        /// プログラムモード
        /// </summary>
        Program = 0,
        /// <summary>
        /// タイムチャートモード
        /// </summary>
        TimeChart = 1,
    }

}
