/*
 * Backs the priority settings screen, where one button switches voice handling between bulk (all)
 * mode and individual mode. A nested data source holds the mode flag and derives the button
 * caption and two visibilities from it. The control starts the data source in individual mode and
 * makes it the DataContext. Each click flips the flag through ChangeMode.
 */
using ClassLibrary;
using DataClass;
using ResourceServiceLib.Properties;
using System.Windows;
using System.Windows.Controls;

namespace MelraRel
{
    /// <summary>
    /// PrioritySetting.xaml の相互作用ロジック
    /// 優先順位設定
    /// </summary>
    public partial class PrioritySetting : UserControl
    {
        #region 内部クラス

        public class DataSource : DataSourceBase
        {
            /// <summary>
            /// True means all mode. The getters below are derived from this flag, so change it only
            /// through ToAllMode, which raises their change notifications.
            /// </summary>
            private bool allMode_;

            /// <summary>
            /// 音声一括化/個別化ボタンの名称
            /// </summary>
            public string ChangeModeName
            {
                get
                {
                    // The caption names the mode the button would switch to: in all mode it offers
                    // individual, and in individual mode it offers bulk.
                    if (allMode_)
                        return ResourceServiceLib.Properties.Resources.UiPriority_DispIndividual;
                    else
                        return ResourceServiceLib.Properties.Resources.UiPriority_DispBulk;
                }
            }

            /// <summary>
            /// 音声一括化ボタンの表示状態
            /// </summary>
            public Visibility IsAllModeVisible
            {
                get
                {
                    // Hidden, not Collapsed, keeps the element's layout space while it is not
                    // shown. This property and the next one always return opposite values.
                    if (allMode_)
                        return Visibility.Visible;
                    else
                        return Visibility.Hidden;
                }
            }

            /// <summary>
            /// 音声個別化ボタンの表示状態
            /// </summary>
            public Visibility IsIndividualModeVisible
            {
                get
                {
                    if (allMode_)
                        return Visibility.Hidden;
                    else
                        return Visibility.Visible;
                }
            }

            /// <summary>
            /// モードの切り替え
            /// </summary>
            /// <param name="toAllMode">true:ALL化、false:個別化</param>
            /// <returns>ALL化されているか</returns>
            public bool ToAllMode(bool toAllMode)
            {
                // Notifications are raised even when the value is unchanged, so ToAllMode(false)
                // in the constructor still refreshes all three bindings.
                allMode_ = toAllMode;

                // ボタンフラグの更新

                // ボタン名称
                RaisePropertyChanged("ChangeModeName");

                // ボタン表示状態
                RaisePropertyChanged("IsAllModeVisible");
                RaisePropertyChanged("IsIndividualModeVisible");

                return allMode_;
            }

            /// <summary>
            /// モードの切り替え
            /// </summary>
            /// <returns>ALL化されているか</returns>
            public bool ChangeMode()
            {
                // From individual mode (false), this calls ToAllMode(true) and returns true.
                return ToAllMode(!allMode_);
            }

        }

        #endregion

        #region 初期化
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PrioritySetting()
        {
            InitializeComponent();

            var dataSource = new DataSource();
            this.IsVisibleChanged += dataSource.IsVisibleChanged;
            // 初期は個別モード
            dataSource.ToAllMode(false);
            // DataContext is assigned after the initial mode is set, so the bindings first read
            // individual-mode values.
            this.DataContext = dataSource;
        }

        #endregion

        /// <summary>
        /// 音声一括化/個別化ボタンのクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var dataSource = this.DataContext as DataSource;
            // If DataContext is not a DataSource, the as-cast yields null and the click does
            // nothing.
            dataSource?.ChangeMode();
        }
    }
}
