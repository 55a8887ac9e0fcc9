/*
 * Shows a per-amplifier fault table for one unit and opens a detail window for a clicked row. On
 * Loaded the UnitID string is parsed, the unit's shared UnitStateFaultData is fetched from
 * UnitStateDataManager, and one DataSource row is built per amplifier for the unit type. The
 * control then subscribes to that data's PropertyChanged and becomes its own DataContext. Every
 * row holds the same UnitStateFaultData reference, so a change to AmpErrorStateList or to the
 * language only requires the rows to re-raise their bindings, and each getter then recomputes its
 * text from the shared data. The subscription is dropped again on Unloaded and, as a fallback, in
 * the finalizer.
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
    /// UnitStateAmp.xaml の相互作用ロジック
    /// </summary>
    public partial class UnitStateAmp : UserControl, INotifyPropertyChanged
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
                typeof(UnitStateAmp),
                new FrameworkPropertyMetadata("-1", OnPropertyChanged));

        /// <summary>
        /// CLR wrapper over the registered dependency property. Its default "-1" still parses as an
        /// int in OnLoaded, and the registered change callback is empty, so setting a new id after
        /// load does not rebuild the table until the next Loaded.
        /// </summary>
        public string UnitID
        {
            get { return (string)GetValue(unitID_); }
            set { SetValue(unitID_, value); }
        }

        //HeaderTitle
        private string _headerTitle;
        /// <summary>
        /// Backed by a plain field with explicit notification so the bound header follows each new
        /// text; the setter notifies even when the value is unchanged.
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
        /// Null until OnLoaded assigns it; the rows, the subscription and click_up all work on this
        /// one instance.
        /// </summary>
        public UnitStateFaultData UnitStateFaultData { get; set; }

        /// <summary>
        /// Has no notifying setter, so OnLoaded raises DataList by hand after replacing the
        /// collection.
        /// </summary>
        public ObservableCollection<DataSource> DataList { get; set; }
        #endregion

        /// <summary>
        /// Change callback for UnitID; it does nothing, so the id is read only in OnLoaded.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        #region CreateEvent
        /// <summary>
        /// Order matters: UnitStateFaultData must be set before buildDataList, which reads its unit
        /// type and hands it to every row, and before the subscription is made. Int32.Parse throws
        /// a FormatException if UnitID is not a number.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UnitStateConst.WindowSetting.init( this.GridPanel);

            int unitId = Int32.Parse(UnitID);
            UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);
            DataList = this.buildDataList(unitId);

            // Removing before adding keeps a single subscription when Loaded fires again for the
            // same control; removing a handler that is not attached has no effect.
            UnitStateFaultData.PropertyChanged -= new PropertyChangedEventHandler( this.DataChange );
            UnitStateFaultData.PropertyChanged += new PropertyChangedEventHandler( this.DataChange );

            HeaderTitle = ResourceServiceLib.Properties.Resources.UiUnitStatus_Header_AmpFailure;

            // DataContext is set last, once DataList and HeaderTitle already hold their values.
            NotifyPropertyChanged("DataList");
            DataContext = this;
        }

        //データ変更
        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            // An amplifier error change re-raises Configuration, Status and DetailVisible on every
            // row; Item is left alone because the language has not changed.
            if (e.PropertyName == "AmpErrorStateList")
            {
                //Status更新
                foreach (var data in DataList)
                {
                    data.updateAllProperty();
                }
            }
            // A language change re-reads the localised header and re-raises Item as well, because
            // the item names also come from resources.
            if (e.PropertyName == UnitStateFaultData.PropertyNameLanguage)
            {
                // Header title
                HeaderTitle = ResourceServiceLib.Properties.Resources.UiUnitStatus_Header_AmpFailure;

                //Status更新
                foreach (var data in DataList)
                {
                    data.updateAllProperty( true);
                }
            }
        }
        /// <summary>
        /// Fallback unsubscription for when Unloaded never ran. The empty catch swallows the
        /// NullReferenceException thrown when the control is collected without ever loading; an
        /// exception escaping a finalizer would end the process.
        /// </summary>
        ~UnitStateAmp()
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
        /// One grid row for one amplifier. Its getters compute their text on every read from the
        /// shared UnitStateFaultData, so the grid refreshes only when updateAllProperty or
        /// updateProperty raises a change.
        /// </summary>
        public class DataSource : UnitStateDataSource
        {
            public UnitStateConst.Amp.ItemType ItemType { get; set; }
            public UnitStateFaultData UnitStateFaultData { get; set; }

            /// <summary>
            /// Display name for the amplifier, resolved by UnitStateConst.Amp from ItemType.
            /// </summary>
            public string Item
            {
                get
                {
                    return UnitStateConst.Amp.getString(ItemType);
                }
            }

            /// <summary>
            /// The enum value is passed as an int to find the amplifier's slot in
            /// SettingSv.Amp.Item1. A found slot gives Used when its flag is true and Unused
            /// otherwise. An index of -1 returns an empty string, which is not the Unused text, so
            /// Status still shows Normal for that row when FailureCheck is true.
            /// </summary>
            public string Configuration
            {
                get
                {
                    string result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused;
                    int index = XDocManMant.getAmpSettingIndex((int)ItemType, UnitStateFaultData);
                    if( index != -1)
                    {
                        if (UnitStateFaultData.SettingUnit.SettingSv.Amp.Item1[index])
                        { result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used; }
                    }else
                    {
                        return "";
                    }

                    return result;
                }
            }

            /// <summary>
            /// Starts from Blank when the fault check is off or the amplifier is unused and from
            /// Normal otherwise, then lets an error entry override either. Example: FailureCheck
            /// true, Configuration Used and state none gives Normal; the same with any other state
            /// gives error.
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

                    // Uses a separate status index, not the setting index from Configuration; the
                    // returned value indexes AmpErrorStateList directly.
                    int index = XDocManMant.getAmpStatusIndex((int)ItemType);
                    // Any value other than none shows error, overriding the blank result even
                    // for unused amplifiers.
                    if (UnitStateFaultData.AmpErrorStateList[index] != UnitStateConst.AmpErrorState.none)
                    {
                        result = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                    }


                    // Passes the final text to the base class on every read, so each binding
                    // refresh of Status also reaches UpdateStatusOK.
                    UpdateStatusOK( result);
                    return result;
                }
            }


            /// <summary>
            /// Whether the row's detail link shows is decided by UnitStateConst.Amp from ItemType
            /// alone, not from the fault data.
            /// </summary>
            public System.Windows.Visibility DetailVisible
            {
                get
                {
                    return  UnitStateConst.Amp.getVisibility( this.ItemType);
                }
            }
            /// <summary>
            /// Raises a change for one named property, for callers that need less than
            /// updateAllProperty.
            /// </summary>
            public void updateProperty( string propertyName)
            {
                RaisePropertyChanged( propertyName);
            }
            /// <summary>
            /// Item is re-raised only on a language change; the other three are raised every time,
            /// so Status is read again and UpdateStatusOK runs again.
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
        /// Unloaded is hooked here so that the data subscription is dropped when the control leaves
        /// the tree.
        /// </summary>
        public UnitStateAmp()
        {
            this.InitializeComponent();
            this.Unloaded += new RoutedEventHandler(this.OnUnloaded);
        }

        /// <summary>
        /// UnitStateFaultData is null until OnLoaded runs, hence the check. A new delegate over the
        /// same method and instance compares equal to the one added in OnLoaded, so it removes that
        /// one.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (UnitStateFaultData != null)
            {
                UnitStateFaultData.PropertyChanged -= new PropertyChangedEventHandler(this.DataChange);
            }
        }
        /// <summary>
        /// Row count follows the unit type: eVx3004F has 4 amplifiers, eVx3008F has 3 and eVx3016F
        /// has 2. Any other type gives an empty grid.
        /// </summary>
        private ObservableCollection<DataSource> buildDataList(int unitId)
        {
            // Rows are added in order from amp1 upward, so the grid lists them in that order;
            // every row shares this control's UnitStateFaultData.
            ObservableCollection<DataSource> dataList = new ObservableCollection<DataSource>();
            if (this.UnitStateFaultData.SettingUnit.UnitType == UnitStateConst.eUnitType.eVx3004F)
            {
                dataList.Add(new DataSource() { ItemType = UnitStateConst.Amp.ItemType.amp1, UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource() { ItemType = UnitStateConst.Amp.ItemType.amp2, UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource() { ItemType = UnitStateConst.Amp.ItemType.amp3, UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource() { ItemType = UnitStateConst.Amp.ItemType.amp4, UnitStateFaultData = UnitStateFaultData });
            }
            else if (this.UnitStateFaultData.SettingUnit.UnitType == UnitStateConst.eUnitType.eVx3008F)
            {
                dataList.Add(new DataSource() { ItemType = UnitStateConst.Amp.ItemType.amp1, UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource() { ItemType = UnitStateConst.Amp.ItemType.amp2, UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource() { ItemType = UnitStateConst.Amp.ItemType.amp3, UnitStateFaultData = UnitStateFaultData });
            }
            else if (this.UnitStateFaultData.SettingUnit.UnitType == UnitStateConst.eUnitType.eVx3016F)
            {
                dataList.Add(new DataSource() { ItemType = UnitStateConst.Amp.ItemType.amp1, UnitStateFaultData = UnitStateFaultData });
                dataList.Add(new DataSource() { ItemType = UnitStateConst.Amp.ItemType.amp2, UnitStateFaultData = UnitStateFaultData });
            }
            return dataList;
        }
        /// <summary>
        /// Runs when the mouse button is released and acts on the grid's current selection; it
        /// returns at once if no DataSource row is selected.
        /// </summary>
        private void click_up(object sender, MouseButtonEventArgs e)
        {
            DataSource item = GridPanel.SelectedItem as DataSource;
            if (item == null)
            {
                return;
            }
            string title = ResourceServiceLib.Properties.Resources.ApplicationName;
            Window detailWindow = null;
            // Each amplifier maps to a zero-based AmpId string, amp1 to "0" through amp4 to "3".
            // UnitID comes from the unit settings, not from this control's UnitID property. Any
            // other type leaves detailWindow null, and nothing opens.
            switch (item.ItemType)
            {
                case UnitStateConst.Amp.ItemType.amp1:
                    detailWindow = new Window
                    {
                        Title = title,
                        Content = new UnitStateAmpDetail { UnitID = this.UnitStateFaultData.SettingUnit.UnitId.ToString(), AmpId = "0" }
                    };
                    break;
                case UnitStateConst.Amp.ItemType.amp2:
                    detailWindow = new Window
                    {
                        Title = title,
                        Content = new UnitStateAmpDetail { UnitID = this.UnitStateFaultData.SettingUnit.UnitId.ToString(), AmpId = "1" }
                    };
                    break;
                case UnitStateConst.Amp.ItemType.amp3:
                    detailWindow = new Window
                    {
                        Title = title,
                        Content = new UnitStateAmpDetail { UnitID = this.UnitStateFaultData.SettingUnit.UnitId.ToString(), AmpId = "2" }
                    };
                    break;
                case UnitStateConst.Amp.ItemType.amp4:
                    detailWindow = new Window
                    {
                        Title = title,
                        Content = new UnitStateAmpDetail { UnitID = this.UnitStateFaultData.SettingUnit.UnitId.ToString(), AmpId = "3" }
                    };
                    break;
                default:
                    break;
            }
            // The shared one-column short-height layout is applied before the window is shown.
            if( detailWindow != null)
            {
                UnitStateLayoutUtil.setCommonWindow(UnitStateLayoutUtil.eLayoutType.oneColumnShortHeight, detailWindow);
                this.show( detailWindow);
            }
        }
        /// <summary>
        /// The detail window opened most recently; closing_Window reads it and then clears it.
        /// </summary>
        private Window _showWindow;
        /// <summary>
        /// Makes the window that hosts this control the owner, so the detail window stays above it.
        /// It then hooks Closing and calls Show, which returns at once, unlike ShowDialog.
        /// </summary>
        private void show(Window w)
        {
            if (w != null)
            {
                this._showWindow = w;
                var win = Window.GetWindow(this);

                w.Owner = win;
                w.Closing += new CancelEventHandler(this.closing_Window);
                w.Show();
            }
        }

        /// <summary>
        /// Sets the owner's IsEnabled back to true and detaches this handler so it runs once per
        /// window. It then forgets the window.
        /// </summary>
        private void closing_Window(object sender, CancelEventArgs e)
        {
            if( this._showWindow != null)
            {
                this._showWindow.Owner.IsEnabled = true;
                this._showWindow.Closing -= new CancelEventHandler( this.closing_Window);
                this._showWindow = null;
            }
        }

    }
}
