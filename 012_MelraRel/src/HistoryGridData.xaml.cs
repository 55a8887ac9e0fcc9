/*
 * Shows a list of history rows, each holding the received raw bytes and the display data converted
 * from them, and writes those rows as CSV. New swaps in the bound collection, and Reload
 * reconverts every row and refreshes the grid. The header and the rows both go through one quoting
 * helper, so their columns line up.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace MelraRel
{
    /// <summary>
    /// HistoryGridData.xaml の相互作用ロジック
    /// 履歴一覧（HistoryListFile と OnLineHistory が使う）
    /// </summary>
    public partial class HistoryGridData : UserControl
    {
        /// <summary>
        /// 履歴一行分（受信した16バイトの生データと、そこから作った表示データ）
        /// </summary>
        public class DataSource
        {
            /// <summary>受信した生データ</summary>
            public byte[] ReceiveRowData { get; set; }

            /// <summary>表示データ</summary>
            public HistoryData HistoryData { get; set; }

            /// <summary>
            /// 生データから表示データを作り直す。解析できないときは null を返す。
            /// </summary>
            public HistoryData initData()
            {
                this.HistoryData = HistoryDataManager.convertHistoryData(this.ReceiveRowData);
                return this.HistoryData;
            }

            /// <summary>
            /// CSVの一行
            /// </summary>
            public string GetCsvColumn()
            {
                // A row whose conversion gave null is written as seven empty quoted fields instead
                // of failing.
                var data = this.HistoryData ?? new HistoryData();
                return ToCsvLine(data.Date, data.Type, data.Address, data.Factor, data.Content1, data.Content2, data.Detail);
            }
        }

        private ObservableCollection<DataSource> _list;

        public HistoryGridData()
        {
            InitializeComponent();
        }

        /// <summary>
        /// CSVの見出し行（一覧の列と同じ並び）
        /// </summary>
        public static string GetCsvColumnHeader()
        {
            return ToCsvLine("Date", "Type", "Address", "Factor", "Content1", "Content2", "Detail");
        }

        /// <summary>
        /// 表示する一覧を差し替える
        /// </summary>
        public void New(ObservableCollection<DataSource> list)
        {
            _list = list;
            dataGrid.ItemsSource = _list;
        }

        /// <summary>
        /// 表示文字列を作り直す（言語切替時）
        /// </summary>
        public void Reload()
        {
            // Until New is called there is nothing to reconvert.
            if (_list == null)
            {
                return;
            }

            foreach (var line in _list)
            {
                line.initData();
            }
            // The rows are the same objects with new HistoryData, so the grid must be told to read
            // them again.
            dataGrid.Items.Refresh();
        }

        /// <summary>
        /// 各項目をダブルクォートで囲み、カンマで繋ぐ
        /// </summary>
        private static string ToCsvLine(params string[] columns)
        {
            // Embedded quotes are doubled and null becomes empty: a"b is written as "a""b", and
            // null as "".
            return String.Join(",", columns.Select(column => "\"" + (column ?? String.Empty).Replace("\"", "\"\"") + "\""));
        }
    }
}
