/*
 * Window for changing logon passwords. It creates its own LogonPasswordChangeViewModel, whose
 * commands receive this window so they can read its password boxes.
 */
using MelraRel.SettingPopup.UserLogon.ViewModel;
using System.Windows;

namespace MelraRel.SettingPopup.UserLogon.View
{
    /// <summary>
    /// LogonPasswordChangeView.xaml の相互作用ロジック
    /// </summary>
    public partial class LogonPasswordChangeView : Window
    {
        public LogonPasswordChangeView()
        {
            InitializeComponent();
            DataContext = new LogonPasswordChangeViewModel();
        }
    }
}
