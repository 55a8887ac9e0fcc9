/*
 * Edits the AUX input settings of one RM unit inside one VX-3000 unit, kept as attributes in an
 * XML document reached through docMan_. The control waits until both UnitID and RmUnitID have been
 * changed, then builds a DataSource for that pair, makes it the data context and hooks it to
 * visibility changes. DataSource reads each setting with a default when the attribute is missing,
 * writes through elements it requests from docMan_, and marks the document modified. Its option
 * lists pair a display text with a stored value, and the cached lists are dropped each time the
 * panel becomes visible.
 */
using ClassLibrary;
using Helper;
using ResourceServiceLib;
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MelraRel
{
    /// <summary>
    /// RMUnitConfigAux.xaml の相互作用ロジック
    /// </summary>
    public partial class RMUnitConfigAux : UserControl
    {

        /// <summary>
        /// WPF runs the callback only when the value actually changes. Leaving UnitID at its
        /// default "99" therefore never sets bit 1, and no DataSource is created.
        /// </summary>
        public static readonly DependencyProperty UnitIDProperty =
            DependencyProperty.Register("UnitID", typeof(string), typeof(RMUnitConfigAux),
            new FrameworkPropertyMetadata("99", OnUnitIDPropertyChanged));
        /// <summary>
        /// Holds the last UnitID seen by the callback. The DataSource is built from these fields,
        /// not from the dependency properties.
        /// </summary>
        string staUnitID = "";

        /// <summary>
        /// Bit 1 means UnitID was set and bit 2 means RmUnitID was set, so 3 means both. The field
        /// belongs to each instance and is reset to 0 by its constructor.
        /// </summary>
        int PropertyOK = 0;

        public string UnitID
        {
            get { return (string)GetValue(UnitIDProperty); }
            set { SetValue(UnitIDProperty, value); }
        }

        private static void OnUnitIDPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RMUnitConfigAux self = (RMUnitConfigAux)d;
            self.PropertyOK |= 0b_00000001;
            // A null value throws here. The field keeps the last value set on this instance.
            self.staUnitID = e.NewValue.ToString();

            // Example: setting UnitID to "1" gives 1, then setting RmUnitID to "2" gives 3 and
            // builds the DataSource. The two properties can be set in either order.
            if (3 == self.PropertyOK)
            {
                // Raising the mask to 255 means it can never equal 3 again. The DataSource is
                // built only once, and later id changes only update the stored strings, not the
                // ids it was created with.
                self.PropertyOK |= 0b_11111111;
                // This call's own field was updated just above, so the pair passed in is current
                // at the moment of creation.
                DataSource vm = new DataSource(self.staUnitID, self.staRmUnitID);
                self.IsVisibleChanged += vm.IsVisibleChanged;
                self.DataContext = vm;
            }
        }

        /// <summary>
        /// Follows the same rules as UnitIDProperty, but uses bit 2 of the mask.
        /// </summary>
        public static readonly DependencyProperty RmUnitIDProperty =
            DependencyProperty.Register("RmUnitID", typeof(string), typeof(RMUnitConfigAux),
            new FrameworkPropertyMetadata("99", OnRmUnitIDPropertyChanged));
        string staRmUnitID = "";

        public string RmUnitID
        {
            get { return (string)GetValue(RmUnitIDProperty); }
            set { SetValue(RmUnitIDProperty, value); }
        }

        private static void OnRmUnitIDPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RMUnitConfigAux self = (RMUnitConfigAux)d;
            self.PropertyOK |= 0b_00000010;
            // As in the UnitID callback, a null new value throws here.
            self.staRmUnitID = e.NewValue.ToString();

            if (3 == self.PropertyOK)
            {
                self.PropertyOK |= 0b_11111111;
                DataSource vm = new DataSource(self.staUnitID, self.staRmUnitID);
                self.IsVisibleChanged += vm.IsVisibleChanged;
                self.DataContext = vm;
            }
        }

        public RMUnitConfigAux()
        {
            PropertyOK = 0;
            this.InitializeComponent();
        }

        #region DataSource
        public class DataSource : DataSourceBase
        {
            protected string unitId { get; set; }
            protected string rmId { get; set; }
            /// <summary>
            /// The MixingSetting kind for this panel, and the filter used by the mixing, fade and
            /// attenuation paths. TalkVolume writes the same constant inline.
            /// </summary>
            protected string kind { get { return AppConst.InputSourceKind_RmAux; } }

            public DataSource(string unitId, string rmId) : base(XDocMan.Temp)
            {
                this.unitId = unitId;
                this.rmId = rmId;
            }
            #region Common

            /// <summary>
            /// チェック外し不許可かどうか
            /// </summary>
            bool noCheck_;
            public bool NoCancelCheck
            {
                get { return noCheck_; }
                set { noCheck_ = value; RaisePropertyChanged(); }
            }
            #endregion

            public List<Tuple<string, string>> TypeList
            {
                // Built on the first read and reused until notifyToVisible clears it. Item1 is the
                // shown text and Item2 is the stored AUX value.
                get { if (typeList_ != null) return typeList_; return typeList_ = createTypeListt(); }
            }
            List<Tuple<string, string>> typeList_;


            private static List<Tuple<string, string>> createTypeListt()
            {
                return new List<Tuple<string, string>>()
                {
                    new Tuple<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_Business,AppConst.EvSourceType_Page),
                    new Tuple<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_BGM,AppConst.EvSourceType_BGM)
                };
            }

            /// <summary>
            /// 選択中の種別
            /// </summary>
            public string SelectedType
            {
                get
                {
                    // Reads the AUX attribute of the RM unit. A missing element or attribute
                    // yields EvSourceType_Page, so the type shows Page until something is written.
                    return docMan_.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + unitId + "']" +
                                            "/RMUnit[@ID='" + rmId + "']", "AUX", AppConst.EvSourceType_Page);
                }
                set
                {
                    // A null from the binding writes nothing, but SelectedType is still raised
                    // below so the control rereads the stored value.
                    if (value != null)
                    {
                        bool bChanged;
                        XElement unitElement = docMan_.InitUnitConfig_VX3000Unit_RMUnit(unitId, rmId, out bChanged);


                        //上位からの設定値を書き込む

                        unitElement?.SetAttributeValue("AUX", value);
                        docMan_.ResetRmAuxTag(unitId, rmId);
                        // The mixing choices depend on the type. The cached list is therefore
                        // dropped and MixingList re-announced before the mixing value is changed.
                        mixingList_ = null;
                        RaisePropertyChanged("MixingList");
                        XElement mixingElement = docMan_.InitUnitConfig_VX3000Unit_RMUnit_MixingSetting(unitId, rmId, kind, out bChanged);
                        // Mixing is reset to Mixing_Mixing because it is the only option both
                        // types offer. BGM adds Reduction and Page adds BGM_Cut, so a kept value
                        // could be missing from the new list.
                        mixingElement?.SetAttributeValue("Mixing", AppConst.Mixing_Mixing);
                        docMan_.IsModified = true;
                        RaisePropertyChanged("SelectedMixing");
                    }
                    RaisePropertyChanged("SelectedType");
                }
            }

            /// <summary>
            /// 放送・BGM音量
            /// </summary>
            public string TalkVolume
            {
                get
                {
                    // A missing Volume attribute reads as "0".
                    return docMan_.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + unitId + "']" +
                        "/RMUnit[@ID='" + rmId + "']/MixingSetting[@Kind='" + AppConst.InputSourceKind_RmAux + "']", "Volume", 0.ToString());
                }

                set
                {
                    if (value != null)
                    {
                        var xe = docMan_.SetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + unitId + "']" +
                        "/RMUnit[@ID='" + rmId + "']/MixingSetting[@Kind='" + AppConst.InputSourceKind_RmAux + "']", "Volume", value, false);
                    }
                    // Raised even when value is null, so the combo box rereads the stored volume.
                    RaisePropertyChanged();
                }
            }

            /// <summary>
            /// 放送・BGMレベル可変コンボボックス用
            /// </summary>
            public List<Tuple<string, string>> cmbTalkVolumeItemSource
            {
                get
                {
                    List<Tuple<string, string>> _songItemsSource = new List<Tuple<string, string>>();
                    // Counts down from VolRangeStart to VolRangeEnd inclusive: if those were 0 and
                    // -2, the items would be 0, -1 and -2, followed by the infinity entry. Unlike
                    // the cached lists, a new list is built on every read.
                    for (int i = AppConst.VolRangeStart; i >= AppConst.VolRangeEnd; i--)
                    {
                        _songItemsSource.Add(new Tuple<string, string>(string.Format("{0}[{1}]", i, ResourceServiceLib.Properties.Resources.UiCommon_Decibel), i.ToString()));
                    }
                    // The last entry shows minus infinity and stores VolInfinity as text.
                    _songItemsSource.Add(new Tuple<string, string>("-" + ResourceServiceLib.Properties.Resources.UiCommon_Infinity + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", AppConst.VolInfinity.ToString()));
                    return _songItemsSource;
                }
            }

            public List<Tuple<string, string>> MixingList
            {
                get
                {
                    // Rebuilt on every read from the stored type. For a type that is neither BGM
                    // nor Page, the previous list is returned, and it may be null.
                    string type = SelectedType;
                    if (type == AppConst.EvSourceType_BGM)
                    {
                        mixingList_ = createMixingList(true);
                    }
                    else if (type == AppConst.EvSourceType_Page)
                    {
                        mixingList_ = createMixingList(false);
                    }
                    return mixingList_;
                }

            }
            List<Tuple<string, string>> mixingList_;

            private static List<Tuple<string, string>> createMixingList(bool bgmMode)
            {
                List<Tuple<string, string>> list = new List<Tuple<string, string>>();
                // Mixing comes first in both lists; only the second entry depends on bgmMode.
                list.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_MIXING, AppConst.Mixing_Mixing));
                if (bgmMode)
                {
                    list.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_REDUCTION, AppConst.Mixing_Reduction));
                }
                else
                {
                    list.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_BGM_CUT, AppConst.Mixing_BGM_Cut));
                }
                return list;
            }

            public string SelectedMixing
            {
                get
                {
                    // A missing attribute reads as Mixing_Mixing, the same value the type setter
                    // writes.
                    return docMan_.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + unitId + "']" +
                                            "/RMUnit[@ID='" + rmId + "']/MixingSetting[@Kind='" + kind + "']", "Mixing", AppConst.Mixing_Mixing);
                }

                set
                {
                    if (value != null)
                    {
                        //上位からの設定値を書き込む
                        bool bChanged;
                        // Requests the MixingSetting element of this kind from docMan_. When it
                        // returns null, nothing is written, but IsModified is still set.
                        XElement gpi_sckElement = docMan_.InitUnitConfig_VX3000Unit_RMUnit_MixingSetting(unitId, rmId, kind, out bChanged);
                        gpi_sckElement?.SetAttributeValue("Mixing", value);
                        docMan_.IsModified = true;
                    }
                    RaisePropertyChanged();
                }
            }



            public List<Tuple<string, string>> FadeTimeList
            {
                get
                {
                    if (fadeTimeList_ != null) return fadeTimeList_;
                    return fadeTimeList_ = createFadeTimeList();
                }
            }
            List<Tuple<string, string>> fadeTimeList_;

            private static List<Tuple<string, string>> createFadeTimeList()
            {
                // Item2 is a code, not a number of seconds. Whole seconds n from 1 to 10 store n
                // minus 1 (1 s is "0", 10 s is "9"), while 0, 0.1, 0.2 and 0.5 s store "10" to
                // "13".
                return new List<Tuple<string, string>>()
                {
                    new Tuple<string, string>(string.Format("0[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "10"),
                    new Tuple<string, string>(string.Format("0.1[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "11"),
                    new Tuple<string, string>(string.Format("0.2[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "12"),
                    new Tuple<string, string>(string.Format("0.5[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "13"),
                    new Tuple<string, string>(string.Format("1[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "0"),
                    new Tuple<string, string>(string.Format("2[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "1"),
                    new Tuple<string, string>(string.Format("3[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "2"),
                    new Tuple<string, string>(string.Format("4[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "3"),
                    new Tuple<string, string>(string.Format("5[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "4"),
                    new Tuple<string, string>(string.Format("6[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "5"),
                    new Tuple<string, string>(string.Format("7[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "6"),
                    new Tuple<string, string>(string.Format("8[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "7"),
                    new Tuple<string, string>(string.Format("9[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "8"),
                    new Tuple<string, string>(string.Format("10[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second), "9")
                };
            }

            public string SelectedFadeOut
            {
                get
                {
                    // A missing FadeoutTime reads as "0", which the fade list shows as 1 second.
                    return docMan_.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + unitId + "']" +
                                            "/RMUnit[@ID='" + rmId + "']/MixingSetting[@Kind='" + kind + "']", "FadeoutTime", 0.ToString());
                }
                set
                {
                    if (value != null)
                    {
                        //上位からの設定値を書き込む
                        bool bChanged;
                        XElement timeElement = docMan_.InitUnitConfig_VX3000Unit_RMUnit_MixingSetting(unitId, rmId, kind, out bChanged);
                        timeElement?.SetAttributeValue("FadeoutTime", value);
                        docMan_.IsModified = true;
                    }
                    RaisePropertyChanged();
                }
            }

            public string SelectedFadeIn
            {
                get
                {
                    // A missing FadeinTime reads as "3", the 4-second entry in the fade list.
                    return docMan_.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + unitId + "']" +
                                            "/RMUnit[@ID='" + rmId + "']/MixingSetting[@Kind='" + kind + "']", "FadeinTime", 3.ToString());
                }
                set
                {
                    if (value != null)
                    {
                        //上位からの設定値を書き込む
                        bool bChanged;
                        XElement timeElement = docMan_.InitUnitConfig_VX3000Unit_RMUnit_MixingSetting(unitId, rmId, kind, out bChanged);
                        timeElement?.SetAttributeValue("FadeinTime", value);
                        docMan_.IsModified = true;
                    }
                    RaisePropertyChanged();
                }
            }

            public List<Tuple<string, string>> AttenuationList
            {
                get
                {
                    if (attenuationList_ != null) return attenuationList_;
                    return attenuationList_ = createAttenuationList();
                }

            }
            List<Tuple<string, string>> attenuationList_;

            private static List<Tuple<string, string>> createAttenuationList()
            {
                List<Tuple<string, string>> _songItemsSource = new List<Tuple<string, string>>();
                // Counts down like the volume list but uses the EvVolReduce bounds, and the result
                // is cached. The text puts a space before the unit bracket.
                for (int i = AppConst.EvVolReduceRangeStart; i >= AppConst.EvVolReduceRangeEnd; i--)
                {
                    _songItemsSource.Add(new Tuple<string, string>(string.Format("{0} [{1}]", i, ResourceServiceLib.Properties.Resources.UiCommon_Decibel), i.ToString()));
                }
                _songItemsSource.Add(new Tuple<string, string>(string.Format("-{0} [{1}]",ResourceServiceLib.Properties.Resources.UiCommon_Infinity,ResourceServiceLib.Properties.Resources.UiCommon_Decibel), AppConst.EvVolReduceInfinity.ToString()));
                return _songItemsSource;
            }

            /// <summary>
            /// 減衰量
            /// </summary>
            public string SelectedAttenuation
            {
                get
                {
                    // A missing ReductionValue reads as the infinity value, the last item of
                    // AttenuationList.
                    return docMan_.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + unitId + "']" +
                                            "/RMUnit[@ID='" + rmId + "']/MixingSetting[@Kind='" + kind + "']", "ReductionValue", AppConst.EvVolReduceInfinity.ToString());
                }

                set
                {
                    if (value != null)
                    {
                        //上位からの設定値を書き込む
                        bool bChanged;
                        XElement timeElement = docMan_.InitUnitConfig_VX3000Unit_RMUnit_MixingSetting(unitId, rmId, kind, out bChanged);
                        timeElement?.SetAttributeValue("ReductionValue", value);
                        docMan_.IsModified = true;
                    }
                    RaisePropertyChanged();
                }
            }









            #region protected override
            /// <summary>
            /// After the caches are cleared, the type, fade and attenuation lists are rebuilt on
            /// their next read. mixingList_ is rebuilt on every read regardless.
            /// </summary>
            protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
            {
                //ここでキャッシュクリアすること
                typeList_ = null;
                mixingList_ = null;
                fadeTimeList_ = null;
                attenuationList_ = null;

                base.notifyToVisible(sender, e);

            }
            #endregion

        }
        #endregion
    }
}
