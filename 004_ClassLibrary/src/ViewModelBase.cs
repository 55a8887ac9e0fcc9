/*
 * Base for view models: it raises PropertyChanged for bindings and, at construction, subscribes to
 * ResourceService.Current's PropertyChanged so subclasses can override OnLanguageChanged to react
 * to a language switch. Dispose removes that subscription; while it stays, the service's event
 * keeps the view model reachable.
 */
using System;
using System.ComponentModel;
using ResourceServiceLib;

namespace ClassLibrary
{
    /// <summary>
    /// ViewModelの基底クラス（変更通知、言語切替え通知、破棄）
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        protected Boolean _IsDisposed = false;

        protected ViewModelBase()
        {
            ResourceService.Current.PropertyChanged += OnLanguageChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 言語変更時イベントハンドラ
        /// </summary>
        protected virtual void OnLanguageChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        public void Dispose()
        {
            OnDispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void OnDispose(Boolean bDisposing)
        {
            // After the first call, _IsDisposed makes later calls do nothing. The language handler
            // is removed only when bDisposing is true, as it is from Dispose.
            if (!_IsDisposed)
            {
                if (bDisposing)
                {
                    ResourceService.Current.PropertyChanged -= OnLanguageChanged;
                }
                _IsDisposed = true;
            }
        }
    }
}
