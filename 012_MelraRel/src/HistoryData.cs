using System;

namespace MelraRel
{
    /// <summary>
    /// 履歴一行分の表示データ（HistoryDataManager.convertHistoryData が作る）
    /// </summary>
    public class HistoryData
    {
        /// <summary>日時</summary>
        public string Date { get; set; }
        /// <summary>種別</summary>
        public string Type { get; set; }
        /// <summary>アドレス</summary>
        public string Address { get; set; }
        /// <summary>要因</summary>
        public string Factor { get; set; }
        /// <summary>内容１</summary>
        public string Content1 { get; set; }
        /// <summary>内容２</summary>
        public string Content2 { get; set; }
        /// <summary>詳細</summary>
        public string Detail { get; set; }
        /// <summary>詳細を等幅フォントで表示する</summary>
        public bool IsDetailFontMonospace { get; set; }
    }
}
