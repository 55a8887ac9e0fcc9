/*
 * Provides a user control that edits one RM unit's settings, stored as attributes in the
 * XDocMan.Temp XML document. The control waits until both the UnitID and RmUnitID dependency
 * properties have been set, then builds a DataSource for those IDs as its DataContext. Each
 * DataSource property reads or writes an attribute of the matching RMUnit element by XPath. The
 * RM-500 settings live in a child element obtained through InitUnitConfig_VX3000Unit_RMUnit_RM500
 * before each write, and fixed defaults are returned when they are absent. Changing the model, key
 * count or language reshapes the document and rebuilds the KeyInfo list, whose items write key
 * names back to the same document.
 */
using System;
using System.Timers;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ResourceServiceLib.Properties;

namespace MelraRel
{
	/// <summary>
	/// RMUnitConfig.xaml の相互作用ロジック
	/// </summary>
	public partial class RMUnitConfig : System.Windows.Controls.UserControl
	{
        // 親の画面でUnitIDを見つけてbindして初めて実行されるだらり
        public string UnitID
        {
            get { return (string)GetValue(UnitIDProperty); }
            set
            {
                this.SetValue(UnitIDProperty, value);
            }
        }

        /// <summary>
        /// Default value "99" is used until a binding supplies the real ID. The change callback
        /// fires only when the value actually differs from that default.
        /// </summary>
        public static readonly DependencyProperty UnitIDProperty =
                DependencyProperty.Register("UnitID", typeof(string), typeof(RMUnitConfig),
                new FrameworkPropertyMetadata("99", new PropertyChangedCallback(OnUnitIDPropertyChanged)));

        /// <summary>
        /// Bit 1 is set when UnitID arrives and bit 2 when RmUnitID arrives. A value of 3 means
        /// both are known. The field belongs to each instance, and the
        /// constructor resets it to 0.
        /// </summary>
        private int PropertyOK;

        private static void OnUnitIDPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Records the latest value in a static field shared by every RMUnitConfig instance,
            // separate from the per-instance property.
            staUnitID = e.NewValue.ToString();
            // Whichever callback runs second builds the DataSource, so binding order does not
            // matter. The IDs come from the properties of the control that changed.
            if (d is RMUnitConfig myControl && (myControl.PropertyOK |= 1) == 3)
            {
                myControl.DataContext = new DataSource(myControl.UnitID, myControl.RmUnitID);
            }
        }

        private static string staUnitID= "";

        // 親の画面でRmUnitIDを見つけてbindして初めて実行されるだらり
        public string RmUnitID
        {
            get { return (string)GetValue(RmUnitIDProperty); }
            set
            {
                this.SetValue(RmUnitIDProperty, value);
            }
        }

        /// <summary>
        /// Registered like UnitIDProperty with default "99", so both IDs must change away from
        /// their defaults before PropertyOK can reach 3.
        /// </summary>
        public static readonly DependencyProperty RmUnitIDProperty =
                DependencyProperty.Register("RmUnitID", typeof(string), typeof(RMUnitConfig),
                new FrameworkPropertyMetadata("99", new PropertyChangedCallback(OnRmUnitIDPropertyChanged)));


        private static string staRmUnitID = "";

