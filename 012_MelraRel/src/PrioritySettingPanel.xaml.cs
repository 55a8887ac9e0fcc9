/*
 * Shows a priority list in a DataGrid whose data source is picked by the SourceType string. When
 * SourceType changes, the callback builds the matching source object, makes the grid refresh and
 * take focus whenever that source raises listUpdate_, subscribes it to the panel's visibility
 * changes and sets it as DataContext. Column-header clicks bypass the grid's built-in sorting:
 * PrioritySorting toggles the direction and always adds IntNo as a second sort key.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace MelraRel
{
    /// <summary>
    /// PrioritySettingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class PrioritySettingPanel : UserControl
    {
        /// <summary>SourceType設定用依存プロパティ</summary>
        public static readonly DependencyProperty SourceTypeProperty = DependencyProperty.Register("SourceType", typeof(string), typeof(PrioritySettingPanel),
            new FrameworkPropertyMetadata(("")
          , (d, e) => {
              // Runs on each change of SourceType; d is the panel whose value changed, so the cast
              // only fails if the callback is reached from another type.
              var me = d as PrioritySettingPanel;
              if (me != null)
              {
                  SettingPage.PrioritySetting.PriorityDataSource dataSource;
                  string newSourceType = e.NewValue.ToString();
                  if (newSourceType == SettingPage.PrioritySetting.PriorityDataSourceEv.Signature)
                  {
                      dataSource = new SettingPage.PrioritySetting.PriorityDataSourceEv();
                  }
                  else if (newSourceType == SettingPage.PrioritySetting.PriorityDataSourceAudioIn.Signature)
                  {
                      dataSource = new SettingPage.PrioritySetting.PriorityDataSourceAudioIn();
                  }
                  else if (newSourceType == SettingPage.PrioritySetting.PriorityDataSourceRm.Signature)
                  {
                      dataSource = new SettingPage.PrioritySetting.PriorityDataSourceRm();
                  }
                  else if (newSourceType == SettingPage.PrioritySetting.PriorityDataSourcePm.Signature)
                  {
                      dataSource = new SettingPage.PrioritySetting.PriorityDataSourcePm();
                  }
                  else if (newSourceType == SettingPage.PrioritySetting.PriorityDataSourceChime.Signature)
                  {
                      dataSource = new SettingPage.PrioritySetting.PriorityDataSourceChime();
                  }
                  else
                  {
                      // An unrecognised signature leaves DataContext and all subscriptions as they
                      // were, so the previously bound source stays in use.
                      return;
                  }

                  // Refreshing the grid's view makes it re-read and re-sort the rows after the
                  // source changes its list; dataGrid_ is checked first because the event may fire
                  // when it is not set.
                  dataSource.listUpdate_ += (sender, args) =>
                  {
                      if (me.dataGrid_ != null)
                      {
                          me.dataGrid_.Items?.Refresh();
                          me.dataGrid_.Focus();
                      }
                  };
                  // Lets the new source react when the panel is shown or hidden.
                  me.IsVisibleChanged += dataSource.IsVisibleChanged;
                  me.DataContext = dataSource;
              }
          }));

        /// <summary>
        /// SourceType
        /// </summary>
        public string SourceType
        {
            get { return (string)GetValue(SourceTypeProperty); }
            set { SetValue(SourceTypeProperty, value); }
        }

        #region コンストラクタ
        public PrioritySettingPanel()
        {
            InitializeComponent();
        }
        #endregion

        #region スコープの重複を避けるため、assignの呼び出し箇所を関数に
        /// <summary>
        /// Forwards to the static PrioritySorting so the same sorting rules can be used from other
        /// grids' handlers.
        /// </summary>
        private void dataGrid__Sorting(object sender, DataGridSortingEventArgs e)
        {
            PrioritySorting(sender, e);
        }
        #endregion

        #region ソーティング処理 コード
        /// <summary>ソーティング処理</summary>
        /// <param name="sender">呼出し元</param>
        /// <param name="e">イベント引数</param>
        public static void PrioritySorting(object sender, DataGridSortingEventArgs e)
        {
            // ソーティング済みの条件
            var sortedCondition = System.Windows.Data.CollectionViewSource.GetDefaultView(((DataGrid)sender).ItemsSource);
            // initialize
            ListSortDirection sortDirection = ListSortDirection.Ascending;

            // クリック列に未適用もしくは指定(列名)と同じ(列名)の並び替え条件が適用された場合は昇順で並び替え
            // 但し指定(列名)と同じ(列名)で昇順しかない場合は降順を適用
            if (sortedCondition.SortDescriptions.FirstOrDefault().PropertyName == e.Column.SortMemberPath)
            {
                // 降順が適用済みの場合は昇順を適用
                sortDirection = (sortedCondition.SortDescriptions.FirstOrDefault().Direction == ListSortDirection.Descending ? ListSortDirection.Ascending : ListSortDirection.Descending);
            }
            // Clearing leaves only the two keys added below. Example: sorted by Name ascending,
            // Name clicked again gives Name descending then IntNo descending; clicking another
            // column gives that column ascending.
            sortedCondition.SortDescriptions.Clear();

            // ソート条件を適用
            AddSortColumn((DataGrid)sender, e.Column.SortMemberPath, sortDirection);
            // IntNo is a tie-breaker in the same direction, so rows with equal values in the
            // clicked column keep a fixed order. If IntNo itself was clicked, it is added twice.
            AddSortColumn((DataGrid)sender, "IntNo", sortDirection);

            // Marks the event handled so the DataGrid's own sorting does not replace these sort
            // descriptions.
            e.Handled = true;

        }
        /// <summary>
        /// ソートしている列にマークを付ける
        /// </summary>
        private static void AddSortColumn(DataGrid sender, string sortColumn, ListSortDirection direction)
        {
            // Sort keys go on the default view of ItemsSource, which is the view the grid
            // displays.
            System.Windows.Data.CollectionViewSource.GetDefaultView(sender.ItemsSource).SortDescriptions.Add(new SortDescription(sortColumn, direction));
            foreach (var col in sender.Columns.Where(x => x.SortMemberPath == sortColumn))
            {
                // Sets the header arrow of every column sorting on this member path, including the
                // IntNo column when the grid has one.
                col.SortDirection = direction;
            }
        }
        #endregion
    }
}
