/*
 * Shows the fault state of four items of one unit in a grid. On Loaded the UnitID is parsed, the
 * unit's shared UnitStateFaultData is fetched from UnitStateDataManager, and four DataSource rows
 * are built over it. The control then subscribes to the data's PropertyChanged and becomes its own
 * DataContext. A change to DsErrorState or to the language makes every row re-raise its bindings,
 * and a language change also rebuilds the header from the unit name. Each row's Configuration
 * depends on one shared "DS-LINK" setting and its Status on one bit of the DsErrorState flags. The
 * subscription is removed on Unloaded and again in the finalizer.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelraRel.UtlPage;

namespace MelraRel
{
    /// <summary>
    /// UnitStateDs.xaml の相互作用ロジック
    /// </summary>
    public partial class UnitStateDs : UserControl, INotifyPropertyChanged
    {
        #region event NotifyPropertyChanged
        /// <summary>
        /// Raises PropertyChanged for the named property; the default null name tells WPF bindings
        /// that every property on this object may have changed.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName = null)
        {
            if (null != this.PropertyChanged)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion event

        #region Property
        //UnitId
        public static readonly DependencyProperty unitID_ =
            DependencyProperty.Register(
                "UnitID",
                typeof(string),
                typeof(UnitStateDs),
                new FrameworkPropertyMetadata("-1", OnPropertyChanged));

        /// <summary>
        /// CLR wrapper over the registered dependency property. The default "-1" still parses as an
        /// int, and the change callback is empty, so the id is read only when Loaded fires.
        /// </summary>
        public string UnitID
        {
            get { return (string)GetValue(unitID_); }
            set { SetValue(unitID_, value); }
        }

        //HeaderTitle
        private string _headerTitle;
        /// <summary>
        /// Notifies on every set, even when the text is unchanged.
        /// </summary>
        public string HeaderTitle
        {
            get { return this._headerTitle; }
            set
            {
                this._headerTitle = value;
                this.NotifyPropertyChanged("HeaderTitle");
            }
        }

        /// <summary>
        /// Null until OnLoaded assigns it; all four rows and the subscription use this one
        /// instance.
        /// </summary>
        public UnitStateFaultData UnitStateFaultData { get; set; }

        /// <summary>
        /// Has no notifying setter; OnLoaded raises DataList by hand after replacing it.
        /// </summary>
        public ObservableCollection<DataSource> DataList { get; set; }
        #endregion

        /// <summary>
        /// Empty change callback, so setting UnitID after load rebuilds nothing.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        #region CreateEvent
        /// <summary>
        /// UnitStateFaultData must be set before buildDataList and the subscription, because both
        /// use it. Int32.Parse throws a FormatException if UnitID is not a number.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UnitStateConst.WindowSetting.init( this.GridPanel);

            int unitId = Int32.Parse(UnitID);
            UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);
            DataList = this.buildDataList(unitId);

            // Removing before adding keeps a single subscription if Loaded fires again; removing a
            // handler that is not attached has no effect.
            UnitStateFaultData.PropertyChanged -= new PropertyChangedEventHandler( this.DataChange );
            UnitStateFaultData.PropertyChanged += new PropertyChangedEventHandler( this.DataChange );

            // Header title
            HeaderTitle =UnitStateFaultData.SettingUnit.UnitName + " > "
                            + ResourceServiceLib.Properties.Resources.UiFailureSim_State + " > "
                            + ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_ds;

            // The header is built from the unit name in the settings plus two localised parts
            // joined by " > ". DataList is raised by hand, and DataContext is set last.
            NotifyPropertyChanged("DataList");
            DataContext = this;
        }

        //データ変更
        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            // Any change to the DS error flags re-raises Configuration, Status and DetailVisible
            // on all four rows, since one flags value drives them all.
            if (e.PropertyName == "DsErrorState")
            {
                //Status更新
                foreach (var data in DataList)
                {
                    data.updateAllProperty();
                }
            }
            // A language change rebuilds the header from the same three parts, then re-raises Item
            // too, because the item names are localised.
            if (e.PropertyName == UnitStateFaultData.PropertyNameLanguage)
            {
                // Header title
                HeaderTitle = UnitStateFaultData.SettingUnit.UnitName + " > "
                                + ResourceServiceLib.Properties.Resources.UiFailureSim_State + " > "
                                + ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_ds;

                //Status更新
                foreach (var data in DataList)
                {
                    data.updateAllProperty( true);
                }
            }
        }
        /// <summary>
        /// Fallback unsubscription if Unloaded never ran. The empty catch swallows the
        /// NullReferenceException thrown when the control never loaded; an exception escaping a
        /// finalizer would end the process.
        /// </summary>
        ~UnitStateDs()
        {
            try
            {
                UnitStateFaultData.PropertyChanged -= new PropertyChangedEventHandler(this.DataChange);
            }
            catch (Exception)
            {

            }
        }


        #endregion

        #region DataSource
        /// <summary>
        /// One grid row for one item. Its getters recompute on every read from the shared
        /// UnitStateFaultData and refresh only when updateAllProperty raises a change.
        /// </summary>
        public class DataSource : UnitStateDataSource
        {
            public UnitStateConst.Ds.ItemType ItemType { get; set; }
            public UnitStateFaultData UnitStateFaultData { get; set; }

            public string Item
            {
                get
                {
                    return UnitStateConst.Ds.getString(ItemType);
                }
            }


            /// <summary>
            /// All four items share one switch, so they are either all Used or all Unused. Any
            /// other ItemType stays Unused.
            /// </summary>
            public string Configuration
            {
                get
                {
                    string result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused;
                    switch (ItemType)
                    {
                        case UnitStateConst.Ds.ItemType.dsLinkConnector:
                        case UnitStateConst.Ds.ItemType.chargingCircuit:
                        case UnitStateConst.Ds.ItemType.abnormalBattery:
                        case UnitStateConst.Ds.ItemType.dcPower:
                            // Looks up the "DS-LINK" entry of the unit's SettingSv; only a true
                            // value marks the row as Used.
                            if (UnitStateFaultData.SettingUnit.SettingSv["DS-LINK"] == true)
                            { result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used; }
                            break;
                        default:
                            break;
                    }
                    return result;
                }
            }

            /// <summary>
            /// Begins with Blank if the fault check is off or the row is unused and with Normal
            /// otherwise, then lets this row's own error bit override either.
            /// </summary>
            public string Status
            {
                get
                {
                    string result;
                    //設定異常 or 機器構成が未使用の場合は正常状態は表示しない
                    if (UnitStateFaultData.FailureCheck == false ||
                        Configuration == ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused)
                    {
                        result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Blank;
                    }
                    else
                    {
                        result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Normal;

                    }
                    // Several flags may be set at once, and each row tests only its own bit.
                    // Example: DsErrorState holding chargingCircuitError and dcPowerFailureError
                    // shows error on those two rows, while the other two keep Blank or Normal.
                    switch (ItemType)
                    {
                        case UnitStateConst.Ds.ItemType.dsLinkConnector:
                            // HasFlag is true only when every bit of the given value is set in
                            // DsErrorState.
                            if ( UnitStateFaultData.DsErrorState.HasFlag(UnitStateConst.DsErrorState.dsLinkConnectorError) )
                            {
                                result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            }
                            break;
                        case UnitStateConst.Ds.ItemType.chargingCircuit:
                            if (UnitStateFaultData.DsErrorState.HasFlag(UnitStateConst.DsErrorState.chargingCircuitError))
                            {
                                result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            }
                            break;
                        case UnitStateConst.Ds.ItemType.abnormalBattery:
                            if (UnitStateFaultData.DsErrorState.HasFlag(UnitStateConst.DsErrorState.abnormalBatteryError))
                            {
                                result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            }
                            break;
                        case UnitStateConst.Ds.ItemType.dcPower:
                            if (UnitStateFaultData.DsErrorState.HasFlag(UnitStateConst.DsErrorState.dcPowerFailureError))
                            {
                                result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            }
                            break;
                        default:
                            break;
                    }
                    // Passes the final text to the base class on every read of Status.
                    this.UpdateStatusOK( result);
                    return result;
                }
            }
            /// <summary>
            /// Visibility comes from UnitStateConst.Ds for this ItemType, not from the fault data.
            /// </summary>
            public System.Windows.Visibility DetailVisible
            {
                get
                {
                    return  UnitStateConst.Ds.getVisibility( this.ItemType);
                }
            }
            public void updateProperty(string propertyName)
            {
                RaisePropertyChanged(propertyName);
            }
            /// <summary>
            /// Item is re-raised only for a language change; the other three are raised every time.
            /// </summary>
            public void updateAllProperty( bool isLanguage = false)
            {
                if (isLanguage == true)
                {
                    RaisePropertyChanged("Item");
                }
                RaisePropertyChanged("Configuration");
                RaisePropertyChanged("Status");
                RaisePropertyChanged("DetailVisible");
            }
        }
        #endregion


        /// <summary>
        /// Unloaded is hooked with a lambda. That lambda itself is never removed, but the
        /// DataChange handler it removes compares equal by method and instance.
        /// </summary>
        public UnitStateDs()
        {
            this.InitializeComponent();
            // UnitStateFaultData is null until OnLoaded runs, hence the check.
            this.Unloaded += (s, e) =>
            {
                if (UnitStateFaultData != null)
                {
                    UnitStateFaultData.PropertyChanged -= new PropertyChangedEventHandler(this.DataChange);
                }
            };
        }
        /// <summary>
        /// Always four rows in a fixed order, whatever the unit type; the unitId argument is not
        /// read.
        /// </summary>
        private ObservableCollection<DataSource> buildDataList(int unitId)
        {
            return new ObservableCollection<DataSource> {
                new DataSource(){ ItemType=UnitStateConst.Ds.ItemType.dsLinkConnector  ,UnitStateFaultData = UnitStateFaultData},
                new DataSource(){ ItemType=UnitStateConst.Ds.ItemType.chargingCircuit , UnitStateFaultData = UnitStateFaultData},
                new DataSource(){ ItemType=UnitStateConst.Ds.ItemType.abnormalBattery , UnitStateFaultData = UnitStateFaultData},
                new DataSource(){ ItemType=UnitStateConst.Ds.ItemType.dcPower           ,UnitStateFaultData = UnitStateFaultData}
            };
        }
        /// <summary>
        /// Row clicks have no effect in this view.
        /// </summary>
        private void click_up(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