        private static void OnRmUnitIDPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Stores the latest value in a static field shared by all instances, in the same way
            // as the UnitID callback.
            staRmUnitID = e.NewValue.ToString();
            if (d is RMUnitConfig myControl && (myControl.PropertyOK |= 2) == 3)
            {
                myControl.DataContext = new DataSource(myControl.UnitID, myControl.RmUnitID);
            }
        }


        public RMUnitConfig()
        {
            // Resets the flags before the bindings in XAML fire during InitializeComponent.
            // Each control tracks its own flags and builds its DataSource from its own IDs.
            PropertyOK = 0;
            InitializeComponent();
        }

        /// <summary>
        /// View model bound by the control's XAML. Every getter re-reads the document instead of
        /// caching, so values stay current after XDocMan changes the RMUnit element.
        /// </summary>
        public class DataSource : DataSourceBase
        {
            /// <summary>
            /// Backing field for NoCancelCheck. It is raised to true while a bulk document change
            /// runs, then restored.
            /// </summary>
            private bool noCheck_;
            /// <summary>
            /// Set to int.MaxValue in the constructor and not changed anywhere else in this class,
            /// so RKeyCountThreshold reports that value.
            /// </summary>
            private int rKeyCountThreshold_;

            /// <summary>
            /// Backing field for KeyInfoList. Replacing it through the property raises the change
            /// notification that the bound list view needs.
            /// </summary>
            public System.Collections.ObjectModel.ObservableCollection<KeyInfo> keyInfoList_;
            public string UnitID { get; set; }
            public string RMUnitID { get; set; }

            public bool NoCancelCheck
            {
                get { return noCheck_; }
                set { noCheck_ = value; RaisePropertyChanged("NoCancelCheck"); }
            }

            /// <summary>
            /// Passes XDocMan.Temp to the base class, which is where the docMan_ used by the
            /// properties comes from. The key list is built once here from the current document.
            /// </summary>
            public DataSource(string unitID, string rmUnitID)
                : base(XDocMan.Temp)
            {
                UnitID = unitID;
                RMUnitID = rmUnitID;
                rKeyCountThreshold_ = int.MaxValue;
                KeyInfoList = GetKeyInfoList();

            }

            public string RmLabel
            {
                get
                {
                    string wname = "";
                    string type = "";
                    string id = "";

                    // The attribute is spelt "ConnecotTo" in the document, and ConnectConnector
                    // reads and writes the same name.
                    type = docMan_.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + UnitID + "']/RMUnit[@ID='" + RMUnitID + "']", "ConnecotTo", "");
                    id = docMan_.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + UnitID + "']/RMUnit[@ID='" + RMUnitID + "']", "ID", "");

                    // Only "0" selects link 1. Any other value, including the empty result for a
                    // missing attribute, shows link 2.
                    if ("0" == type)
                    {
                        wname = ResourceServiceLib.Properties.Resources.UiCommon_RS_LINK1;

                    }
                    else
                    {
                        wname = ResourceServiceLib.Properties.Resources.UiCommon_RS_LINK2;
                    }
                    // Combines the link label with the RMUnit's own ID attribute rather than the
                    // RMUnitID field, though the XPath filter makes them equal when the element
                    // exists.
                    return (AppConst.FormattedTitle(wname, id));
                }
                set { }
            }

            /// <summary>
            /// RM名前
            /// </summary>
            public string Name
            {
                get
                {
                    // Returns the empty string when the RMUnit element or its Name attribute is
                    // missing.
                    return docMan_.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + UnitID + "']/RMUnit[@ID='" + RMUnitID + "']",
                        "Name", "");

                }
                set
                {
                    docMan_.SetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + UnitID
                        + "']/RMUnit[@ID='" + RMUnitID + "']", "Name", value, false);
                }
            }

            /// <summary>
            /// RMモデル名
            /// </summary>
            public string Model
            {
                get
                {
                    // Holds the model constant, such as AppConst.RmModel_500. The combo box binds
                    // to the second value of each cmbModelItemSource pair.
                    return docMan_.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + UnitID
                        + "']/RMUnit[@ID='" + RMUnitID + "']", "Model", "");
                }
                // Switching model calls ChangeRmModel, rebuilds the key list and then notifies
                // every dependent list, because the allowed key counts and the RM-500 options
                // depend on the model.
                set
                {
                    using (new WaitCursor())
                    {
                        // The earlier flag value is saved so that the finally block restores it
                        // even if ChangeRmModel or the list rebuild throws.
                        bool prvNoCheck = NoCancelCheck;
                        try
                        {
                            NoCancelCheck = true;
                            docMan_.ChangeRmModel(UnitID, RMUnitID, value, true);
                            // Must come after ChangeRmModel, since the key elements and the
                            // language used for key numbers depend on the new model.
                            KeyInfoList = GetKeyInfoList();

                            RaisePropertyChanged("cmbModelItemSource");
                            RaisePropertyChanged("cmbRKeyCountItemSource");
                            RaisePropertyChanged("cmbConnectConnectorSource");

                            RaisePropertyChanged("Rm500Language");
                            RaisePropertyChanged("BackLightOffTimeSource");
                            RaisePropertyChanged("KeyClickSoundSource");
                            RaisePropertyChanged("MicDisplayLedSource");
                            RaisePropertyChanged("KeyLockStatusSource");
                            RaisePropertyChanged("KeyInfoList");

                            // An empty property name tells WPF bindings that every property of
                            // this object changed, so all getters are read again.
                            RaisePropertyChanged("");
                            docMan_.IsModified = true;
                        }
                        finally
                        {
                            NoCancelCheck = prvNoCheck;
                        }
                    }
                }
            }

            /// <summary>
            /// RMモデル名コンボボックス候補のアイテムリスト
            /// </summary>
            public System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, string>> cmbModelItemSource
            {
                // Builds a new collection on each read, with the localized model text as the
                // display value and the model constant as the stored value.
                get
                {
                    return new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiEqu_RM_200SF, AppConst.RmModel_200SF),
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiEqu_RM_300X, AppConst.RmModel_300X),
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiEqu_RM_500, AppConst.RmModel_500),
                    };
                }
            }

            /// <summary>
            /// True only for the 300X and RM-500 models. The 200SF model, a missing element and any
            /// other model all give false.
            /// </summary>
            public bool IsAuxEnable
            {
                get
                {
                    switch (docMan_.XRMUnit(UnitID, RMUnitID, "Model"))
                    {
                        case var m when m == AppConst.RmModel_200SF:
                            return false;

                        case var m when m == AppConst.RmModel_300X || m == AppConst.RmModel_500:
                            return true;

                        default:
                            return false;
                    }

                }
            }

            /// <summary>
            /// RM外部キー数上限値
            /// </summary>
            public int RKeyCountThreshold
            {
                get { return rKeyCountThreshold_; }
            }

            /// <summary>
            /// RM外部キー数
            /// </summary>
            public string RKeyCount
            {
                get
                {
                    return docMan_.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + UnitID
                        + "']/RMUnit[@ID='" + RMUnitID + "']", "RKeyCount", "");
                }
                // Text that does not parse as an integer is ignored with no change. A valid count
                // is passed to ChangeRmExtKey, which reshapes the Key elements, and then the list
                // is rebuilt.
                set
                {
                    int count;
                    if (int.TryParse(value, out count))
                    {
                        bool prvNoCheck = NoCancelCheck;
                        try
                        {
                            NoCancelCheck = true;
                            // NoCancelCheck is true during this call and the list rebuild, and is
                            // restored in finally.
                            docMan_.ChangeRmExtKey(UnitID, RMUnitID, count);
                            docMan_.IsModified = true;
                            KeyInfoList = GetKeyInfoList();
                            RaisePropertyChanged("RKeyCount");
                        }
                        finally
                        {
                            NoCancelCheck = prvNoCheck;
                        }
                    }
                }
            }

            /// <summary>
            /// RM外部キー数コンボボックス候補のアイテムリスト
            /// </summary>
            public System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, string>> cmbRKeyCountItemSource
            {
                // This getter also corrects the stored count: when the document value lies outside
                // the model's range, it writes the nearest limit through the RKeyCount setter
                // before returning the choices.
                get
                {
                    // モデルIDからRM外部キーがセットできるアイテムリストを作成する
                    var model = DataClass.Utility.ToEnum(Model, DataClass.RMModel.RM500);
                    var minValue = DataClass.DataConst.GetMinRmExt(model);
                    var maxValue = DataClass.DataConst.GetMaxRmExt(model);

                    // 現在のRMキー数が最大RMキー数を超えずを取得する。
                    // XMLに保存されている設定値が最大値より大きい時はあり得ないので最大値自動変更
                    // XMLに保存されている設定値が最小値より小さい時は、XMLの値を最小値に変更する

                    int currentRmExtNum = XDocMan.StringToInt(RKeyCount, int.MaxValue);

                    if (currentRmExtNum < minValue)
                    {
                        RKeyCount = minValue.ToString();
                    }
                    else if (currentRmExtNum > maxValue)
                    {
                        RKeyCount = maxValue.ToString();
                    }

                    // Range takes a start and a count. With min 1 and max 4 the count is 4, which
                    // yields "1" to "4", each used as both display text and value.
                    return new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, string>>(
                            Enumerable.Range(minValue, maxValue - minValue + 1)//minValueからmaxValueのint配列を作る
                            .Select(x => x.ToString())//int配列をstring列挙体にする
                            .Select(x => new KeyValuePair<string, string>(x, x)));//string列挙体を使って



            }
            }

            /// <summary>
            /// 接続コネクタ
            /// </summary>
            public string ConnectConnector
            {
                get
                {
                    return docMan_.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + UnitID
                        + "']/RMUnit[@ID='" + RMUnitID + "']", "ConnecotTo", "");
                }
                set
                {
                    // Written straight to the attribute without setting IsModified here, unlike
                    // the RM-500 setters below.
                    docMan_.SetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + UnitID
                        + "']/RMUnit[@ID='" + RMUnitID + "']", "ConnecotTo", value, false);
                }
            }

            /// <summary>
            /// 接続コネクタコンボボックス候補のアイテムリスト
            /// </summary>
            public System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, string>> cmbConnectConnectorSource
            {
                get
                {
                    // The values "0" and "1" are the ones RmLabel tests, where "0" means link 1.
                    return new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_RS_LINK1, "0"),
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_RS_LINK2, "1"),
                    };
                }
            }

            /// <summary>
            /// RM-500言語選択
            /// </summary>
            public string Rm500Language
            {
                get
                {
                    // A null result means the RM-500 attribute is absent, and English is then
                    // reported as its byte value in text.
                    var value = docMan_.XRM500(UnitID, RMUnitID, "LanguageSelect");

                    return value ?? ((byte) DataClass.Language.English).ToString();
                }
                // Besides storing the language, this renames every Key element of the unit in that
                // language and rebuilds the key list so the shown numbers and names match.
                set
                {
                    bool isAdd;
                    var rm500Element = docMan_.InitUnitConfig_VX3000Unit_RMUnit_RM500(UnitID, RMUnitID, out isAdd);

                    // If no RM-500 element is returned, the attribute write is skipped, but the
                    // keys are still renamed.
                    rm500Element?.SetAttributeValue("LanguageSelect", value);

                    // A value that cannot be read as a Language falls back to English for the
                    // renaming.
                    var language = DataClass.Utility.ToEnum(value, DataClass.Language.English);
                    foreach (var x in docMan_.XKey(UnitID, RMUnitID))
                    {
                        // Passes false to ToKeyNoName, whereas GetKeyInfoList passes true for the
                        // No column, so a key's stored name and shown number can differ in form.
                        x.SetAttributeValue("Name", AppConst.ToKeyNoName(x.Attribute("ID")?.Value, false, language));
                    }

                    docMan_.IsModified = true;
                    KeyInfoList = GetKeyInfoList();
                    RaisePropertyChanged("KeyInfoList");
                }
            }

            /// <summary>
            /// RM-500言語選択コンボボックス候補のアイテムリスト
            /// </summary>
            public System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, string>> Rm500LanguageSource
            {
                get
                {
                    return new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, string>>(new[]
                    {
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiRm500Lang_English, ((byte) DataClass.Language.English).ToString()),
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiRm500Lang_Japan, ((byte) DataClass.Language.Japanese).ToString()),
                    });
                }
            }

            /// <summary>
            /// バックライト消灯時間(分)
            /// </summary>
            public string BackLightOffTime
            {
                get
                {
                    // When absent, the default of the DataConst.BackLightOffTime range is shown,
                    // but nothing is written until the setter runs.
                    var value = docMan_.XRM500(UnitID, RMUnitID, "BackLightOffTime");
                    if (value == null)
                    {
                        value = DataClass.DataConst.BackLightOffTime.Default.ToString();
                    }

                    return value;
                }
                set
                {
                    bool isAdd;
                    // The RM-500 child is fetched or created first so that the attribute has an
                    // element to live on. The isAdd result is not used.
                    var rm500Element = docMan_.InitUnitConfig_VX3000Unit_RMUnit_RM500(UnitID, RMUnitID, out isAdd);

                    rm500Element?.SetAttributeValue("BackLightOffTime", value);

                    docMan_.IsModified = true;
                }
            }

            /// <summary>
            /// バックライト消灯時間(分)コンボボックス候補のアイテムリスト
            /// </summary>
            public System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, string>> BackLightOffTimeSource
            {
                // Each range value becomes one choice. The range's OFF and ON special values get
                // the Off and Always On texts, and every other value is formatted with the minute
                // suffix, for example "5" plus the minute text.
                get
                {
                    return new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, string>>(
                        DataClass.DataConst.BackLightOffTime.ToDataSource(
                            x => new KeyValuePair<string, string>(string.Format(x == DataClass.DataConst.BackLightOffTime[DataClass.Range<sbyte>.SP.OFF] ? ResourceServiceLib.Properties.Resources.UiCommon_Off :
                                    x == DataClass.DataConst.BackLightOffTime[DataClass.Range<sbyte>.SP.ON] ? ResourceServiceLib.Properties.Resources.UiCommon_AlwaysOn :
                                    "{0}" + ResourceServiceLib.Properties.Resources.uiCommon_Minute, x), x.ToString()),
                            x => x));
                }
            } 

            /// <summary>
            /// RMキークリック音ガイド
            /// </summary>
            public string KeyClickSound
            {
                get
                {
                    var value = docMan_.XRM500(UnitID, RMUnitID, "KeyClickSound");
                    if (value == null)
                    {
                        // An absent attribute reads as Use, so the click sound shows as on by
                        // default.
                        value = ((byte)DataClass.Use.Use).ToString();
                    }

                    return value;
                }
                set
                {
                    bool isAdd;
                    // Same pattern as BackLightOffTime: make sure the RM-500 element exists, set
                    // the attribute and flag the document as modified.
                    var rm500Element = docMan_.InitUnitConfig_VX3000Unit_RMUnit_RM500(UnitID, RMUnitID, out isAdd);

                    rm500Element?.SetAttributeValue("KeyClickSound", value);

                    docMan_.IsModified = true;
                }
            }

            /// <summary>
            /// RMキークリック音ガイドコンボボックス候補のアイテムリスト
            /// </summary>
            public System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, string>> KeyClickSoundSource
            {
                get
                {
                    return new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, string>>(new[]
                    {
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_On, ((byte) DataClass.Use.Use).ToString()),
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_Off, ((byte) DataClass.Use.Unuse).ToString()),
                    });
                }
            }

            /// <summary>
            /// マイク表示LED
            /// </summary>
            public string MicDisplayLed
            {
                get
                {
                    var value = docMan_.XRM500(UnitID, RMUnitID, "MicDisplayLed");
                    if (value == null)
                    {
                        // An absent attribute reads as Use, so the LED shows as on by default.
                        value = ((byte)DataClass.Use.Use).ToString();
                    }

                    return value;
                }
                set
                {
                    bool isAdd;
                    var rm500Element = docMan_.InitUnitConfig_VX3000Unit_RMUnit_RM500(UnitID, RMUnitID, out isAdd);

                    rm500Element?.SetAttributeValue("MicDisplayLed", value);

                    docMan_.IsModified = true;
                }
            }

            /// <summary>
            /// マイク表示LEDコンボボックス候補のアイテムリスト
            /// </summary>
            public System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, string>> MicDisplayLedSource
            {
                get
                {
                    return new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, string>>(new[]
                    {
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_On, ((byte) DataClass.Use.Use).ToString()),
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_Off, ((byte) DataClass.Use.Unuse).ToString()),
                    });
                }
            }

            /// <summary>
            /// キーステータス固定
            /// </summary>
            public string KeyLockStatus
            {
                get
                {
                    var value = docMan_.XRM500(UnitID, RMUnitID, "KeyLockStatus");
                    if (value == null)
                    {
                        // Unlike the two settings above, an absent attribute reads as Unuse, so
                        // the lock is off by default.
                        value = ((byte)DataClass.Use.Unuse).ToString();
                    }

                    return value;
                }
                set
                {
                    bool isAdd;
                    var rm500Element = docMan_.InitUnitConfig_VX3000Unit_RMUnit_RM500(UnitID, RMUnitID, out isAdd);

                    rm500Element?.SetAttributeValue("KeyLockStatus", value);

                    docMan_.IsModified = true;
                }
            }

            /// <summary>
            /// キーステータス固定コンボボックス候補のアイテムリスト
            /// </summary>
            public System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, string>> KeyLockStatusSource
            {
                get
                {
                    // Lists Not Used first, matching the Unuse default that the getter returns.
                    return new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, string>>(new[]
                    {
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_NotUsed, ((byte) DataClass.Use.Unuse).ToString()),
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_Used, ((byte) DataClass.Use.Use).ToString()),
                    });
                }
            }

            public System.Collections.ObjectModel.ObservableCollection<KeyInfo> KeyInfoList
            {
                get
                {
                    return keyInfoList_;
                }
                // The setter is the only place that raises the KeyInfoList notification for the
                // stored list, so callers replace the whole collection instead of editing it.
                set
                {
                    keyInfoList_ = value;
                    RaisePropertyChanged("KeyInfoList");
                }
            }

            /// <summary>
            /// Builds one KeyInfo per Key child of the RMUnit, in document order. It returns an
            /// empty list when the element is missing.
            /// </summary>
            private System.Collections.ObjectModel.ObservableCollection<KeyInfo> GetKeyInfoList()
            {
                System.Collections.ObjectModel.ObservableCollection<KeyInfo> wkeyInfoList = new System.Collections.ObjectModel.ObservableCollection<KeyInfo>();

                var rmElem = docMan_.XRMUnit(UnitID,RMUnitID);

                DataClass.Language language;
                // Only an RM-500 model uses its stored language. Other models, or a missing
                // element, number keys with the Default language.
                if(rmElem==null || rmElem.Attribute("Model")?.Value != AppConst.RmModel_500)
                {
                    language = DataClass.Language.Default;
                }
                else
                {
                    // A missing RM-500 child or LanguageSelect attribute gives null, which ToEnum
                    // turns into English.
                    language = DataClass.Utility.ToEnum(rmElem.Element("RM-500")?.Attribute("LanguageSelect")?.Value, DataClass.Language.English);
                }

                foreach (var elem in rmElem?.Elements("Key") ?? Enumerable.Empty<XElement>())
                {
                    string wid = "";
                    string wno = "";
                    string wnam = "";

                    wid = elem.Attribute("ID")?.Value ?? "";
                    wnam = elem.Attribute("Name")?.Value??"";
                // The No column is worked out from the key ID and language, not read from the
                // document.
                wno = AppConst.ToKeyNoName(wid,true,language);

                    KeyInfo wkey = new KeyInfo(UnitID, RMUnitID, wid, wno, wnam);

                    wkeyInfoList.Add(wkey);
                }
                return wkeyInfoList;
            }


            /// <summary>
            /// Row model for one external key. Only its Name setter writes to the document, and the
            /// other properties just hold the values given at construction.
            /// </summary>
            public class KeyInfo : System.ComponentModel.INotifyPropertyChanged
            {
                public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

                private void RaisePropertyChanged(string propertyName)
                {
                    if (null != PropertyChanged)
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }

                private string UnitID_ ;
                private string RmUnitID_;
                private string ID_;
                private string No_;
                private string Name_;

                public string UnitID { get { return UnitID_; } set { UnitID_ = value; } }
                public string RmUnitID { get { return RmUnitID_; } set { RmUnitID_ = value;  } }
                public string ID { get { return ID_; } set { ID_ = value;  } }
                public string No { get { return No_; } set { No_ = value;  } }
                /// <summary>
                /// Setting Name updates the field and writes the Name attribute of the Key element
                /// chosen by the three IDs. It raises no PropertyChanged event.
                /// </summary>
                public string Name {
                    get
                    {
                        return Name_;
                    }
                    set
                    {
                        Name_ = value;
                        string xpath = string.Format(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/RMUnit[@ID='{1}']/Key[@ID='{2}']", UnitID_, RmUnitID_, ID_);
                        docMan_.SetAttr(xpath, "Name", value, false);
                    }
                }
                /// <summary>
                /// Takes the XDocMan.Temp reference when the KeyInfo is created, and Name writes go
                /// to that document object.
                /// </summary>
                private XDocMan docMan_ = XDocMan.Temp;

                public KeyInfo(string unitid, string rmUnitid, string id, string no, string name)
                {
                    UnitID_ = unitid;
                    RmUnitID_ = rmUnitid;
                    ID_ = id;
                    No_ = no;
                    Name_ = name;
                }
            }

        }
    }
}
