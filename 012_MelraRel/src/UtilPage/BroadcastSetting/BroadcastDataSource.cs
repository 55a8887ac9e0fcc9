/*
 * Defines the common shape of the broadcast-source lists. Each concrete source class fills the
 * protected sourceList_ with items derived from BroadcastData, and SourceList exposes that
 * collection for binding. Each item works out its display values from the shared XML configuration
 * each time they are read. Name reads an attribute of the element at the item's NamePath. TypeName
 * looks up the item's Type key in the subclass's TypeInfo table, and GetSoundPriority passes the
 * same key to AppConst.PriorityDefaultValue.
 */
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace MelraRel.UtilPage.BroadcastSetting
{
    abstract public class BroadcastDataSource
    {
        /// <summary>
        /// リストにバインドするデータのベース
        /// </summary>
        abstract public class BroadcastData : INotifyPropertyChanged
        {
            public enum InputSourceType
            {
                /// <summary>
                /// EV
                /// </summary>
                ev,
                /// <summary>
                /// チャイム
                /// </summary>
                chime,
                /// <summary>
                /// 音声入力
                /// </summary>
                audioIn,
                /// <summary>
                /// RM
                /// </summary>
                rm,
                /// <summary>
                /// 外部NWオーディオ
                /// </summary>
                externalNw,
                /// <summary>
                /// SoundNW
                /// </summary>
                SoundNw,
                /// <summary>
                /// システム合成
                /// </summary>
                SystemCombine,
            }

            #region Properties

            /// <summary>
            /// Names the attribute that Name reads from the NamePath element; a subclass can
            /// override it to read a different attribute.
            /// </summary>
            protected virtual string NameAttribute => "Name";
            /// <summary>
            /// Maps a Type key to its display text. TypeName returns empty text when the key is
            /// absent, so an unknown type shows blank.
            /// </summary>
            protected abstract Dictionary<string, string> TypeInfo { get; }
            /// <summary>
            /// XPath of the element whose attribute supplies Name.
            /// </summary>
            protected abstract string NamePath { get; }
            /// <summary>
            /// One key serves both the TypeInfo lookup and the default sound priority, so the two
            /// always agree for an item.
            /// </summary>
            protected abstract string Type { get; }

            virtual public string ConnectTo => string.Empty;
            abstract public string Source { get; }
            /// <summary>
            /// These are column-span and grid-visibility hooks. For example, the network audio item
            /// overrides them to span 2 and collapse the first grid.
            /// </summary>
            virtual public UInt32 SpanType1 => 1;
            virtual public UInt32 SpanType2 => 1;
            virtual public Visibility IsVisibleGrid => Visibility.Visible;
            virtual public Visibility IsVisibleGrid2 => Visibility.Visible;

            /// <summary>
            /// Recomputed from the shared document on every read, so it reflects later edits
            /// without rebuilding the item.
            /// </summary>
            virtual public string Name => MelraRel.UtlPage.XDocManMant.Instance.GetAttr(NamePath, NameAttribute, "");

            virtual public string TypeName
            {
                get
                {
                    // Type is read once into a local because subclasses may compute it with XPath
                    // queries. The ContainsKey check turns a missing key into empty text.
                    var type = Type;
                    return TypeInfo.ContainsKey(type) ? TypeInfo[type] : "";
                }
            }
            #endregion

            #region METHODS
            /// <summary>
            /// The default priority comes from the Type key. Items whose Type is not a source-type
            /// key, such as the RM item's numeric mode, override this.
            /// </summary>
            virtual public int GetSoundPriority()
            {
                return (MelraRel.AppConst.PriorityDefaultValue(Type));
            }
            #endregion

            #region INotifyPropertyChanged メンバー

            /// <summary>
            /// プロパティが変更された時に呼ばれるイベント
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// PropertyChangedイベントを呼び出すメソッド
            /// </summary>
            /// <param name="propertyName">
            /// 変更されたプロパティ名
            /// </param>
            protected virtual void RaisePropertyChanged(
                [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            {
                // Copying the delegate to a local keeps the null check and the invoke on the same
                // instance, even if a handler is removed in between.
                var e = this.PropertyChanged;
                if (e != null)
                    e(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion INotifyPropertyChanged メンバー

        }

        #region Properties
        /// <summary>
        /// Whether the connection column is shown for this kind of source.
        /// </summary>
        abstract public Visibility IsConnectVisible
        {
            get;
        }

        virtual public ObservableCollection<BroadcastData> SourceList => sourceList_;
        #endregion

        /// <summary>
        /// Stays null until a subclass assigns it in reconstructSourceList or its constructor.
        /// </summary>
        protected ObservableCollection<BroadcastData> sourceList_;

        #region METHODS
        protected BroadcastDataSource()
        {

        }

        /// <summary>
        /// Subclasses rebuild the item list from the current document here. reconstructTypeInfo
        /// replaces the static type-name table of their item class.
        /// </summary>
        abstract protected void reconstructSourceList();
        abstract protected void reconstructTypeInfo();
        #endregion
    }
}
