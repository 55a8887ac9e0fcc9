/*
 * Backs the password change window with one command per user level, each given the window as
 * parameter. A command takes the new password from that level's box and asks for it again in a
 * LogonPasswordInputView owned by the window. UserLogonManager writes it only if both entries are
 * equal. Commands are created on first get and reused afterwards. Exceptions from the prompt or
 * the write are caught and shown as a message instead of propagating.
 */
using MelraRel.SettingPopup.UserLogon.View;
using Helper;
using ResourceServiceLib.Properties;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace MelraRel.SettingPopup.UserLogon.ViewModel
{
    /// <summary>
    /// LogonPasswordChangeView の ViewModel クラス
    /// </summary>
    public class LogonPasswordChangeViewModel : INotifyPropertyChanged
    {
        #region Command: Definition

        /// <summary>
        /// アプリケーション上級者パスワード更新の呼び出し
        /// </summary>
        private RelayCommand UpdateAdvancedEndUser_;

        /// <summary>
        /// インストーラパスワード更新の呼び出し
        /// </summary>
        private RelayCommand UpdateInstaller_;

        /// <summary>
        /// アドミニストレータパスワード更新の呼び出し
        /// </summary>
        private RelayCommand UpdateAdministrator_;

        /// <summary>
        /// 終了の呼び出し
        /// </summary>
        private RelayCommand Close_;
        #endregion

        #region Command: Public

        /// <summary>
        /// アプリケーション上級者パスワード更新の呼び出しを取得する
        /// </summary>
        public ICommand UpdateAdvancedEndUser
        {
            get
            {
                // Created on first access; later reads return the cached instance, so bindings
                // share one command.
                if (UpdateAdvancedEndUser_ != null) return UpdateAdvancedEndUser_;
                return UpdateAdvancedEndUser_ = new RelayCommand(DoUpdateAdvancedEndUser);
            }
        }

        /// <summary>
        /// インストーラパスワード更新の呼び出しを取得する
        /// </summary>
        public ICommand UpdateInstaller
        {
            get
            {
                if (UpdateInstaller_ != null) return UpdateInstaller_;
                return UpdateInstaller_ = new RelayCommand(DoUpdateInstaller);
            }
        }

        /// <summary>
        /// アドミニストレータパスワード更新の呼び出しを取得する
        /// </summary>
        public ICommand UpdateAdministrator
        {
            get
            {
                if (UpdateAdministrator_ != null) return UpdateAdministrator_;
                return UpdateAdministrator_ = new RelayCommand(DoUpdateAdministrator);
            }
        }

        /// <summary>
        /// 終了の呼び出しを取得する
        /// </summary>
        public ICommand Close
        {
            get
            {
                if (Close_ != null) return Close_;
                return Close_ = new RelayCommand(DoClose);
            }
        }
        #endregion

        #region Command: Method
        public void DoUpdateAdvancedEndUser(object parameter)
        {
            // Any other parameter, including null, makes the command do nothing.
            if (parameter is LogonPasswordChangeView view)
            {
                UpdatePassword(view, LogonUsers.AdvancedEndUser, view._Password_AdvancedEndUser.Password);
            }
        }

        public void DoUpdateInstaller(object parameter)
        {
            if (parameter is LogonPasswordChangeView view)
            {
                UpdatePassword(view, LogonUsers.Installer, view._Password_Installer.Password);
            }
        }

        public void DoUpdateAdministrator(object parameter)
        {
            if (parameter is LogonPasswordChangeView view)
            {
                UpdatePassword(view, LogonUsers.Administrator, view._Password_Administrator.Password);
            }
        }

        public void DoClose(object parameter)
        {
            (parameter as Window)?.Close();
        }

        /// <summary>
        /// パスワードを更新する
        /// </summary>
        /// <param name="owner">親ビュー</param>
        /// <param name="user">ログオンユーザー</param>
        /// <param name="password">新しいパスワード</param>
        public void UpdatePassword(Window owner, LogonUsers user, string password)
        {
            try
            {
                // A new prompt is built for every update, and setting Owner ties the modal prompt
                // to the change window.
                LogonPasswordInputView view = new LogonPasswordInputView();
                view.Owner = owner;
                // ShowDialog returns true only when the prompt's OK command set DialogResult.
                // Cancel or closing the window gives false, and nothing is written.
                if (view.ShowDialog() == true)
                {
                    // An exact, case-sensitive comparison. An empty new password re-entered as
                    // empty passes and is written.
                    if (view.Password != password)
                    {
                        MessageBox.Show(Resources.Message_Passwordmismatch, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    // If WritePassword throws, the success message is skipped and the catch
                    // reports the error.
                    UserLogonManager.WritePassword(user, password);
                    MessageBox.Show(Resources.Message_PasswordUpdated, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported with an error icon, and the change window stays open.
                MessageBox.Show(ex.Message, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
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
