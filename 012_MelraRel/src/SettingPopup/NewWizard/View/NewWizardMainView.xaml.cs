/*
 * Hosts the wizard window with its own NewWizardMainViewModel as DataContext. It forwards Closing,
 * which may cancel the close through CancelEventArgs, and disposes the view model once the window
 * has closed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using MelraRel.SettingPopup.NewWizard.ViewModel;

namespace MelraRel.SettingPopup.NewWizard.View
{
    /// <summary>
    /// 簡易設定モードの新規作成ウィザード
    /// DialogResultは設定ファイルを作成した時のみtrueです。
    /// </summary>
    public partial class NewWizardMainView : Window
    {
        public NewWizardMainView()
        {
            InitializeComponent();
            DataContext = new NewWizardMainViewModel();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            (DataContext as NewWizardMainViewModel)?.OnWindow_Closing(sender, e);
        }

        /// <summary>
        /// Closed runs only after a close that was not cancelled, so the view model is disposed
        /// once, after its last use.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            (DataContext as NewWizardMainViewModel)?.Dispose();
        }
    }
}
