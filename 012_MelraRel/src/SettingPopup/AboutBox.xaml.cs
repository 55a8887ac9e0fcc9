/*
 * Shows the application version in a dialog. The window is its own DataContext, so the XAML
 * binding reads the Version property, and the OK button closes the window.
 */
using System;
using System.Windows;

namespace MelraRel.SettingPopup
{
    /// <summary>
    /// AboutBox.xaml の相互作用ロジック
    /// </summary>
    public partial class AboutBox : Window
    {
        // アプリケーションのバージョンを取得
        public string Version
        {
            get
            {
                // Minor is padded to two digits and revision to three, so major 1, minor 2,
                // revision 5 gives "Ver.1.02.005". Longer values are kept whole, not cut.
                string version = string.Format("Ver.{0}.{1}.{2}", 
                    AppConst.SoftwareVersion_Major,                             
                    AppConst.SoftwareVersion_Minor.ToString().PadLeft(2, '0'),  // 2桁未満のとき0で補間
                    AppConst.SoftwareVersion_Revision.ToString().PadLeft(3, '0'));  // 3桁未満のとき0で補間

                return version;
            }
        }

        public AboutBox()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// OKボタンをクリックしたとき閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
