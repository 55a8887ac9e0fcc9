/*
 * Dialog for entering a current password, a new password and its re-entry. The command is enabled
 * only while the new password and its re-entry are equal. This is re-queried through
 * CommandManager on every PasswordChanged. On execute, each of the three fields must be empty or
 * have a length from AppConst.PasswordRangeMin to PasswordRangeMax, using only ASCII letters and
 * digits. Success sets DialogResult to true; any failure shows one warning and leaves the dialog
 * open.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using ResourceServiceLib.Properties;

namespace MelraRel.SettingPopup
{
    /// <summary>
    /// SetPassword.xaml の相互作用ロジック
    /// </summary>
    public partial class SetPassword : Window
    {
        public SetPassword()
        {
            InitializeComponent();
        }

        /// <summary>
        /// コンテンツを作る前に実行
        /// </summary>
        /// <param name="oldStr">現在のパスワード</param>
        /// <param name="newStr">新パスワード</param>
        public SetPassword(string oldStr, string newStr)
        {
            // Prefills the current and new boxes but leaves the re-entry box empty. The command
            // therefore stays disabled until the new password is typed again, unless newStr is
            // empty.
            InitializeComponent();
            oldPassword_.Password = oldStr;
            newPassword_.Password = newStr;
        }

        /// <summary>
        /// シフトしたコンテンツを作る直前に実行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void ChangePasswordCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only equality is tested here; length and characters are tested on execute. Two empty
            // boxes are equal, so the command is enabled before anything is typed.
            e.CanExecute = (newPassword_.Password == newPasswordReInput_.Password) ? true : false;
        }

        private void ChangePasswordCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string oldStr = oldPassword_.Password;

            // && binds tighter than ||, so this reads as empty OR (in range AND alphanumeric), and
            // an empty field always passes. With a minimum of 4, "abc" fails on length, "ab-12"
            // fails the regex and "" passes.
            if (oldStr == string.Empty || (oldStr.Length >= AppConst.PasswordRangeMin && oldStr.Length <= AppConst.PasswordRangeMax) && new Regex(@"^[0-9a-zA-Z]+$").IsMatch(oldStr))
            {
                string newStr = this.newPassword_.Password;

                // Same rule for the new password, so an empty new password is accepted.
                if (newStr == string.Empty || (newStr.Length >= AppConst.PasswordRangeMin && newStr.Length <= AppConst.PasswordRangeMax) && new Regex(@"^[0-9a-zA-Z]+$").IsMatch(newStr))
                {
                    string newStr2 = this.newPasswordReInput_.Password;

                    // The re-entry is checked for format only here; its equality with the new
                    // password comes from CanExecute.
                    if (newStr2 == string.Empty || (newStr2.Length >= AppConst.PasswordRangeMin && newStr2.Length <= AppConst.PasswordRangeMax) && new Regex(@"^[0-9a-zA-Z]+$").IsMatch(newStr2))
                    {
                        // DialogResult true is what the caller of ShowDialog sees as acceptance.
                        this.DialogResult = true;
                        this.Close();
                    }
                    else
                    {
                        // All three failure branches show the same message, so the user is not
                        // told which field was rejected.
                        MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgInvalidPassword, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
                else
                {
                    MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgInvalidPassword, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            else
            {
                MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgInvalidPassword, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// パスワード変更（ダイアログを閉じる）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e) // ✓ボタンをクリックすると
        {
            // Runs the same three checks as the command handler. This handler does not go through
            // CanExecute, so the two new entries are not compared on this path.
            string oldStr = oldPassword_.Password;

            if (oldStr == string.Empty || (oldStr.Length >= AppConst.PasswordRangeMin && oldStr.Length <= AppConst.PasswordRangeMax) && new Regex(@"^[0-9a-zA-Z]+$").IsMatch(oldStr))
            {
                string newStr = this.newPassword_.Password;

                if (newStr == string.Empty || (newStr.Length >= AppConst.PasswordRangeMin && newStr.Length <= AppConst.PasswordRangeMax) && new Regex(@"^[0-9a-zA-Z]+$").IsMatch(newStr))
                {
                    string newStr2 = this.newPasswordReInput_.Password;
                    if (newStr2 == string.Empty || (newStr2.Length >= AppConst.PasswordRangeMin && newStr2.Length <= AppConst.PasswordRangeMax) && new Regex(@"^[0-9a-zA-Z]+$").IsMatch(newStr2))
                    {
                        this.DialogResult = true;
                        this.Close();
                    }
                    else
                    {
                        MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgInvalidPassword, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
                else
                {
                    MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgInvalidPassword, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            else
            {
                MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgInvalidPassword, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }



        private void PasswordBox_PassowrdChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password is not a dependency property, so WPF is told to re-query
            // CanExecute after each change.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
