/*
 * Top-level maintenance window that hosts several content panels and a row of main buttons. The
 * page-change command passes a MentWindowCommandParam, which checks the matching main button and
 * shows only the matching panel. MentenanceContext is initialized before InitializeComponent
 * builds the XAML-declared panels. On closing, the window closes every other window except main
 * and maintenance ones, disconnects the leader unit and finishes the context; once closed, it
 * disposes the basic panel.
 */
using DataClass;
using System.Windows.Media.Animation;
using MelraRel.Remote;
using static MelraRel.RemoteDataControl;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.ComponentModel;

namespace MelraRel
{
    /// <summary>
    /// MaintenanceWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MaintenanceWindow : Window
    {
        public MaintenanceWindow()
        {
            // Must run before InitializeComponent, because the panels are constructed there and
            // controls such as HistoryListFile register with the context in their constructors.
            MentenanceContext.Instance.Init();

            InitializeComponent();
        }

        /// <summary>
        /// 画面移動イベント
        /// </summary>
        private void ViewPageChangeCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is cast directly, so the command must be bound with a
            // MentWindowCommandParam value.
            var mode = (MentWindowCommandParam)e.Parameter;
            selectMaintenanceButton(mode);
        }

        /// <summary>
        /// Public entry point that can also be called from outside the command path to switch
        /// pages.
        /// </summary>
        public void selectMaintenanceButton(MentWindowCommandParam param)
        {
            selectMainButton(param);

            // Each panel is Visible only for its own value and Hidden otherwise, so one known
            // value shows exactly one panel; Hidden, unlike Collapsed, keeps the panel's layout
            // space.
            this.MaintBasicContents.Visibility = param == MentWindowCommandParam.Basic ? Visibility.Visible : Visibility.Hidden;
            this.HistoryListFile.Visibility = param == MentWindowCommandParam.HistoryListFile ? Visibility.Visible : Visibility.Hidden;
            this.SendMailLog.Visibility = param == MentWindowCommandParam.SendMailLog ? Visibility.Visible : Visibility.Hidden;
            this.HistoryainContents.Visibility = param == MentWindowCommandParam.OnLineHistory ? Visibility.Visible : Visibility.Hidden;
            this.UnitStateainContents.Visibility = param == MentWindowCommandParam.ConfigStatus ? Visibility.Visible : Visibility.Hidden;
            this.BroadcastStateainContents.Visibility = param == MentWindowCommandParam.StreamStatus ? Visibility.Visible : Visibility.Hidden;
            this.TerminalStateainContents.Visibility = param == MentWindowCommandParam.ContactStatus ? Visibility.Visible : Visibility.Hidden;
            this.ImpMainInitContents.Visibility = param == MentWindowCommandParam.ImpInit ? Visibility.Visible : Visibility.Hidden;
            this.ImpMainEditContents.Visibility = param == MentWindowCommandParam.ImpEdit ? Visibility.Visible : Visibility.Hidden;
            this.AncMainSettingContents.Visibility = param == MentWindowCommandParam.AncSetting ? Visibility.Visible : Visibility.Hidden;
            this.AncMainReferenceContents.Visibility = param == MentWindowCommandParam.AncReference ? Visibility.Visible : Visibility.Hidden;
        }

        private void selectMainButton(MentWindowCommandParam param)
        {
            // A value with no case leaves the button selection as it was.
            switch (param)
            {
                case MentWindowCommandParam.Basic: MainBtnBasic.IsChecked = true; break;
                case MentWindowCommandParam.HistoryListFile: MainBtnHistoryListFile.IsChecked = true; break;
                case MentWindowCommandParam.SendMailLog: MainBtnSendMailLog.IsChecked = true; break;
                case MentWindowCommandParam.OnLineHistory: MainBtnOnLineHistory.IsChecked = true; break;
                case MentWindowCommandParam.ConfigStatus: MainBtnConfigStatus.IsChecked = true; break;
                case MentWindowCommandParam.StreamStatus: MainBtnStreamStatus.IsChecked = true; break;
                case MentWindowCommandParam.ContactStatus: MainBtnContactStatus.IsChecked = true; break;
                case MentWindowCommandParam.ImpInit: MainBtnImpMainInit.IsChecked = true; break;
                case MentWindowCommandParam.ImpEdit: MainBtnImpMainEdit.IsChecked = true; break;
                case MentWindowCommandParam.AncSetting: MainBtnAncSetting.IsChecked = true; break;
                case MentWindowCommandParam.AncReference: MainBtnAncReference.IsChecked = true; break;
                default:
                    break;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            UnInitialize(true);
        }

        /// <summary>
        /// When finish is false, MentenanceContext.Finish is skipped, so the context survives while
        /// other windows are closed and the leader is disconnected.
        /// </summary>
        public void UnInitialize(bool finish)
        {
            //MainWindow以外のwindowを削除
            for (int i = App.Current.Windows.Count - 1; i >= 0; i--)
            {
                // Closes every window that is neither a MainWindow nor a MaintenanceWindow;
                // exceptions from Close are swallowed so one failure does not stop the remaining
                // windows.
                if ((App.Current.Windows[i] as MainWindow) == null)
                {
                    if ((App.Current.Windows[i] as MaintenanceWindow) == null)
                    {   // メンテナンス画面以外ならクローズ
                        try
                        {
                            App.Current.Windows[i].Close();
                        }
                        catch (Exception) { }
                    }
                }
            }

            // The empty callback ignores the disconnect result, so teardown continues whatever the
            // outcome.
            UnitManager.Instance.disconnectLeader((result) => { });
            if (finish)
            {
                MentenanceContext.Instance.Finish();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs after Closing has already closed the other windows and finished the context.
            MaintBasicContents.Dispose();
        }
    }
}
