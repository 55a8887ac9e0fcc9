/*
 * Password prompt window whose only logic is the button handler, which sets DialogResult to true,
 * so the caller's ShowDialog returns true.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelraRel.SettingPopup
{
    /// <summary>
    /// RemoteAuthPassword.xaml の相互作用ロジック
    /// </summary>
    public partial class RemoteAuthPassword : Window
    {
        public RemoteAuthPassword()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
