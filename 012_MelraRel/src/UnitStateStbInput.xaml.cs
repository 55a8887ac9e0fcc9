/*
 * Shows the standby input fault state of one unit as a single-row grid. On Loaded the UnitID is
 * parsed, the unit's shared UnitStateFaultData is fetched from UnitStateDataManager, and the row
 * is built over it. The control then subscribes to the data's PropertyChanged before becoming its
 * own DataContext. A change to StbInputErrorState re-raises the row's bindings. A language change
 * also rebuilds the header, whose unit name comes from UnitStateDataManager.getUnitName. The
 * subscription is removed on Unloaded and in the finalizer.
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
    /// UnitStateStbInput.xaml の相互作用ロジック
    /// </summary>
    public partial class UnitStateStbInput : UserControl, INotifyPropertyChanged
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
                typeof(UnitStateStbInput),
                new FrameworkPropertyMetadata("-1", OnPropertyChanged));

        /// <summary>
        /// CLR wrapper over the registered dependency property. The default "-1" parses as an int;
        /// the id is read in OnLoaded and again on each language change.
        /// </summary>
        public string UnitID
        {
            get { return (string)GetValue(unitID_); }
            set { SetValue(unitID_, value); }
        }

        //HeaderTitle
        private string _headerTitle;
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
        /// Null until OnLoaded assigns it; the single row and the subscription use this instance.
        /// </summary>
        public UnitStateFaultData UnitStateFaultData { get; set; }

        /// <summary>
        /// Has no notifying setter; OnLoaded raises DataList by hand after assigning it.
        /// </summary>
        public ObservableCollection<DataSource> DataList { get; set; }
        #endregion

        /// <summary>
        /// Empty change callback, so a new UnitID does not rebuild the row.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        #region CreateEvent
        /// <summary>
        /// UnitStateFaultData must be set before buildDataList and the subscription. Int32.Parse
        /// throws a FormatException if UnitID is not a number.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UnitStateConst.WindowSetting.init( this.GridPanel);

            // The parsed id is used both for the data lookup and for getUnitName in the header.
            int unitId = Int32.Parse(UnitID);
            UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);
            DataList = this.buildDataList(unitId);

            // The handler is added on every load event. It is removed on unload by an equal
            // delegate, because delegates compare by target and method.
            UnitStateFaultData.PropertyChanged += new PropertyChangedEventHandler( this.DataChange );

            // Header title
            HeaderTitle = UnitStateDataManager.getUnitName( unitId, UnitStateFaultData.SettingUnit.UnitType) + " > "
                            + ResourceServiceLib.Properties.Resources.UiFailureSim_State + " > "
                            + ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_stbInput;

            // DataList is raised by hand, and DataContext is set last, once the header and list
            // hold their values.
            NotifyPropertyChanged("DataList");
            DataContext = this;
        }

        //データ変更
        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            // A change to the standby input error re-raises Configuration, Status and
            // DetailVisible on the row.
            if (e.PropertyName == "StbInputErrorState")
            {
                //Status更新
                foreach (var data in DataList)
                {
                    data.updateAllProperty();
                }
            }
            // On a language change the header is rebuilt and Item is re-raised as well, because
            // its name is localised.
            if (e.PropertyName == UnitStateFaultData.PropertyNameLanguage)
            {
                // UnitID is parsed again because the id from OnLoaded is not kept in a field; a
                // non-numeric value would throw here as well.
                int unitId = Int32.Parse(UnitID);
                // Header title
                HeaderTitle = UnitStateDataManager.getUnitName(unitId, UnitStateFaultData.SettingUnit.UnitType) + " > "
                                + ResourceServiceLib.Properties.Resources.UiFailureSim_State + " > "
                                + ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_stbInput;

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
        ~UnitStateStbInput()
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
        /// The single grid row. Its getters recompute on every read from the shared
        /// UnitStateFaultData.
        /// </summary>
        public class DataSource : UnitStateDataSource
        {
            public UnitStateConst.StbInput.ItemType ItemType { get; set; }
            public UnitStateFaultData UnitStateFaultData { get; set; }

            public string Item
            {
                get
                {
                    return UnitStateConst.StbInput.getString(ItemType);
                }
            }


            /// <summary>
            /// Gives the Used text only when the standby input setting is on, otherwise Unused,
            /// which makes Status blank.
            /// </summary>
            public string Configuration
            {
                get
                {
                    string result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused;
                    switch (ItemType)
                    {
                        case UnitStateConst.StbInput.ItemType.stbInput:
                            // Reads the "StandbyInput" entry of the unit's SettingSv; only a true
                            // value gives Used.
                            if (UnitStateFaultData.SettingUnit.SettingSv["StandbyInput"] == true)
                            { result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used; }
                            break;
                        default:
                            break;
                    }
                    return result;
                }
            }

            /// <summary>
            /// Begins with Blank when the fault check is off or the input is unused and with Normal
            /// otherwise. An error state can then override either.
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
                    switch (ItemType)
                    {
                        case UnitStateConst.StbInput.ItemType.stbInput:
                            // Compares for equality, not as flags: only the exact connectError
                            // value turns the row to error, and any other state keeps Blank or
                            // Normal. Example: FailureCheck true, StandbyInput on and no error
                            // gives Normal.
                            if (UnitStateFaultData.StbInputErrorState == UnitStateConst.StbInputErrorState.connectError)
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
            /// Visibility comes from UnitStateConst.StbInput for this ItemType alone.
            /// </summary>
            public System.Windows.Visibility DetailVisible
            {
                get
                {
                    return  UnitStateConst.StbInput.getVisibility( this.ItemType);
                }
            }
            public void updateProperty(string propertyName)
            {
                RaisePropertyChanged(propertyName);
            }
            /// <summary>
            /// Item is re-raised only on a language change; Configuration, Status and DetailVisible
            /// are raised every time.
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
        /// Unloaded is hooked through a method group so that the data subscription is dropped when
        /// the control leaves the tree.
        /// </summary>
        public UnitStateStbInput()
        {
            this.InitializeComponent();
            this.Unloaded += this.OnUnloaded;
        }
        /// <summary>
        /// UnitStateFaultData is null until OnLoaded runs, hence the check. A new delegate over the
        /// same method and instance removes the one added on load.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (UnitStateFaultData != null)
            {
                UnitStateFaultData.PropertyChanged -= new PropertyChangedEventHandler(this.DataChange);
            }
        }
        /// <summary>
        /// Always one stbInput row, whatever the unit type; the unitId argument is not read.
        /// </summary>
        private ObservableCollection<DataSource> buildDataList(int unitId)
        {
            return new ObservableCollection<DataSource> {
                new DataSource(){ ItemType=UnitStateConst.StbInput.ItemType.stbInput  ,UnitStateFaultData = UnitStateFaultData}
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
