/*
 * Wraps per-pattern-number getter and setter delegates behind an indexer so WPF bindings can
 * address values as Item[id]. Reads fall back to a fixed default when no getter is given, and
 * writes are dropped when no setter is given. A change notification fires only when the setter
 * reports true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Primitives;
using System.ComponentModel;

namespace MelraRel.CommonCtrl.Pattern
{
    /// <summary>
    /// 汎用アクセスクラス
    /// </summary>
    public class Accessor<T> : INotifyPropertyChanged
    {
        private Func<int, T> get_;
        private Func<int, T, bool> set_;
        private T defaultValue_;
        /// <summary>
        /// プロパティの変更通知
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// インデクサ
        /// </summary>
        /// <param name="id">パターン番号</param>
        public T this[int id]
        {
            get
            {
                if (null == get_)
                {
                    // With no getter, every index yields the default value passed to the
                    // constructor.
                    return defaultValue_;
                }
                return get_(id);
            }
            set
            {
                if (null != set_)
                {
                    // The setter's bool result gates the notification, so a setter that returns
                    // false writes silently.
                    if (set_(id, value))
                    {
                        RaisePropertyChanged();
                    }
                }
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Accessor(Func<int, T> get, Func<int, T, bool> set, T defaultValue)
        {
            get_ = get;
            set_ = set;
            defaultValue_ = defaultValue;
        }

        /// <summary>
        /// プロパティの値を変更したことの通知 
        /// </summary>
        public void RaisePropertyChanged()
        {
            if (null != PropertyChanged)
            {
                // "Item[]" is the name WPF uses for indexer bindings, so every bound index is
                // re-read, not only id.
                PropertyChanged(this, new PropertyChangedEventArgs("Item[]"));
            }
        }
    }
}
