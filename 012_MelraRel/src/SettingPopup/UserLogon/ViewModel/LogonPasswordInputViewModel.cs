/*
 * Backs the password re-entry prompt. It holds the title text, which defaults to a resource
 * string, and offers OK and Cancel commands that receive the window itself. OK sets DialogResult
 * to true before closing, which makes ShowDialog return true for the caller. Cancel only closes,
 * so ShowDialog returns false.
 */
using MelraRel.SettingPopup.UserLogon.View;
using Helper;
using ResourceServiceLib.Properties;
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace MelraRel.SettingPopup.UserLogon.ViewModel
{
    /// <summary>
    /// LogonPasswordInputView の ViewModel クラス
    /// </summary>
    public class LogonPasswordInputViewModel : INotifyPropertyChanged
    {
        #region Property

        /// <summary>
        /// Read from resources when the view model is constructed; a caption set through the view
        /// replaces it.
        /// </summary>
        private string Caption_ = Resources.UiLogon_ReEnterPassword;

        /// <summary>
        /// タイトルバーの文字列を取得または設定する
        /// </summary>
        public string Caption
        {
            get => Caption_;
            set
            {
                Caption_ = value;
                // Notifies by name so the title binding refreshes when the view forwards a new
                // caption.
                NotifyPropertyChanged(nameof(Caption));
            }
        }
        #endregion

        #region Command: Definition

        /// <summary>
        /// OKの呼び出し
        /// </summary>
        private RelayCommand OK_;

        /// <summary>
        /// キャンセルの呼び出し
        /// </summary>
        private RelayCommand Cancel_;
        #endregion

        #region Command: Public

        /// <summary>
        /// OKの呼び出しを取得する
        /// </summary>
        public ICommand OK
        {
            get
            {
                if (OK_ != null) return OK_;
                return OK_ = new RelayCommand(DoOK);
            }
        }

        /// <summary>
        /// キャンセルの呼び出しを取得する
        /// </summary>
        public ICommand Cancel
        {
            get
            {
                if (Cancel_ != null) return Cancel_;
                return Cancel_ = new RelayCommand(DoCancel);
            }
        }
        #endregion

        #region Command: Method
        public void DoOK(object parameter)
        {
            // Without a Window parameter, OK does nothing and the prompt stays open.
            if (parameter is Window view)
            {
                view.DialogResult = true;
                view.Close();
            }
        }

        public void DoCancel(object parameter)
        {
            (parameter as Window)?.Close();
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
