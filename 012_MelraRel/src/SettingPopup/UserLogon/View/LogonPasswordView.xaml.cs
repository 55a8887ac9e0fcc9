/*
 * Logon password window that throttles password checks. The first change after an idle period is
 * checked at once, and later changes within 500 ms are not. When the one-shot timer fires, the
 * gate reopens and a final check runs on the UI thread. User must be set before the first check,
 * because the view model reads that user's stored password.
 */
using MelraRel.SettingPopup.UserLogon.ViewModel;
using Helper;
using System;
using System.Timers;
using System.Threading;
using System.Windows;

namespace MelraRel.SettingPopup.UserLogon.View
{
    /// <summary>
    /// LogonPasswordView.xaml の相互作用ロジック
    /// </summary>
    public partial class LogonPasswordView : Window
    {
        /// <summary>
        /// ログオンユーザーを取得または設定する
        /// </summary>
        public LogonUsers User { get; set; }

        private System.Timers.Timer DelayCheck_ = new System.Timers.Timer()
        {
            Enabled = false,
            AutoReset = false,
            Interval = 500 //ms
        };
        /// <summary>
        /// Starts signaled so the first change is checked immediately; WaitOne(0) consumes the
        /// signal without blocking.
        /// </summary>
        private AutoResetEvent Checker_ = new AutoResetEvent(true);

        /// <summary>
        /// 本クラスの新しいインスタンスを初期化する
        /// </summary>
        public LogonPasswordView()
        {
            InitializeComponent();
            DataContext = new LogonPasswordViewModel();

            DelayCheck_.Elapsed += (sender, e) =>
            {
                // Elapsed runs on a thread-pool thread, so the reset and check are marshalled to
                // the dispatcher.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Checker_.Set();
                    (DataContext as LogonPasswordViewModel)?.OnPasswordChanged();
                }));
            };
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            (DataContext as LogonPasswordViewModel)?.OnWindow_ContentRendered(sender, e);
        }

        private void _Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (Checker_.WaitOne(0))
            {
                (DataContext as LogonPasswordViewModel)?.OnPasswordChanged();
                DelayCheck_.Start();
            }
        }
    }
}
