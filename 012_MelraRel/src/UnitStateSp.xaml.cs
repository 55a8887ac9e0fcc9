/*
 * Shows the speaker-output status of one unit as grid rows, each row telling whether an output is
 * configured and which fault it has. On Loaded the control parses UnitID and fetches that unit's
 * shared fault-data object from UnitStateDataManager. It then builds one DataSource row per output
 * for the unit type and becomes its own DataContext. Rows keep no copies: they compute
 * Configuration and Status from the shared object on every read. When that object reports a new
 * speaker error list or a language change, DataChange makes each row re-raise its notifications;
 * Unloaded and the finalizer detach the handler.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using MelraRel.UtlPage;

namespace MelraRel {
    public partial class UnitStateSp : UserControl ,INotifyPropertyChanged {

        /// <summary>
        /// Backing store for HeaderTitle; bindings learn of changes only through the
        /// NotifyPropertyChanged call in the setter.
        /// </summary>
        private string _headerTitle;
        /// <summary>
        /// Registers UnitID as a string dependency property so markup can set or bind it. Its
        /// default "-1" parses to -1 in OnLoaded, and any non-numeric value makes int.Parse throw
        /// there.
        /// </summary>
        public static readonly DependencyProperty unitID_ = 
            DependencyProperty.Register(
                "UnitID", typeof(string), typeof(UnitStateSp),
                new FrameworkPropertyMetadata(
                    "-1", new PropertyChangedCallback(OnPropertyChanged)));

        public string UnitID {
            get { return (string)GetValue(unitID_); }
            set { SetValue(unitID_, value); }
        }

        /// <summary>
        /// Breadcrumb text made of the unit name and two localized labels; every set raises a
        /// change, even when the value is the same.
        /// </summary>
        public string HeaderTitle {
            get { return _headerTitle; }
            set {
                _headerTitle = value;
                NotifyPropertyChanged("HeaderTitle");
            }
        }

        /// <summary>
        /// The null check skips the raise when nothing is subscribed; the default null name tells
        /// WPF bindings that all properties changed.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName = null) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Assigned in OnLoaded; every row and the DataChange subscription point at this one
        /// instance.
        /// </summary>
        public UnitStateFaultData UnitStateFaultData { get; set; }
        /// <summary>
        /// Has no change notification of its own, so replacing it only reaches bindings through an
        /// explicit NotifyPropertyChanged.
        /// </summary>
        public ObservableCollection<DataSource> DataList { get; set; }

        /// <summary>
        /// Does nothing, so a new UnitID takes effect only at the next Loaded.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        }

        /// <summary>
        /// The fault data must be fetched before buildDataList, which reads SettingUnit.UnitType
        /// from it.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e) {
            UnitStateConst.WindowSetting.init(GridPanel);

            // Text such as "" or "abc" throws FormatException here, before any data is fetched.
            var unitId = int.Parse(UnitID);
            UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);
            DataList = buildDataList(unitId);
            NotifyPropertyChanged("DataList");
            // Subscribes only after DataList exists, because DataChange iterates it. Unloaded
            // removes the handler, so a later Loaded does not leave two attached.
            UnitStateFaultData.PropertyChanged += DataChange;
            HeaderTitle = UnitStateFaultData.SettingUnit.UnitName + " > "
                + ResourceServiceLib.Properties.Resources.UiFailureSim_State + " > "
                + ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_sp;
            // This comes last. On a repeat Loaded DataContext is already this, so the new DataList
            // reaches the grid through its own change notification above.
            DataContext = this;
        }

        /// <summary>
        /// Property names other than the two checked here are ignored.
        /// </summary>
        private void DataChange(object sender, PropertyChangedEventArgs e) {
            // A new error list can change Configuration, Status and DetailVisible but not the row
            // label, so Item is not re-raised.
            if (e.PropertyName == "SpErrorStateList") {
                foreach (DataSource source in DataList)
                    source.updateAllProperty();
            }
            // A language change rebuilds the header from the localized resources and also
            // re-raises Item, whose label text is localized.
            if (e.PropertyName == UnitStateFaultData.PropertyNameLanguage) {
                HeaderTitle = UnitStateFaultData.SettingUnit.UnitName + " > "
                    + ResourceServiceLib.Properties.Resources.UiFailureSim_State + " > "
                    + ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_sp;
                foreach (DataSource source in DataList)
                    source.updateAllProperty(true);
            }
        }

        /// <summary>
        /// If the control was never loaded, UnitStateFaultData is null and the resulting exception
        /// is swallowed.
        /// </summary>
        ~UnitStateSp() {
            try {
                UnitStateFaultData.PropertyChanged -= DataChange;
            } catch (Exception) {
            }
        }


        /// <summary>
        /// One grid row for a single speaker output. ItemType selects the output, and every other
        /// value is read live from the shared UnitStateFaultData.
        /// </summary>
        public class DataSource : UnitStateDataSource {
            public UnitStateConst.Sp.ItemType ItemType { get; set; }
            public UnitStateFaultData UnitStateFaultData { get; set; }

            public String Item {
                get {
                    return (UnitStateConst.Sp.getString(ItemType));
                }
            }

            /// <summary>
            /// Returns Used when the configured-speaker flag for this output is set, else Unused.
            /// For eVx3004F the flags are indexed per amplifier rather than per A/B line, so the
            /// slot from getIndex is converted first.
            /// </summary>
            public String Configuration {
                get {
                    string result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused;

                    var index = getIndex(ItemType);

                    //8Chの場合はスピーカ設定
                    if (UnitStateFaultData.SettingUnit.UnitType == UnitStateConst.eUnitType.eVx3004F) {
                        // B lines consult the unit's XML settings to decide their flag index;
                        // every other item type, here the A lines, falls to the default case.
                        switch (ItemType) {
                        case UnitStateConst.Sp.ItemType.sp1B:
                        case UnitStateConst.Sp.ItemType.sp2B:
                        case UnitStateConst.Sp.ItemType.sp3B:
                        case UnitStateConst.Sp.ItemType.sp4B:
                            // The unit element may be null; the null-conditional reads below then
                            // yield null rather than throwing.
                            XElement xUnit = XDocManMant.Instance.XVX3000Unit(UnitStateFaultData.SettingUnit.UnitId);

                            //個別使用アンプの判定
                            var lineHowToUse = xUnit?.Attribute("LineHowToUse")?.Value;
                            // When the lines are not used individually, an A/B pair shares one
                            // output: sp2B slot 3 becomes 1, and the AudioOutput element with ID
                            // "1" is looked up. Otherwise AppConst.IdxToABZone converts the slot.
                            if (lineHowToUse != AppConst.UseAsIndividual) {
                                index = index / 2;

                                var xSpLine = xUnit?.Elements("AudioOutput")
                                    .FirstOrDefault(x => x.Attribute("ID")?.Value == index.ToString());
                                var spLineUse = xSpLine?.Attribute("SpeakerLineUse")?.Value;
                                // A missing unit element, or an output whose SpeakerLineUse equals
                                // AppConst.UseAZone, returns Unused without reading the flag
                                // array.
                                if (xUnit == null || spLineUse == AppConst.UseAZone) {
                                    return ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused;
                                }
                            } else {
                                //A/Bアンプのスピーカラインの判定
                                index = AppConst.IdxToABZone(index);

                            }
                            break;
                        default:
                            // Halving lets A and B of one pair share a flag: sp4A slot 6 reads
                            // flag 3.
                            index = index / 2;
                            break;
                        }
                    }

                    // For units other than eVx3004F, the raw slot from getIndex, 0 to 15, indexes
                    // the flags directly.
                    if (UnitStateFaultData.SettingUnit.SettingSv.Sp.Item1[index]) {
                        result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used;
                    }
                    return (result);
                }
            }

            /// <summary>
            /// Starts as Blank when fault checking is off or the output is unused, otherwise
            /// Normal. A recognized error then replaces that text, even for an unused output or
            /// with checking off.
            /// </summary>
            public String Status {
                get {
                    // Reading Configuration repeats its XML lookup for B lines on every Status
                    // read.
                    var result = (!UnitStateFaultData.FailureCheck
                        || (Configuration == ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused)) ?
                        ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Blank :
                        ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Normal;
                    
                    // A null list keeps Blank or Normal. The list is indexed by the raw slot, not
                    // the halved one used for configuration, so sp2B reads entry 3.
                    if (UnitStateFaultData.SpErrorStateList != null) {
                        var index = getIndex(ItemType);
                        switch (UnitStateFaultData.SpErrorStateList[index]) {
                        case UnitStateConst.SpErrorState.shortCircuitError:
                            result = ResourceServiceLib.Properties.Resources.UiUnitStatus_CIn_Short_circuit;
                            break;
                        case UnitStateConst.SpErrorState.openError:
                            result = ResourceServiceLib.Properties.Resources.UiUnitStatus_CIn_Open_circuit;
                            break;
                        case UnitStateConst.SpErrorState.earthError:
                            result = ResourceServiceLib.Properties.Resources.UiUnitStatus_CIn_Earth_leakage;
                            break;
                        case UnitStateConst.SpErrorState.impSettingError:
                            result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_FaultInitValue;
                            break;
                        case UnitStateConst.SpErrorState.ShortOpenError:
                            result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_ShortOpen_circuit;
                            break;
                        }
                    }
                    // Hands the final text to the base class's UpdateStatusOK before returning it.
                    UpdateStatusOK(result);
                    return result;
                }
            }

            /// <summary>
            /// Maps an item type to a slot from 0 to 15; any type not listed returns -1. A/B names
            /// interleave, so sp1A, sp1B, sp2A and sp2B take slots 0 to 3, the same slots as sp1 to
            /// sp4.
            /// </summary>
            private int getIndex(UnitStateConst.Sp.ItemType type) {
                int index = -1;
                switch (type) {
                case UnitStateConst.Sp.ItemType.sp1A:
                case UnitStateConst.Sp.ItemType.sp1:
                    index = 0;
                    break;
                case UnitStateConst.Sp.ItemType.sp1B:
                case UnitStateConst.Sp.ItemType.sp2:
                    index = 1;
                    break;
                case UnitStateConst.Sp.ItemType.sp2A:
                case UnitStateConst.Sp.ItemType.sp3:
                    index = 2;
                    break;
                case UnitStateConst.Sp.ItemType.sp2B:
                case UnitStateConst.Sp.ItemType.sp4:
                    index = 3;
                    break;
                case UnitStateConst.Sp.ItemType.sp3A:
                case UnitStateConst.Sp.ItemType.sp5:
                    index = 4;
                    break;
                case UnitStateConst.Sp.ItemType.sp3B:
                case UnitStateConst.Sp.ItemType.sp6:
                    index = 5;
                    break;
                case UnitStateConst.Sp.ItemType.sp4A:
                case UnitStateConst.Sp.ItemType.sp7:
                    index = 6;
                    break;
                case UnitStateConst.Sp.ItemType.sp4B:
                case UnitStateConst.Sp.ItemType.sp8:
                    index = 7;
                    break;
                case UnitStateConst.Sp.ItemType.sp9:
                    index = 8;
                    break;
                case UnitStateConst.Sp.ItemType.sp10:
                    index = 9;
                    break;
                case UnitStateConst.Sp.ItemType.sp11:
                    index = 10;
                    break;
                case UnitStateConst.Sp.ItemType.sp12:
                    index = 11;
                    break;
                case UnitStateConst.Sp.ItemType.sp13:
                    index = 12;
                    break;
                case UnitStateConst.Sp.ItemType.sp14:
                    index = 13;
                    break;
                case UnitStateConst.Sp.ItemType.sp15:
                    index = 14;
                    break;
                case UnitStateConst.Sp.ItemType.sp16:
                    index = 15;
                    break;
                }
                return index;
            }

            public Visibility DetailVisible {
                get {
                    return (UnitStateConst.Sp.getVisibility(ItemType));
                }
            }

            public void updateProperty(string propertyName) {
                RaisePropertyChanged(propertyName);
            }

            /// <summary>
            /// Item is re-raised only when isLanguage is true, because only the language changes
            /// its text.
            /// </summary>
            public void updateAllProperty(bool isLanguage = false) {
                if (isLanguage)
                    RaisePropertyChanged("Item");
                RaisePropertyChanged("Configuration");
                RaisePropertyChanged("Status");
                RaisePropertyChanged("DetailVisible");
            }

        }

        /// <summary>
        /// The null check covers an Unloaded that comes before any Loaded has assigned the fault
        /// data.
        /// </summary>
        public UnitStateSp() {
            InitializeComponent();
            Unloaded += (s, e) => {
                if (UnitStateFaultData != null)
                    UnitStateFaultData.PropertyChanged -= DataChange;
            };
        }

        /// <summary>
        /// Builds eight A/B rows for eVx3004F, eight numbered rows for eVx3008F, sixteen for
        /// eVx3016F and none for any other type. Every row shares UnitStateFaultData, which must
        /// already be assigned.
        /// </summary>
        private ObservableCollection<DataSource> buildDataList(int unitId) {
            var dataList = new ObservableCollection<DataSource>();
            if (UnitStateFaultData.SettingUnit.UnitType == UnitStateConst.eUnitType.eVx3004F) {
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp1A
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp1B
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp2A
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp2B
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp3A
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp3B
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp4A
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp4B
                    , UnitStateFaultData = UnitStateFaultData });
            } else if (UnitStateFaultData.SettingUnit.UnitType == UnitStateConst.eUnitType.eVx3008F) {
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp1
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp2
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp3
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp4
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp5
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp6
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp7
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp8
                    , UnitStateFaultData = UnitStateFaultData });
            } else if (UnitStateFaultData.SettingUnit.UnitType == UnitStateConst.eUnitType.eVx3016F) {
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp1
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp2
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp3
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp4
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp5
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp6
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp7
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp8
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp9
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp10
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp11
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp12
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp13
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp14
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp15
                    , UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource { ItemType = UnitStateConst.Sp.ItemType.sp16
                    , UnitStateFaultData = UnitStateFaultData });
            }
            return dataList;
        }

        private void click_up(object sender, MouseButtonEventArgs e) {
        }
    }
}
