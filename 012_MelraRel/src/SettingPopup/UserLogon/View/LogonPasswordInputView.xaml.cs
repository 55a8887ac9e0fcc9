/*
 * Re-entry prompt whose code forwards a write-only Caption to its view model. It also wraps the
 * _Password box in a Password property, since PasswordBox text cannot be data-bound.
 */
using MelraRel.SettingPopup.UserLogon.ViewModel;
using System.Windows;

namespace MelraRel.SettingPopup.UserLogon.View
{
    /// <summary>
    /// LogonPasswordInputView.xaml の相互作用ロジック
    /// </summary>
    public partial class LogonPasswordInputView : Window
    {
        /// <summary>
        /// タイトルバーの文字列を設定する
        /// </summary>
        public string Caption
        {
            set
            {
                // If DataContext is not a LogonPasswordInputViewModel, the caption is dropped.
                if ((DataContext as LogonPasswordInputViewModel) is {} vm)
                {
                    vm.Caption = value;
                }
            }
        }

        /// <summary>
        /// 入力文字列を取得または設定する
        /// </summary>
        public string Password
        {
            // Read after ShowDialog returns to get the typed text; the result is null only when
            // the box is absent.
            get => _Password?.Password;
            set
            {
                if (_Password != null)
                {
                    _Password.Password = value;
                }
            }
        }

        public LogonPasswordInputView()
        {
            InitializeComponent();
            DataContext = new LogonPasswordInputViewModel();
        }
    }
}
