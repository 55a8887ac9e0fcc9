/*
 * Links a view model to one data model. The constructor keeps the model in _data and subscribes
 * DataModel_NotifyPropertyChanged to its PropertyChanged, and OnDispose removes that subscription.
 * Subclasses override the handler to react to model changes. Without disposal, the model's event
 * keeps a reference to the view model.
 */
using System;
using System.ComponentModel;

namespace ClassLibrary
{
    /// <summary>
    /// データモデルの変更通知を受け取るViewModelの基底クラス
    /// </summary>
    public abstract class DataViewModelBase : ViewModelBase
    {
        protected DataModelBase _data;

        protected DataViewModelBase(DataModelBase objData)
        {
            _data = objData;
            // Null data is allowed. In that case nothing is subscribed, and _data stays null for
            // subclasses' as-casts.
            if (_data != null)
            {
                _data.PropertyChanged += DataModel_NotifyPropertyChanged;
            }
        }

        /// <summary>
        /// モデルオブジェクトからViewModelへの通知
        /// </summary>
        public virtual void DataModel_NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void OnDispose(Boolean bDisposing)
        {
            // Unsubscribes only on explicit disposal, and only when not already disposed. The base
            // OnDispose runs in every case.
            if (!_IsDisposed)
            {
                if (bDisposing && _data != null)
                {
                    _data.PropertyChanged -= DataModel_NotifyPropertyChanged;
                }
            }
            base.OnDispose(bDisposing);
        }
    }
}
