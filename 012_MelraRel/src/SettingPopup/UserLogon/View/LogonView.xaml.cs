/*
 * Logon window that only builds its UI and sets a new LogonViewModel as its DataContext.
 */
using MelraRel.SettingPopup.UserLogon.ViewModel;
using System.Windows;

namespace MelraRel.SettingPopup.UserLogon.View
{
    /// <summary>
    /// LogonView.xaml の相互作用ロジック
    /// </summary>
    public partial class LogonView : Window
    {
        public LogonView()
        {
            InitializeComponent();
            DataContext = new LogonViewModel();
        }
    }
}
