/*
 * Builds the list of debug switches shown in the debug options window and maps each one onto an
 * attribute of the DebugOption element in the XDocMan document. Each DebugOption reads its value
 * from the document on every get, falling back to a default. It writes back by setting the
 * attribute and flagging the document as modified. The choices for each option come from a factory
 * delegate. The view model's RaisePropertyChanged asks every option to notify, so bindings re-read
 * the document.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;

namespace MelraRel.SettingPopup
{
    /// <summary>
    /// デバッグオプションの状態を表すクラス
    /// </summary>
    public class DebugOptionsViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// デバッグオプションの状態リストを取得する
        /// </summary>
        public List<DebugOption> DebugOptions { get; private set; }

        public DebugOptionsViewModel()
        {
            // Each pair is display text and stored value. A delegate is used instead of a list, so
            // the resource strings are read again each time ValueList is read.
            Func<List<KeyValuePair<string, string>>> abbrList = () => new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_NotUsed, AppConst.UnUse),
                new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_Used, AppConst.Use),
            };

            // There is a single option: the resource key for its label, the attribute name in the
            // XML, and Use as the fallback value.
            DebugOptions = new List<DebugOption>()
            {
                new DebugOption("UiDebug_DebugOption_DetectAmpFailure", "AmpTypeFault", AppConst.Use, abbrList),
            };
        }

        /// <summary>
        /// プロパティ更新を通知する
        /// </summary>
        public void RaisePropertyChanged()
        {
            // Each option raises with an empty property name, which WPF takes as all properties
            // changed, so Value is fetched from the document again.
            DebugOptions?.ForEach(x => x.RaisePropertyChanged());
        }

        /// <summary>
        /// デバッグオプションの状態を表すクラス
        /// </summary>
        public class DebugOption : INotifyPropertyChanged
        {
            /// <summary>
            /// デバッグオプションの状態が更新されたときに発生する
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            public DebugOption(string ResName, string AttrName, string DefValue, Func<List<KeyValuePair<string, string>>> Source)
            {
                resName_ = ResName;
                attrName_ = AttrName;
                defValue_ = DefValue;
                source_ = Source;
            }

            /// <summary>
            /// デバッグオプションの状態リストを取得する
            /// </summary>
            public List<KeyValuePair<string, string>> ValueList => source_?.Invoke();

            /// <summary>
            /// デバッグオプションの名称を取得する（参照リソース名から該当する文字列を取得する）
            /// </summary>
            public string Function => ResourceServiceLib.ResourceService.GetString(resName_);

            /// <summary>
            /// デバッグオプションの状態を取得設定する
            /// </summary>
            public string Value
            {
                // Not cached: every read queries the element by XPath and passes defValue_ for
                // when the value is absent.
                get => XDocMan.Instance.GetAttr("//VX3000System/SystemPreset/DebugOption", attrName_, defValue_);
                set
                {
                    // A null coming from the binding is ignored, so nothing is written.
                    if (value == null) return;

                    // If InitDebugOption returns null, the value is dropped silently and the
                    // document is not marked modified.
                    var debug = XDocMan.Instance.InitDebugOption(out _);
                    if (debug != null)
                    {
                        debug.SetAttributeValue(attrName_, value);
                        // Only flags the change; nothing in this class saves the document.
                        XDocMan.Instance.IsModified = true;
                    }
                }
            }

            /// <summary>
            /// プロパティ更新を通知する
            /// </summary>
            /// <param name="property">更新されたプロパティ名</param>
            public void RaisePropertyChanged(string property = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));

            /// <summary>
            /// These are set once in the constructor: the resource key for the label, the XML
            /// attribute name, the fallback value and the choices factory.
            /// </summary>
            private string resName_;
            private string attrName_;
            private string defValue_;
            private Func<List<KeyValuePair<string, string>>> source_;
        }
    }

    /// <summary>
    /// DebugOptions.xaml の相互作用ロジック
    /// </summary>
    public partial class DebugOptions : Window
    {
        public DebugOptions()
        {
            InitializeComponent();
            // Each window gets a fresh view model, but the values themselves live in the shared
            // XDocMan document.
            DataContext = new DebugOptionsViewModel();
        }
    }
}
