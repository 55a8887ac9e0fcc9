/*
 * A menu entry for a popup menu, holding an index, a command, and checked and enabled flags that
 * raise change notifications when set. Its header is either literal text or a resource key that
 * ResourceService resolves on every read. Because of that, a language change only needs to raise
 * Header again for bound views to show the new text.
 */
using ResourceServiceLib;
using System;
using System.Windows;
using System.Windows.Input;

namespace ClassLibrary
{
    /// <summary>
    /// PopupMenu中のメニューのViewModel
    /// </summary>
    public class MenuItemViewModel : ViewModelBase
    {
        #region メンバ変数
        private bool _IsChecked;
        private bool _IsEnabled;
        private string header_;

        /// <summary>
        /// When true, header_ is treated as a resource key rather than display text.
        /// </summary>
        private bool resourceId_;
        #endregion メンバ変数
        #region コンストラクタ
        public MenuItemViewModel(int nIndex, string header, bool resourceId, ICommand Cmd, bool bEnable)
        {
            try
            {
                // IsChecked and IsEnabled are assigned through their properties, so notifications
                // already fire during construction. Any exception is logged before it is rethrown.
                Index = nIndex;
                header_ = header;
                resourceId_ = resourceId;
                MenuCommand = Cmd;
                IsChecked = false;
                IsEnabled = bEnable;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Passes false for the resource flag, so header is shown exactly as given.
        /// </summary>
        public MenuItemViewModel(int nIndex, string header, ICommand Cmd, bool bEnable) : this(nIndex, header, false, Cmd, bEnable)
        {
            // 処理なし
        }
        #endregion コンストラクタ

        #region プロパティ

        /// <summary>
        /// インデックス
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// ヘッダーテキスト
        /// </summary>
        public string Header
        {
            get
            {
                // The key is looked up on each get rather than cached, so the text always follows
                // the current language.
                if (resourceId_)
                {
                    return ResourceService.GetString(header_);
                }

                return header_;
            }
            private set
            {
                header_ = value;
                OnPropertyChanged("Header");
            }
        }

        /// <summary>
        /// メニュー選択時のコマンド
        /// </summary>
        public ICommand MenuCommand { get; set; }

        /// <summary>
        /// チェック
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                _IsChecked = value;
                // メニュー中のラジオボタンのIsCheckedへの通知
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// 選択可否
        /// </summary>
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                _IsEnabled = value;
                // SubMenuのIsEnabledへの通知
                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// メニューアイコン
        /// </summary>
        public virtual ContentElement Icon
        {
            get
            {
                // Always null here; the property is virtual so a derived entry can supply an icon.
                return null;
            }
        }

        #endregion プロパティ

        #region Publicメソッド
        /// <summary>
        /// 言語変更時イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnLanguageChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //ヘッダー文字変更
            OnPropertyChanged("Header");
            // Header is raised before the base handler runs, so the view picks up the translated
            // text.
            base.OnLanguageChanged(sender, e);
        }
        #endregion Publicメソッド
    }
}
