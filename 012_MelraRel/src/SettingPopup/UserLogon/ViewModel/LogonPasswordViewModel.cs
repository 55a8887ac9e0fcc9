/*
 * Decides whether the logon window's Startup command is enabled by checking the typed password
 * against the chosen user's stored password. CanDoStartup hashes the input with HashPBKDF2 for
 * view.User. It accepts the input if it verifies against the stored value, read once and cached,
 * or against the third item of that user's UserInfo entry. The view calls OnPasswordChanged so WPF
 * evaluates the check again. Running the command just closes the window with DialogResult true.
 */
using MelraRel.SettingPopup.UserLogon.View;
using Helper;
using System;
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace MelraRel.SettingPopup.UserLogon.ViewModel
{
    /// <summary>
    /// LogonPasswordView の ViewModel クラス
    /// </summary>
    public class LogonPasswordViewModel : INotifyPropertyChanged
    {
        #region Command: Definition

        /// <summary>
        /// 起動の呼び出し
        /// </summary>
        private RelayCommand Startup_;
        #endregion

        #region Command: Variable
        /// <summary>
        /// 登録済みのパスワードを格納する
        /// </summary>
        private string PasswordCache_ = null;
        #endregion

        #region Command: Public

        /// <summary>
        /// 起動の呼び出しを取得する
        /// </summary>
        public ICommand Startup
        {
            get
            {
                if (Startup_ != null) return Startup_;
                return Startup_ = new RelayCommand(DoStartup, CanDoStartup);
            }
        }
        #endregion

        #region Command: Method
        /// <summary>
        /// 起動
        /// </summary>
        /// <param name="parameter">パラメータ</param>
        public void DoStartup(object parameter)
        {
            if (parameter is Window view)
            {
                view.DialogResult = true;
                view.Close();
            }
        }

        /// <summary>
        /// 起動可
        /// </summary>
        /// <param name="parameter">パラメータ</param>
        /// <returns>処理結果</returns>
        public bool CanDoStartup(object parameter)
        {
            try
            {
                if (parameter is LogonPasswordView view)
                {
                    // Read lazily, and again on later checks only while the result is null. The
                    // cache is not keyed by user, so User must be set before the first check.
                    if (PasswordCache_ == null)
                    {
                        PasswordCache_ = UserLogonManager.ReadPassword(view.User);
                    }
                    string InputPassword = UserLogonManager.HashPBKDF2(view.User, view._Password.Password);
                    return UserLogonManager.Verify(PasswordCache_, InputPassword) || (UserLogonManager.UserInfo.ContainsKey(view.User) && UserLogonManager.Verify(UserLogonManager.UserInfo[view.User].Item3, InputPassword));
                }
            }
            catch (Exception)
            {
            }
            // Also reached when the parameter is not a LogonPasswordView or any step throws, so
            // the command stays disabled instead of an exception escaping CanExecute.
            return false;
        }

        /// <summary>
        /// パスワードが変更されたときの処理を行う
        /// </summary>
        public void OnPasswordChanged()
        {
            (Startup as RelayCommand).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// レイアウトとレンダリングが全て完了したときの処理を行う
        /// </summary>
        /// <param name="sender">イベント発行者</param>
        /// <param name="e">イベントデータ</param>
        public void OnWindow_ContentRendered(object sender, EventArgs e)
        {
            // Shows a wait cursor during the first check, since it may read the stored password
            // and run the PBKDF2 hash.
            using (new WaitCursor())
            {
                OnPasswordChanged();    // フォーカスされた時はトリガが来ないための対処処理
            }
        }
        #endregion

        #region INotifyChanged-Property
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
