/*
 * Base class for page DataSources. It subscribes to document resets and language changes, records
 * whether they came while the owner was hidden, and passes them on to notifyPropertyChanged.
 * IsVisibleChanged calls notifyToVisible when the owner is shown, so derived pages can refresh
 * then. Dispose removes both subscriptions.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using ResourceServiceLib;

namespace MelraRel
{
    /// <summary>
    /// 画面(ページ)のDataSourceの基底クラスです。
    /// 設定の再読込(ApplicationContext.PropertyReseted)と表示言語の変更(ResourceService)を
    /// notifyPropertyChangedで、オーナーの表示への切り替えをnotifyToVisibleで派生クラスへ通知します。
    /// </summary>
    public abstract class DataSourceBase : XDocManOwner, IDisposable
    {
        /// <summary>
        /// オーナーが非表示の間に変更通知を受けたかどうか
        /// </summary>
        protected bool propertyChangedDuringHide_ = false;

        /// <summary>
        /// オーナーが表示中かどうか(オーナーのIsVisibleChangedで更新)
        /// </summary>
        protected bool ownerWindowIsVisivle_ = false;

        private bool disposed_ = false;

        protected DataSourceBase()
            : this(XDocMan.Instance)
        {
        }

        protected DataSourceBase(XDocMan doc)
            : base(doc)
        {
            // Both sources live for the whole application and hold this object through these
            // handlers until Dispose removes them.
            ApplicationContext.Instance.PropertyReseted += this.onPropertyChanged;
            ResourceService.Current.PropertyChanged += this.onPropertyChanged;
        }

        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            NotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// オーナーのIsVisibleChangedに登録するハンドラ
        /// </summary>
        public virtual void IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The flag is cleared only after notifyToVisible, so the derived class can still see
            // whether something changed while the page was hidden; hiding the page only records
            // the state.
            ownerWindowIsVisivle_ = (bool)e.NewValue;
            if (ownerWindowIsVisivle_)
            {
                notifyToVisible(sender, e);
                propertyChangedDuringHide_ = false;
            }
        }

        /// <summary>
        /// 他ドメインの変更通知
        /// </summary>
        /// <param name="sender">ApplicationContext または ResourceService</param>
        /// <param name="e">プロパティ通知</param>
        /// <param name="ownerIsVisible">オーナーが表示中かどうか</param>
        protected virtual void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
        {
        }

        /// <summary>
        /// オーナーが表示に切り替わった(propertyChangedDuringHide_はこの後でクリア)
        /// </summary>
        protected virtual void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Every notification is passed on, with the current visibility, so the derived class
        /// decides whether to refresh now.
        /// </summary>
        private void onPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!ownerWindowIsVisivle_)
            {
                propertyChangedDuringHide_ = true;
            }
            notifyPropertyChanged(sender, e, ownerWindowIsVisivle_);
        }

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a second Dispose do nothing, so the handlers are removed only once.
            if (!disposed_)
            {
                if (disposing)
                {
                    ApplicationContext.Instance.PropertyReseted -= this.onPropertyChanged;
                    ResourceService.Current.PropertyChanged -= this.onPropertyChanged;
                }
                disposed_ = true;
            }
        }
        #endregion
    }
}
