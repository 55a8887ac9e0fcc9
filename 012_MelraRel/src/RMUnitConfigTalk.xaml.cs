/*
 * Provides a WPF panel for editing one remote unit's talk, mixing and chime settings, which are
 * stored as attributes in an XML configuration document. The UnitID and RmUnitID dependency
 * properties each copy their value and set a bit. Once both have arrived, one nested DataSource is
 * built from the pair, becomes the DataContext and is subscribed to the panel's visibility
 * changes. Each DataSource property reads or writes attributes under the RMUnit element found by
 * those IDs, with a default when nothing is stored, and raises change notifications so bound
 * controls read the value again. Changing RMType or showing the panel checks that the current
 * TalkType is still offered and refreshes the Model-filtered chime list.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Xml.XPath;
using DataClass;
using System.Collections.Concurrent;

namespace MelraRel
{
    /// <summary>
    /// RMUnitConfigTalk.xaml の相互作用ロジック
    /// </summary>
    public partial class RMUnitConfigTalk : UserControl
    {
        /// <summary>
        /// Bit 0 is set once UnitID has been assigned and bit 1 once RmUnitID has. The value 0x03
        /// means both are known, and 0xff means the DataSource has already been built. The field
        /// belongs to each instance of this panel.
        /// </summary>
        private int PropertyOK;	// Bit0:UnitID,Bit1:RmUnitIDを取得完了

        /// <summary>
        /// Written by the change callbacks and read together when the DataSource is built, so
        /// whichever ID arrives second finds the first one already stored here.
        /// </summary>
        private string staUnitID = "";		// 装置ID (99･･･接続先未設定)
        private string staRmUnitID = "";     // 遠隔ユニットID (99･･･接続先未設定)

        /// <summary>
        /// This is the CLR wrapper over UnitIDProperty. Bindings and XAML setters go to the
        /// dependency property directly, so the real work happens in OnUnitIDPropertyChanged, not
        /// in this setter.
        /// </summary>
        public string UnitID
        {
            get { return (string)GetValue(UnitIDProperty); }
            set { SetValue(UnitIDProperty, value); }
        }

        /// <summary>
        /// Defaults to "99". WPF calls the change callback only when the effective value changes,
        /// so assigning "99" itself never sets bit 0 and never builds a DataSource.
        /// </summary>
        public static readonly DependencyProperty UnitIDProperty =
            DependencyProperty.Register("UnitID", typeof(string), typeof(RMUnitConfigTalk),
                new FrameworkPropertyMetadata("99", OnUnitIDPropertyChanged));

        /// <summary>
        /// Stores the new unit ID and sets bit 0, and builds the DataSource once both bits are set.
        /// Example: RmUnitID arriving first gives 0x02, then UnitID gives 0x03 and the DataSource
        /// is built; later changes find 0xff and only update staUnitID.
        /// </summary>
        private static void OnUnitIDPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var srcTmp = d as RMUnitConfigTalk;
            if (srcTmp != null)
            {
                srcTmp.PropertyOK |= 0x01;
                srcTmp.staUnitID = e.NewValue.ToString();

                if (0x03 == srcTmp.PropertyOK)
                {
                    // OR with 0xff yields 0xff, which can never equal 0x03 again, so this block
                    // runs once per panel. IDs that change afterwards reach the copies but not the
                    // DataSource already built.
                    srcTmp.PropertyOK |= 0xff;
                    // The copies of this panel are read here rather than the dependency
                    // properties, so both IDs come from the latest values seen by either handler.
                    DataSource ds = new DataSource(srcTmp.staUnitID, srcTmp.staRmUnitID);
                    // The handler belongs to the new DataSource, so that instance receives the
                    // panel's IsVisibleChanged events from here on.
                    srcTmp.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ds.IsVisibleChanged);
                    // From this point every binding in the panel resolves against this DataSource.
                    srcTmp.DataContext = ds;
                }
            }
        }

        public string RmUnitID
        {
            get { return (string)GetValue(RmUnitIDProperty); }
            set { SetValue(RmUnitIDProperty, value); }
        }

        public static readonly DependencyProperty RmUnitIDProperty =
            DependencyProperty.Register("RmUnitID", typeof(string), typeof(RMUnitConfigTalk),
                new FrameworkPropertyMetadata("99", OnRmUnitIDPropertyChanged));

        /// <summary>
        /// Mirror of OnUnitIDPropertyChanged for bit 1. Whichever of the two callbacks runs second
        /// builds the DataSource.
        /// </summary>
        private static void OnRmUnitIDPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var srcTmp = d as RMUnitConfigTalk;
            if (srcTmp != null)
            {
                srcTmp.PropertyOK |= 0x02;
                srcTmp.staRmUnitID = e.NewValue.ToString();

                if (0x03 == srcTmp.PropertyOK)
                {
                    srcTmp.PropertyOK |= 0xff;
                    DataSource ds = new DataSource(srcTmp.staUnitID, srcTmp.staRmUnitID);
                    srcTmp.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ds.IsVisibleChanged);
                    srcTmp.DataContext = ds;
                }
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RMUnitConfigTalk()
        {
            PropertyOK = 0;
            InitializeComponent();
        }

        /// <summary>
        /// データソース
        /// </summary>
        public class DataSource : DataSourceBase
        {
            /// <summary>
            /// Set once in the constructor and spliced into every XPath below, so each property
            /// addresses the RMUnit element with these two IDs.
            /// </summary>
            public string UnitID { get; set; }
            public string RMUnitID { get; set; }

            /// <summary>
            /// Plain flag with a change notification. In this class it is changed only inside the
            /// RMType setter, where it is held true while the type change and its follow-up edits
            /// run.
            /// </summary>
            public bool NoCancelCheck
            {
                get { return noCheck_; }
                set
                {
                    noCheck_ = value;
                    RaisePropertyChanged("NoCancelCheck");
                }
            }
            private bool noCheck_;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="unitID">装置ID</param>
            /// <param name="rmUnitID">遠隔ユニットID</param>
            public DataSource(string unitID, string rmUnitID)
                : base(XDocMan.Temp)
            {
                // Must be assigned before the view refresh below, because the filter reads these
                // IDs to look up the unit's Model.
                UnitID = unitID;
                RMUnitID = rmUnitID;

                ObservableCollection<KeyValuePair<string, string>> items;

                // 送話時使用chime
                items = new ObservableCollection<KeyValuePair<string, string>>();
                // The first entry carries AppConst.NoItem, which getChime returns whenever no
                // chime is in use.
                items.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiRMCfg_NoChime, AppConst.NoItem));

                // Internal chimes get the value "I" plus the index, and the label shows the index
                // plus one, so i = 0 gives the chime text + "1" with value "I0". The "I" prefix is
                // what setChime and the model filter use to tell internal chimes from user chimes.
                for (int i = AppConst.RmChimeRangeStart; i <= AppConst.RmChimeRangeEnd; i++)
                {
                    items.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_Chime + (i + 1).ToString(), "I" + i.ToString()));
                }

                // User chimes come from ChimeSource elements whose SyllableNo is not NoItem,
                // sorted numerically by ID with int.MaxValue given as the fallback for an
                // unreadable ID. Their value is the raw ID with no prefix.
                foreach (var chime in
                    docMan_.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/EVSetting/ChimeSource[@SyllableNo!='" + AppConst.NoItem + "']")
                    .OrderBy(x => { return XDocMan.AttrToInt(x, "ID", int.MaxValue); }))
                {
                    items.Add(new KeyValuePair<string, string>(chime.Attribute("Name")?.Value, chime.Attribute("ID")?.Value));
                }

                // Assigned only here, because the property has no setter. The filter placed on
                // this collection's default view therefore stays in force for the life of the
                // DataSource.
                cmbChimeItemSource = items;

                var view = System.Windows.Data.CollectionViewSource.GetDefaultView(cmbChimeItemSource);
                if (view != null)
                {
                    // The filter is evaluated on every Refresh and reads Model each time, so a
                    // model change takes effect when notifyPropertyChanged or notifyToVisible
                    // refresh the view. For RmModel_500 every "I" entry is hidden, which leaves
                    // the no-chime entry and the user chimes.
                    view.Filter = delegate (object x)
                    {
                        if (docMan_.XRMUnit(this.UnitID, this.RMUnitID, "Model") == AppConst.RmModel_500)
                        {
                            // FirstOrDefault yields '\0' for an empty value, so an entry with an
                            // empty value is kept.
                            if (((KeyValuePair<string, string>)x).Value.FirstOrDefault() == 'I')
                            {
                                return false;
                            }
                        }
                        return true;
                    };
                    view.Refresh();
                }
            }

            #region TalkControl要素
            /// <summary>
            /// 遠隔ユニット種別
            /// </summary>
            public string RMType
            {
                // GetAttr is given "" as its default, so a unit with nothing stored reads as an
                // empty type. IsEnableMixing then treats it as not emergency.
                get { return docMan_.GetAttr(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/RMUnit[@ID='{1}']", this.UnitID, this.RMUnitID), "RMType", ""); }
                set
                {
                    if (value != null)
                    {
                        // Saved so that the flag goes back to its earlier state afterwards, rather
                        // than to false.
                        var bkup = NoCancelCheck;
                        NoCancelCheck = true;
                        docMan_.SetAttr(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/RMUnit[@ID='{1}']", this.UnitID, this.RMUnitID), "RMType", value, false);
                        // Runs right after the new type is written, so the reset sees the updated
                        // RMType attribute.
                        docMan_.ResetRmMicTag(UnitID, RMUnitID);
                        docMan_.IsModified = true;
                        // IsEnableMixing is computed from RMType. The talk-type options are raised
                        // so that a bound list calls the getter, which refills
                        // cmbTalkTypeItemSource_ before the membership test below.
                        RaisePropertyChanged("IsEnableMixing");
                        RaisePropertyChanged("cmbTalkTypeItemSource");
                        RaisePropertyChanged("RMType");
                        // If the stored TalkType is still offered, only its display is refreshed;
                        // otherwise the first option, PTT once the list has been filled, is
                        // written. On a list never filled, FirstOrDefault gives a pair with a null
                        // Value, and the TalkType setter writes nothing.
                        if (cmbTalkTypeItemSource_.Any(l => l.Value == this.TalkType))
                        {
                            RaisePropertyChanged("TalkType");
                        }
                        else
                        {
                            this.TalkType = cmbTalkTypeItemSource_.FirstOrDefault().Value;
                        }
                        NoCancelCheck = bkup;
                    }
					// Raised even for a null value so that the binding reads the stored type
					// again. For a non-null value this is a second RMType notification.
					RaisePropertyChanged("RMType");
				}
            }

            /// <summary>
            /// Built fresh on each read. Business is always offered; the emergency and combined
            /// emergency/business types are added only when the unit's Model is not RmModel_500.
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbRMTypeItemSource
            {
                get
                {
                    var items = new ObservableCollection<KeyValuePair<string, string>>();
                    items.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiRMCfg_Business, AppConst.RmType_Normal));
                    if (docMan_.XRMUnit(this.UnitID, this.RMUnitID, "Model") != AppConst.RmModel_500)
                    {
                        items.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiRMCfg_Emergency, AppConst.RmType_Emergency));
                        items.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiRMCfg_Emergency + "/" + ResourceServiceLib.Properties.Resources.UiRMCfg_Business, AppConst.RmType_Both));
                    }
                    return items;
                }
            }

            public bool IsEnableType
            {
                // True when XRMUnit returns something for this pair of IDs, and false when it
                // returns null.
                get { return (this.docMan_.XRMUnit(this.UnitID, this.RMUnitID) != null); }
            }
            #endregion

            #region MixingSetting要素
            /// <summary>
            /// 通話出力音量
            /// </summary>
            public string TalkVolume
            {
                // Reads Volume from the MixingSetting whose Kind is the remote-mic input kind,
                // with "0" given as the default.
                get { return docMan_.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + this.UnitID + "']/RMUnit[@ID='" + this.RMUnitID + "']/MixingSetting[@Kind='" + AppConst.InputSourceKind_RmMic + "']", "Volume", "0"); }
                set
                {
                    if (value != null)
                    {
                        docMan_.SetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + this.UnitID + "']/RMUnit[@ID='" + this.RMUnitID + "']/MixingSetting[@Kind='" + AppConst.InputSourceKind_RmMic + "']", "Volume", value, false);
                    }
					// As in the other setters here, this is raised even when value is null, so the
					// control shows the stored value again.
					RaisePropertyChanged("TalkVolume");
				}
            }
            /// <summary>
            /// 通話出力音量選択肢
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbTalkVolumeItemSource
            {
                get
                {
                    var srcItem = new ObservableCollection<KeyValuePair<string, string>>();
                    // Counts down from VolRangeStart to VolRangeEnd inclusive, so the list runs
                    // from highest to lowest. With a start of 0 and an end of -2 it gives 0, -1
                    // and -2, each followed by the UiCommon_Decibel text in brackets.
                    for (int i = AppConst.VolRangeStart; i >= AppConst.VolRangeEnd; i--)
                    {
                        srcItem.Add(new KeyValuePair<string, string>(string.Format("{0}[{1}]", i, ResourceServiceLib.Properties.Resources.UiCommon_Decibel), i.ToString()));
                    }
                    // The last entry is labelled minus infinity and stores AppConst.VolInfinity as
                    // its value.
                    srcItem.Add(new KeyValuePair<string, string>("-" + ResourceServiceLib.Properties.Resources.UiCommon_Infinity + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", AppConst.VolInfinity.ToString()));
                    return srcItem;
                }
            }

            /// <summary>
            /// 通話出力種別
            /// </summary>
            public string Mixing
            {
                // Falls back to Mixing_Mixing, the first of the two options, when nothing is
                // stored.
                get { return docMan_.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + this.UnitID + "']/RMUnit[@ID='" + this.RMUnitID + "']/MixingSetting[@Kind='" + AppConst.InputSourceKind_RmMic + "']", "Mixing", AppConst.Mixing_Mixing); }
                set
                {
                    if (value != null)
                    {
                        bool docIsModified;
                        // Unlike the SetAttr writes elsewhere, this obtains the MixingSetting
                        // element through InitUnitConfig_VX3000Unit_RMUnit_MixingSetting and sets
                        // the attribute on it. If that call returns null, ?. skips the write, but
                        // IsModified is still set on the next line. The docIsModified output is
                        // not used.
                        docMan_.InitUnitConfig_VX3000Unit_RMUnit_MixingSetting(this.UnitID, this.RMUnitID, AppConst.InputSourceKind_RmMic, out docIsModified)?.SetAttributeValue("Mixing", value);
                        docMan_.IsModified = true;
                    }
					RaisePropertyChanged("Mixing");
				}
            }
            /// <summary>
            /// 通話出力種別選択肢
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbMixingItemSource
            {
                get
                {
                    return new ObservableCollection<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_MIXING, AppConst.Mixing_Mixing),
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_BGM_CUT, AppConst.Mixing_BGM_Cut),
                    };
                }
            }

            /// <summary>
            /// ミキシング使用可否
            /// </summary>
            public bool IsEnableMixing
            {
                // False only for the emergency-only type, so business, combined and empty types
                // all enable mixing. Because it is computed from RMType, the RMType setter raises
                // it.
                get { return (this.RMType != AppConst.RmType_Emergency); }
            }
            #endregion

            /// <summary>
            /// 待受解除起動中ﾎﾞﾀﾝ使用可否
            /// </summary>
            public string UnselectOnBrcStart
            {
                // Given "" as its default. The stored values come from the option list below.
                get { return docMan_.GetAttr(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/RMUnit[@ID='{1}']", this.UnitID, this.RMUnitID), "UnselectOnBrcStart", ""); }
                set
                {
                    if (value != null)
                    {
                        docMan_.SetAttr(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/RMUnit[@ID='{1}']", this.UnitID, this.RMUnitID), "UnselectOnBrcStart", value, false);
                    }
					RaisePropertyChanged("UnselectOnBrcStart");
				}
            }
            /// <summary>
            /// 待受解除起動中ﾎﾞﾀﾝ使用可否選択肢
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbUnselectOnBrcStartItemSource
            {
                get
                {
                    // Stores "0" for the Maintain choice and "1" for the Release choice.
                    return new ObservableCollection<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiRMCfg_Maintain, "0"), 
						new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiRMCfg_Release, "1"), 
					};
                }
            }

            #region コントロール要素
            /// <summary>
            /// 遠隔ﾏｲｸﾎﾞﾀﾝ操作種別
            /// </summary>
            public string TalkType
            {
                // Lives on the TalkControl child of the RMUnit, not on the RMUnit itself, and
                // reads "" when absent.
                get { return docMan_.GetAttr(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/RMUnit[@ID='{1}']/TalkControl", this.UnitID, this.RMUnitID), "TalkType", ""); }
                set
                {
                    if (value != null)
                    {
                        docMan_.SetAttr(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/RMUnit[@ID='{1}']/TalkControl", this.UnitID, this.RMUnitID), "TalkType", value, false);
                    }
                    RaisePropertyChanged("TalkType");
                    // IsTalkTimeoutVisible is computed from TalkType, so it is raised after every
                    // set.
                    RaisePropertyChanged("IsTalkTimeoutVisible");
                }
            }

            /// <summary>
            /// One collection is reused by every read of cmbTalkTypeItemSource, so bindings keep
            /// the same instance. RMType and both notify overrides test TalkType against its
            /// current contents.
            /// </summary>
            private ObservableCollection<KeyValuePair<string, string>> cmbTalkTypeItemSource_ = new ObservableCollection<KeyValuePair<string, string>>();

            /// <summary>
            /// 遠隔ﾏｲｸﾎﾞﾀﾝ操作種別選択肢
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbTalkTypeItemSource
            {
                get
                {
                    // Cleared and refilled on each read. PTT is always present, and Lock is added
                    // only for RmModel_300X and RmModel_500.
                    cmbTalkTypeItemSource_.Clear();
                    cmbTalkTypeItemSource_.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiRMCfg_PTT, AppConst.RmTalkControl_PTT));
                    string rmModel = docMan_.XRMUnit(UnitID, RMUnitID, "Model");
                    if (rmModel == AppConst.RmModel_300X || rmModel == AppConst.RmModel_500)
                    {
                        cmbTalkTypeItemSource_.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiRMCfg_Lock, AppConst.RmTalkControl_Lock));
                    }
                    return cmbTalkTypeItemSource_;
                }
            }

            /// <summary>
            /// 送話ﾀｲﾑｱｳﾄ表示可否
            /// </summary>
            public Visibility IsTalkTimeoutVisible
            {
                get
                {
                    // The timeout row is collapsed in any setting mode other than Normal. Otherwise
                    // it is shown only for the lock talk type, and Hidden is used instead of
                    // Collapsed so the row keeps its space in the layout.
                    if (PcDataSetting.Instance.SettingMode != SettingMode.Normal) { return Visibility.Collapsed; }
                    return this.TalkType == AppConst.RmTalkControl_Lock ? Visibility.Visible : Visibility.Hidden;
                }
            }

            /// <summary>
            /// 送話ﾀｲﾑｱｳﾄ時間
            /// </summary>
            public string TalkTimeout
            {
                // Also on TalkControl, read as "" when absent. It is shown only when
                // IsTalkTimeoutVisible allows it.
                get { return docMan_.GetAttr(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/RMUnit[@ID='{1}']/TalkControl", this.UnitID, this.RMUnitID), "TalkTimeout", ""); }
                set
                {
                    if (value != null)
                    {
                        docMan_.SetAttr(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/RMUnit[@ID='{1}']/TalkControl", this.UnitID, this.RMUnitID), "TalkTimeout", value, false);
                    }
					RaisePropertyChanged("TalkTimeout");
				}
            }
            /// <summary>
            /// 送話ﾀｲﾑｱｳﾄ時間選択肢
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbTalkTimeoutItemSource
            {
                get
                {
                    // Stores whole minutes as text. "0" means no timeout, and "1" to "20" are each
                    // labelled with the UiCommon minute text in brackets.
                    return new ObservableCollection<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiRMCfg_NoTImeout, "0"), 
						new KeyValuePair<string, string>("1[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "1"), 
						new KeyValuePair<string, string>("2[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "2"), 
						new KeyValuePair<string, string>("3[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "3"), 
						new KeyValuePair<string, string>("4[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "4"), 
						new KeyValuePair<string, string>("5[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "5"), 
						new KeyValuePair<string, string>("6[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "6"), 
						new KeyValuePair<string, string>("7[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "7"), 
						new KeyValuePair<string, string>("8[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "8"), 
						new KeyValuePair<string, string>("9[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "9"), 
						new KeyValuePair<string, string>("10[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "10"), 
						new KeyValuePair<string, string>("11[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "11"), 
						new KeyValuePair<string, string>("12[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "12"), 
						new KeyValuePair<string, string>("13[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "13"), 
						new KeyValuePair<string, string>("14[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "14"), 
						new KeyValuePair<string, string>("15[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "15"), 
						new KeyValuePair<string, string>("16[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "16"), 
						new KeyValuePair<string, string>("17[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "17"), 
						new KeyValuePair<string, string>("18[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "18"), 
						new KeyValuePair<string, string>("19[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "19"), 
						new KeyValuePair<string, string>( "20[" + ResourceServiceLib.Properties.Resources.uiCommon_Minute + "]", "20"), 
					};
                }
            }
            #endregion

            #region Chime要素
            /// <summary>
            /// Turns a Chime/General or Chime/Emergency element into a combo value. An internal
            /// chime becomes "I" plus its Start or Stop number; a user chime becomes
            /// StartUserChimeNo or StopUserChimeNo as stored; anything else, including a missing
            /// element or attribute, becomes NoItem. Example: StatChimeEnable set to the internal
            /// type with Start "3" gives "I3".
            /// </summary>
            private string getChime(XElement e, bool start)
            {
                var type = e?.Attribute(start ? "StatChimeEnable" : "StopChimeEnable")?.Value;
                if (type == AppConst.RmChimeUse_Internal)
                {
                    var val = e.Attribute(start ? "Start" : "Stop")?.Value;
                    if (val != null)
                    {
                        return "I" + val;
                    }
                }
                else if (type == AppConst.RmChimeUse_UserChime)
                {
                    var val = e.Attribute(start ? "StartUserChimeNo" : "StopUserChimeNo")?.Value;
                    if (val != null)
                    {
                        return val;
                    }
                }
                return AppConst.NoItem;
            }

            /// <summary>
            /// Inverse of getChime. It needs a non-empty value because value[0] is read, and every
            /// setter checks this first. All three attributes are always written, with the unused
            /// ones set to NoItem. Example: "I3" writes the internal type, Start "3" and
            /// StartUserChimeNo NoItem, while a user chime ID "5" writes the user type, Start
            /// NoItem and StartUserChimeNo "5".
            /// </summary>
            private void setChime(XElement e, string value, bool start)
            {
                string type = AppConst.RmChimeUse_Unused;
                string chime = AppConst.NoItem;
                string user = AppConst.NoItem;
                if (value[0] == 'I')
                {
                    type = AppConst.RmChimeUse_Internal;
                    chime = value.Substring(1);
                }
                else if (value != AppConst.NoItem)
                {
                    type = AppConst.RmChimeUse_UserChime;
                    user = value;
                }
                e.SetAttributeValue(start ? "StatChimeEnable" : "StopChimeEnable", type);
                e.SetAttributeValue(start ? "Start" : "Stop", chime);
                e.SetAttributeValue(start ? "StartUserChimeNo" : "StopUserChimeNo", user);
                // Set here because SetAttributeValue writes the element directly rather than
                // through docMan_.
                docMan_.IsModified = true;
            }

            /// <summary>
            /// 一般知線起動時使用chime
            /// </summary>
            public string GeneralStart
            {
                get
                {
                    // The getter only looks the element up, so an RMUnit without Chime/General
                    // reads as NoItem. The setter gets its element from
                    // InitUnitConfig_VX3000Unit_RMUnit_Chime_General instead.
                    var e = docMan_.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + this.UnitID + "']/RMUnit[@ID='" + this.RMUnitID + "']/Chime/General");
                    return getChime(e, true);
                }
                set
                {
                    // Null and empty are both ignored because setChime reads the first character.
                    if (!string.IsNullOrEmpty(value))
                    {
                        bool docIsModified;
                        var e = docMan_.InitUnitConfig_VX3000Unit_RMUnit_Chime_General(this.UnitID, this.RMUnitID, out docIsModified);
                        setChime(e, value, true);
                    }
					RaisePropertyChanged("GeneralStart");
				}
            }
            /// <summary>
            /// 一般知線解放時使用chime
            /// </summary>
            public string GeneralStop
            {
                get
                {
                    // Uses the same General element as GeneralStart; the false flag selects the
                    // Stop attributes.
                    var e = docMan_.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + this.UnitID + "']/RMUnit[@ID='" + this.RMUnitID + "']/Chime/General");
                    return getChime(e, false);
                }
                set
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        bool docIsModified;
                        var e = docMan_.InitUnitConfig_VX3000Unit_RMUnit_Chime_General(this.UnitID, this.RMUnitID, out docIsModified);
                        setChime(e, value, false);
                    }
					RaisePropertyChanged("GeneralStop");
				}
            }
            /// <summary>
            /// 非常通話起動時使用chime
            /// </summary>
            public string EmergencyStart
            {
                get
                {
                    // Works like the General pair, but on the Chime/Emergency element obtained
                    // from its own InitUnitConfig call.
                    var e = docMan_.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + this.UnitID + "']/RMUnit[@ID='" + this.RMUnitID + "']/Chime/Emergency");
                    return getChime(e, true);
                }
                set
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        bool docIsModified;
                        var e = docMan_.InitUnitConfig_VX3000Unit_RMUnit_Chime_Emergency(this.UnitID, this.RMUnitID, out docIsModified);
                        setChime(e, value, true);
                    }
					RaisePropertyChanged("EmergencyStart");
				}
            }
            /// <summary>
            /// 非常通話解放時使用chime
            /// </summary>
            public string EmergencyStop
            {
                get
                {
                    var e = docMan_.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + this.UnitID + "']/RMUnit[@ID='" + this.RMUnitID + "']/Chime/Emergency");
                    return getChime(e, false);
                }
                set
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        bool docIsModified;
                        var e = docMan_.InitUnitConfig_VX3000Unit_RMUnit_Chime_Emergency(this.UnitID, this.RMUnitID, out docIsModified);
                        setChime(e, value, false);
                    }
					RaisePropertyChanged("EmergencyStop");
				}
            }
            /// <summary>
            /// chime選択肢
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbChimeItemSource
            {
                // Read-only and filled once in the constructor, so refreshing its default view
                // re-applies the Model filter to the same list.
                get;
            }

            /// <summary>
            /// 音量
            /// </summary>
            public string Volume
            {
                get
                {
					// When XChime returns null, AppConst.ChimeVolDefault is shown instead.
					var volume = docMan_.XChime(UnitID, RMUnitID, "Volume");
					if (volume == null)
					{
						volume = AppConst.ChimeVolDefault.ToString();
					}
                    return volume;

                }
                set
                {
                    if (value != null)
                    {
                        // Written on the Chime element shared by the General and Emergency
                        // children.
                        docMan_.SetAttr(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/RMUnit[@ID='{1}']/Chime", this.UnitID, this.RMUnitID), "Volume", value, false);
                    }
					RaisePropertyChanged("Volume");
				}
            }
            /// <summary>
            /// 音量選択肢
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbVolumeItemSource
            {
                get
                {
                    var srcItem = new ObservableCollection<KeyValuePair<string, string>>();
                    // Descends from ChimeVolRangeStart to ChimeVolRangeEnd inclusive and, unlike
                    // the talk volume list, has no minus-infinity entry.
                    for (var i = AppConst.ChimeVolRangeStart; i >= AppConst.ChimeVolRangeEnd; i--)
                    {
                        srcItem.Add(new KeyValuePair<string, string>(string.Format("{0}[{1}]", i, ResourceServiceLib.Properties.Resources.UiCommon_Decibel), i.ToString()));
                    }

                    return srcItem;
                }
            }
            /// <summary>
            /// ｺｰﾙﾎﾞﾀﾝ起動待ち時間
            /// </summary>
            public string WaitTime
            {
                get
                {
                   // When XChime returns null, AppConst.ChimeWaitDefault is shown instead.
                   var waitTime = docMan_.XChime(UnitID, RMUnitID, "WaitTime");
                    if (waitTime == null)
                    {
                        waitTime = AppConst.ChimeWaitDefault.ToString();
                    }
                    return waitTime;
                }
                set
                {
                    if (value != null)
                    {
                        docMan_.SetAttr(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/RMUnit[@ID='{1}']/Chime", this.UnitID, this.RMUnitID), "WaitTime", value, false);
                    }
					RaisePropertyChanged("WaitTime");
				}
            }
            /// <summary>
            /// ｺｰﾙﾎﾞﾀﾝ起動待ち時間選択肢
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbWaitTimeItemSource
            {
                get
                {
                    // Labels run from 0.0 to 4.0 seconds, in 0.5 steps up to 2.0 and 1.0 steps
                    // after that. The stored value is the entry's position in the list negated,
                    // not the seconds, so 1.5 seconds is stored as "-3".
                    return new ObservableCollection<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>(string.Format("0.0[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "0"), 
						new KeyValuePair<string, string>(string.Format("0.5[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "-1"), 
						new KeyValuePair<string, string>(string.Format("1.0[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "-2"), 
						new KeyValuePair<string, string>(string.Format("1.5[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "-3"), 
						new KeyValuePair<string, string>(string.Format("2.0[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "-4"), 
						new KeyValuePair<string, string>(string.Format("3.0[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "-5"), 
						new KeyValuePair<string, string>(string.Format("4.0[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "-6"), 
					};
                }
            }
            #endregion

            /// <summary>
            /// Acts only while ownerIsVisible is true. It re-raises the talk-type options, replaces
            /// a TalkType that is no longer offered with the first option, and refreshes the chime
            /// view so the Model filter is applied again.
            /// </summary>
            protected override void notifyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e, bool ownerIsVisible)
            {

                if (ownerIsVisible)
                {
                    RaisePropertyChanged("cmbTalkTypeItemSource");
                    if (!cmbTalkTypeItemSource_.Any(l => l.Value == this.TalkType))
                    {
                        this.TalkType = cmbTalkTypeItemSource_.FirstOrDefault().Value;
                    }
                    var chimeView = System.Windows.Data.CollectionViewSource.GetDefaultView(cmbChimeItemSource);
                    chimeView?.Refresh();
                }
            }

            /// <summary>
            /// Runs the same checks as notifyPropertyChanged, without the visibility test, and does
            /// so before the base implementation.
            /// </summary>
            protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
            {
                RaisePropertyChanged("cmbTalkTypeItemSource");
                if (!cmbTalkTypeItemSource_.Any(l => l.Value == this.TalkType))
                {
                    this.TalkType = cmbTalkTypeItemSource_.FirstOrDefault().Value;
                }
                var chimeView = System.Windows.Data.CollectionViewSource.GetDefaultView(cmbChimeItemSource);
                chimeView?.Refresh();

                base.notifyToVisible(sender, e);
            }
        }
    }
}
