/*
 * Shows the state of one unit's amplifier output as a single-row grid. On Loaded it fetches the
 * shared fault data for UnitID, builds the row, subscribes to the data's changes and binds itself
 * as DataContext. OnUnloaded and the finalizer detach that subscription. The row computes its
 * texts from the shared data on each read, and DataChange makes it re-raise them when the
 * amplifier error state or the language changes.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace MelraRel {
    public partial class UnitStateSvAmp : UserControl ,INotifyPropertyChanged {

        private string _headerTitle;
        /// <summary>
        /// Default "-1" parses to -1 in OnLoaded; the callback is empty, so a new value is read
        /// only at the next Loaded or language change.
        /// </summary>
        public static readonly DependencyProperty unitID_ = 
            DependencyProperty.Register(
                "UnitID", typeof(string), typeof(UnitStateSvAmp),
                new FrameworkPropertyMetadata(
                    "-1", new PropertyChangedCallback(OnPropertyChanged)));

        public string UnitID {
            get { return (string)GetValue(unitID_); }
            set { SetValue(unitID_, value); }
        }

        public string HeaderTitle {
            get { return _headerTitle; }
            set {
                _headerTitle = value;
                NotifyPropertyChanged("HeaderTitle");
            }
        }

        protected void NotifyPropertyChanged(string propertyName = null) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public UnitStateFaultData UnitStateFaultData { get; set; }
        public ObservableCollection<DataSource> DataList { get; set; }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            UnitStateConst.WindowSetting.init(GridPanel);

            var unitId = int.Parse(UnitID);
            // Detaching from the previous fault data first keeps a repeated Loaded from attaching
            // the handler twice.
            if (UnitStateFaultData != null)
                UnitStateFaultData.PropertyChanged -= DataChange;
            UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);
            DataList = buildDataList(unitId);
            UnitStateFaultData.PropertyChanged += DataChange;
            // The unit name comes from UnitStateDataManager.getUnitName, using the id and unit
            // type.
            HeaderTitle = UnitStateDataManager.getUnitName(unitId, UnitStateFaultData.SettingUnit.UnitType) + " > "
                + ResourceServiceLib.Properties.Resources.UiFailureSim_State + " > "
                + ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_svAmp;
            // Raised before DataContext is set, so a grid already bound to this control picks up
            // the replaced list.
            NotifyPropertyChanged("DataList");
            DataContext = this;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e) {
            if (UnitStateFaultData != null)
                UnitStateFaultData.PropertyChanged -= DataChange;
        }

        /// <summary>
        /// Reacts only to "SvAmpErrorState" and the language property name; UnitID is parsed again
        /// here to rebuild the header.
        /// </summary>
        private void DataChange(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "SvAmpErrorState") {
                foreach (DataSource source in DataList)
                    source.updateAllProperty();
            }
            if (e.PropertyName == UnitStateFaultData.PropertyNameLanguage) {
                var unitId = int.Parse(UnitID);
                HeaderTitle = UnitStateDataManager.getUnitName(unitId, UnitStateFaultData.SettingUnit.UnitType) + " > "
                    + ResourceServiceLib.Properties.Resources.UiFailureSim_State + " > "
                    + ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_svAmp;
                foreach (DataSource source in DataList)
                    source.updateAllProperty(true);
            }
        }

        /// <summary>
        /// Swallows the exception raised when the control was never loaded and UnitStateFaultData
        /// is null.
        /// </summary>
        ~UnitStateSvAmp() {
            try {
                UnitStateFaultData.PropertyChanged -= DataChange;
            } catch (Exception) {
            }
        }


        /// <summary>
        /// The single amplifier row; it keeps no state beyond ItemType and the shared fault data.
        /// </summary>
        public class DataSource : UnitStateDataSource {
            public UnitStateConst.SvAmp.ItemType ItemType { get; set; }
            public UnitStateFaultData UnitStateFaultData { get; set; }

            public String Item {
                get {
                    return (UnitStateConst.SvAmp.getString(ItemType));
                }
            }

            /// <summary>
            /// Always Used, so the Unused test in Status never applies, and Status starts as Blank
            /// only when fault checking is off.
            /// </summary>
            public String Configuration {
                get {
                    return ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used;
                }
            }

            public String Status {
                get {
                    var result = (!UnitStateFaultData.FailureCheck
                        || (Configuration == ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused)) ?
                        ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Blank :
                        ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Normal;
                    // Only svAmpOutput reacts, switching to the error label on connectError; other
                    // states keep Blank or Normal.
                    var item = ItemType;
                    switch (item) {
                    case UnitStateConst.SvAmp.ItemType.svAmpOutput:
                        if (UnitStateFaultData.SvAmpErrorState == UnitStateConst.SvAmpErrorState.connectError) {
                            result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                        }
                        break;
                    };
                    UpdateStatusOK(result);
                    return result;
                }
            }

            public Visibility DetailVisible {
                get {
                    return (UnitStateConst.SvAmp.getVisibility(ItemType));
                }
            }
            public void updateProperty(string propertyName) {
                RaisePropertyChanged(propertyName);
            }

            /// <summary>
            /// Item is raised only with isLanguage, since only its label depends on the language.
            /// </summary>
            public void updateAllProperty(bool isLanguage = false) {
                if (isLanguage)
                    RaisePropertyChanged("Item");
                RaisePropertyChanged("Configuration");
                RaisePropertyChanged("Status");
                RaisePropertyChanged("DetailVisible");
            }

        }

        public UnitStateSvAmp() {
            InitializeComponent();
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Always exactly one svAmpOutput row, sharing the fault data that OnLoaded assigns just
        /// before the call.
        /// </summary>
        private ObservableCollection<DataSource> buildDataList(int unitId) {
            var dataList = new ObservableCollection<DataSource>{
				new DataSource{ItemType = UnitStateConst.SvAmp.ItemType.svAmpOutput
                    , UnitStateFaultData = UnitStateFaultData},
            };
            return dataList;
        }

        private void click_up(object sender, MouseButtonEventArgs e) {
        }
    }
}
