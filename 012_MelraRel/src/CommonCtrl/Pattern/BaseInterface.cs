/*
 * Base for tab content objects. It exposes four dependency properties, each holding an Accessor
 * that maps a pattern number to a name, a check state, an enabled state or a visibility. The
 * constructor wires each accessor to a protected virtual per-pattern method, so a subclass
 * supplies values by overriding those methods while bindings index the accessor by pattern number.
 * Only the check accessor gets a setter, and the other three ignore writes. Change notifications
 * travel two ways: through this object's own PropertyChanged event, and through the check
 * accessor's indexer notification.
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
    /// 各タブのベースインターフェースクラス
    /// 各ユーザーコントロールにはスタイルの不具合のため基本Windowsには存在しない論理プロパティをDependencyPropertyとして実装
    /// </summary>
    public abstract class BaseInterface : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// DependencyPropetyに登録するContentName
        /// </summary>
        public static readonly DependencyProperty ContentNameProperty =
            DependencyProperty.Register("ContentName", typeof(Accessor<String>), typeof(BaseInterface));

        /// <summary>
        /// DependencyPropetyに登録するContentCheck
        /// </summary>
        public static readonly DependencyProperty ContentCheckProperty =
            DependencyProperty.Register("ContentCheck", typeof(Accessor<Boolean>), typeof(BaseInterface));

        /// <summary>
        /// DependencyPropetyに登録するContentEnable
        /// </summary>
        public static readonly DependencyProperty ContentEnableProperty =
            DependencyProperty.Register("ContentEnable", typeof(Accessor<Boolean>), typeof(BaseInterface));

        /// <summary>
        /// DependencyPropetyに登録するContentVisible
        /// </summary>
        public static readonly DependencyProperty ContentVisibleProperty =
            DependencyProperty.Register("ContentVisible", typeof(Accessor<Visibility>), typeof(BaseInterface));

        /// <summary>
        /// 現在のパターン番号を返す関数
        /// </summary>
        private Func<string> getPatternNo_;

        /// <summary>
        /// プロパティの変更通知
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// TabItem表示名
        /// </summary>
        public virtual String TitleName { get { return String.Empty; } }

        /// <summary>
        /// TabItem内名称
        /// </summary>
        public virtual Accessor<String> ContentName { get { return GetValue(ContentNameProperty) as Accessor<String>; } }

        /// <summary>
        /// TabItem内チェック状態
        /// </summary>
        public virtual Accessor<Boolean> ContentCheck { get { return GetValue(ContentCheckProperty) as Accessor<Boolean>; } }

        /// <summary>
        /// TabItem内使用可能
        /// </summary>
        public virtual Accessor<Boolean> ContentEnable { get { return GetValue(ContentEnableProperty) as Accessor<Boolean>; } }

        /// <summary>
        /// TabItem内表示状態
        /// </summary>
        public virtual Accessor<Visibility> ContentVisible { get { return GetValue(ContentVisibleProperty) as Accessor<Visibility>; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="getPatternNo">現在のパターン番号を返す関数</param>
        public BaseInterface(Func<string> getPatternNo)
        {
            // May be null, in which case patternNo yields an empty string.
            getPatternNo_ = getPatternNo;

            // The method groups are virtual, so each delegate dispatches to the subclass override.
            // The getter is never null here, so the default argument is not used for reads.
            SetValue(ContentNameProperty, new Accessor<string>(getContentName, null, String.Empty));
            // With the base setContentCheck returning true, every write through ContentCheck[id]
            // raises the accessor's Item[] notification. An override that returns false suppresses
            // it.
            SetValue(ContentCheckProperty, new Accessor<bool>(getContentCheck, setContentCheck, false));
            // Because the setter is null, writes to ContentEnable[id] from a binding are dropped.
            SetValue(ContentEnableProperty, new Accessor<bool>(getContentEnable, null, true));
            SetValue(ContentVisibleProperty, new Accessor<Visibility>(getContentVisible, null, Visibility.Visible));
        }

        /// <summary>
        /// 現在のパターン番号を返すプロパティ
        /// </summary>
        protected virtual string patternNo { get { return (null != getPatternNo_) ? getPatternNo_() : String.Empty; } }

        /// <summary>
        /// パターン番号毎の名称取得関数
        /// </summary>
        /// <param name="id">パターン番号</param>
        protected virtual String getContentName(int id) { return String.Empty; }

        /// <summary>
        /// パターン番号毎のチェック状態取得関数
        /// </summary>
        /// <param name="id">パターン番号</param>
        protected virtual Boolean getContentCheck(int id) { return false; }

        /// <summary>
        /// パターン番号毎のチェック状態設定関数
        /// </summary>
        /// <param name="id">パターン番号</param>
        /// <param name="state">次状態</param>
        /// <returns>実現部副作用発生時のみ状態を通知させるためのフィードバック</returns>
        protected virtual Boolean setContentCheck(int id, Boolean state) { return true; }

        /// <summary>
        /// パターン番号毎の使用可能状態取得関数
        /// </summary>
        /// <param name="id">パターン番号</param>
        protected virtual Boolean getContentEnable(int id) { return true; }

        /// <summary>
        /// パターン番号毎の表示状態取得関数
        /// </summary>
        /// <param name="id">パターン番号</param>
        protected virtual Visibility getContentVisible(int id) { return Visibility.Visible; }

        /// <summary>
        /// プロパティの値を変更したことの通知 
        /// </summary>
        public virtual void RaisePropertyChanged([CallerMemberName] String propertyName = null)
        {
            // Copying the handler to a local stops a subscriber removed between the null check and
            // the call from causing a null dereference.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// プロパティの値を変更したことの通知 
        /// </summary>
        public virtual void RaisePropertyChanged_Check()
        {
            // Makes bindings re-read the check state for every pattern index through the
            // accessor's Item[] notification, including states changed outside the indexer setter.
            ContentCheck.RaisePropertyChanged();
        }
    }
}
