/*
 * Shows the rows of one mismatch check in a modeless window, keeping a single window through the
 * static instance_ so that opening another closes the previous one. The DataSource view model
 * reruns the check when it is constructed, on the update command and whenever
 * notifyPropertyChanged runs. It then rebuilds DataList from the check's Content. Column headers
 * and their visibility are served by index through Accessor callbacks over the check's Header, and
 * each row wraps one Detail whose Content is read by index the same way. The correct-errors
 * command passes the chosen row's Detail back to the check's CorrectError.
 */
using System.Windows;
using System.Windows.Input;
using MelraRel.CommonCtrl.Pattern;

namespace MelraRel.SettingPage.InvalidSetting
{
    /// <summary>
    /// MismatchDetail.xaml の相互作用ロジック
    /// </summary>
    public partial class MismatchDetail : Window
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected MismatchDetail(InvalidSetting invalid)
        {
            InitializeComponent();

            // Constructing DataSource already runs the check, so the list is filled before the
            // window is shown.
            DataContext = new DataSource(invalid);
        }

        /// <summary>
        /// 一覧の更新
        /// </summary>
        public void ListUpdate()
        {
            (DataContext as DataSource)?.UpdateList(true);
        }

        /// <summary>
        /// 不整合を修正コマンド
        /// </summary>
        private void CorrectErrorsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter is the bound row; rows without a Detail are ignored.
            var detail = e.Parameter as DataSource.DetailData;
            if (detail?.Detail != null)
            {
                (DataContext as DataSource)?.Invalid?.CorrectError(detail.Detail);
            }
        }

        /// <summary>
        /// 一覧更新コマンド
        /// </summary>
        private void UpdateListCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ListUpdate();
        }

        /// <summary>
        /// シングルトンインスタンス
        /// </summary>
        public static MismatchDetail instance_ { get; protected set; }

        /// <summary>
        /// 静的メソッド、モードレスで開く
        /// </summary>
        public static void ShowModeless(Window owner, InvalidSetting invalid)
        {
            // Closing the previous window first keeps at most one detail window open, and the new
            // window then replaces instance_.
            instance_?.Close();
            instance_ = new MismatchDetail(invalid);
            instance_.Owner = owner;
            instance_.Show();
        }

        #region データソース
        public class DataSource : DataSourceBase
        {
            #region プロパティ
            /// <summary>
            /// タイトル
            /// </summary>
            public string Title
            {
                get { return Invalid?.Description; }
            }
            /// <summary>
            /// ヘッダ
            /// </summary>
            public Accessor<string> Header { get; }
            /// <summary>
            /// 表示
            /// </summary>
            public Accessor<Visibility> Visible { get; }
            /// <summary>
            /// データリスト
            /// </summary>
            public System.Collections.ObjectModel.ObservableCollection<DetailData> DataList { get; set; }
            /// <summary>
            /// 不整合情報オブジェクト
            /// </summary>
            public InvalidSetting Invalid { get; private set; }

            public class DetailData
            {
                /// <summary>
                /// 内容
                /// </summary>
                public Accessor<object> Content { get; }
                /// <summary>
                /// 修正方法
                /// </summary>
                public string CorrectWay
                {
                    get { return Detail?.CorrectWay; }
                }
                /// <summary>
                /// 情報
                /// </summary>
                public InvalidSetting.Detail Detail { get; private set; }

                public DetailData(InvalidSetting.Detail detail)
                {
                    Detail = detail;
                    // Content is indexed by column through getContent rather than copied, so it
                    // always reflects the wrapped Detail.
                    Content = new Accessor<object>(getContent, null, string.Empty);
                }

                /// <summary>
                /// 内容取得
                /// </summary>
                protected object getContent(int index)
                {
                    var contents = Detail?.Content;
                    // Columns past the end of Content show an empty string instead of throwing.
                    // For example, a two-element Content leaves column 2 blank.
                    if (contents == null || index < 0 || index >= contents.Length)
                    {
                        return string.Empty;
                    }
                    return contents[index];
                }
            }
            #endregion

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public DataSource(InvalidSetting invalid)
            {
                Invalid = invalid;
                Header = new Accessor<string>(getHeader, null, string.Empty);
                Visible = new Accessor<Visibility>(getVisible, null, Visibility.Collapsed);
                UpdateList(true);
            }

            /// <summary>
            /// リスト更新
            /// </summary>
            public void UpdateList(bool recheck)
            {
                if (recheck)
                {
                    // With recheck true the check is rerun over all types before Content is
                    // copied; with false, whatever Content already holds is shown.
                    Invalid?.Check(false, InvalidType.ALL);
                }
                var details = new System.Collections.ObjectModel.ObservableCollection<DetailData>();
                if (Invalid != null)
                {
                    foreach (var detail in Invalid.Content)
                    {
                        details.Add(new DetailData(detail));
                    }
                }
                // A new collection is assigned rather than the old one being cleared, so the list
                // view refreshes through the DataList change notification.
                DataList = details;
                RaisePropertyChanged("DataList");
            }

            /// <summary>
            /// ヘッダ名取得
            /// </summary>
            protected string getHeader(int index)
            {
                var header = Invalid?.Header;
                if (header == null || index < 0 || index >= header.Length)
                {
                    return string.Empty;
                }
                // Header entries are objects and are shown through ToString; out-of-range columns
                // get an empty string.
                return header[index].ToString();
            }
            /// <summary>
            /// ヘッダ表示状態取得
            /// </summary>
            protected Visibility getVisible(int index)
            {
                var header = Invalid?.Header;
                // A column is visible only when Header has an entry at that index. With three
                // header entries, columns 0–2 show and the rest collapse.
                if (header == null || index < 0 || index >= header.Length)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
            
            /// <summary>
            /// 暫定ハンドラ
            /// </summary>
            protected override void notifyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e,bool ownerIsVisible)
            {
                // Every notification reruns the check and refreshes the title, headers and
                // visibility.
                UpdateList(true);
                RaisePropertyChanged("Title");
                Header.RaisePropertyChanged();
                Visible.RaisePropertyChanged();
                // When the sender is ApplicationContext, the open detail window is closed after
                // the refresh.
                if (sender is ApplicationContext)
                {
                    MismatchDetail.instance_?.Close();
                }
            }
        }
        #endregion
    }
}
