/*
 * Shows a WPF grid of RM entries for one unit, each row giving the entry's configuration and fault
 * status, and opens a detail window when a row is clicked. On load it parses the UnitID dependency
 * property and fetches that unit's shared fault data from UnitStateDataManager. It then builds the
 * row list and subscribes to the fault data's PropertyChanged event. When the RM error list or the
 * language changes, every row re-raises its bound properties so the grid reads fresh values. The
 * subscription is removed on unload and again in the finalizer, and the open detail window is
 * tracked until it closes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static MelraRel.XDocMan;
using static MelraRel.UnitStateConst.Rm;

namespace MelraRel
{
    /// <summary>
    /// UnitStateRm.xaml の相互作用ロジック
    /// </summary>
    public partial class UnitStateRm : UserControl, INotifyPropertyChanged
    {
        private string _headerTitle;

        /// <summary>
        /// Holds the detail window opened by show until closing_Window clears it.
        /// </summary>
        private Window _showWindow;

        /// <summary>
        /// The default "-1" parses as -1 in OnLoaded. The change callback is empty, so setting
        /// UnitID after load does not rebuild the rows.
        /// </summary>
        public static readonly DependencyProperty unitID_ = DependencyProperty.Register("UnitID", typeof(string), typeof(UnitStateRm), new FrameworkPropertyMetadata("-1", OnPropertyChanged));

        public string UnitID
        {
            get
            {
                return (string)GetValue(unitID_);
            }
            set
            {
                SetValue(unitID_, value);
            }
        }

        public string HeaderTitle
        {
            get { return _headerTitle; }
            set
            {
                _headerTitle = value;
                NotifyPropertyChanged("HeaderTitle");
            }
        }
        protected void NotifyPropertyChanged(string propertyName = null)
        {
            if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public UnitStateFaultData UnitStateFaultData { get; set; }
        public ObservableCollection<DataSource> DataList { get; set; }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UnitStateConst.WindowSetting.init(GridPanel);
            // int.Parse throws FormatException when UnitID is not a whole number, and then nothing
            // below runs.
            var unitId = int.Parse(UnitID);
            UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);
            DataList = buildDataList(unitId);

            // Removing the handler before adding it leaves exactly one subscription when the
            // control is loaded again after an unload, so DataChange runs once per change.
            UnitStateFaultData.PropertyChanged -= DataChange;
            UnitStateFaultData.PropertyChanged += DataChange;

            HeaderTitle = ResourceServiceLib.Properties.Resources.UiUnitStatus_Header_RmFailure;

            // DataList is a plain auto-property, so its new value is announced by hand.
            // DataContext is set last so the bindings first read the filled list.
            NotifyPropertyChanged("DataList");
            DataContext = this;
        }

        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            // An error-state change cannot alter the item names, so Item is not raised here.
            if(e.PropertyName == "RmErrorStateList")
            {
                foreach (DataSource d in DataList)
                {
                    d.updateAllProperty();
                }
            }
            // A language change makes every resource string differ, so the header and each row's
            // item text are re-read as well.
            if(e.PropertyName == UnitStateFaultData.PropertyNameLanguage)
            {
                HeaderTitle = ResourceServiceLib.Properties.Resources.UiUnitStatus_Header_RmFailure;

                foreach (DataSource d in DataList)
                {
                    d.updateAllProperty(isLanguage:true);
                }
            }
        }

        /// <summary>
        /// The empty catch absorbs any exception from the removal, for example when
        /// UnitStateFaultData is still null because the control never loaded.
        /// </summary>
        ~UnitStateRm()
        {
            try
            {
                UnitStateFaultData.PropertyChanged -= DataChange;

            }
            catch (Exception) { }
        }

        public UnitStateRm()
        {
            InitializeComponent();
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // UnitStateFaultData stays null if OnLoaded never ran.
            if (UnitStateFaultData != null) UnitStateFaultData.PropertyChanged -= DataChange;
        }

        private ObservableCollection<DataSource> buildDataList(int unitId)
        {
            var list = new ObservableCollection<DataSource>();
            // The RM count picks the rows. A count of 8 gives rm1 to rm8 and a count of 2 gives
            // rm1 and rm2. Any other count returns an empty list, which leaves the grid empty.
            var rmCount = UnitStateFaultData.SettingUnit.RmTypeList.Count();
            if (rmCount == 8)
            {
                list.Add(new DataSource() { ItemType = UnitStateConst.Rm.ItemType.rm1, UnitStateFaultData = UnitStateFaultData });
                list.Add(new DataSource() { ItemType = UnitStateConst.Rm.ItemType.rm2, UnitStateFaultData = UnitStateFaultData });
                list.Add(new DataSource() { ItemType = UnitStateConst.Rm.ItemType.rm3, UnitStateFaultData = UnitStateFaultData });
                list.Add(new DataSource() { ItemType = UnitStateConst.Rm.ItemType.rm4, UnitStateFaultData = UnitStateFaultData });
                list.Add(new DataSource() { ItemType = UnitStateConst.Rm.ItemType.rm5, UnitStateFaultData = UnitStateFaultData });
                list.Add(new DataSource() { ItemType = UnitStateConst.Rm.ItemType.rm6, UnitStateFaultData = UnitStateFaultData });
                list.Add(new DataSource() { ItemType = UnitStateConst.Rm.ItemType.rm7, UnitStateFaultData = UnitStateFaultData });
                list.Add(new DataSource() { ItemType = UnitStateConst.Rm.ItemType.rm8, UnitStateFaultData = UnitStateFaultData });
            }
            else if (rmCount == 2)
            {
                list.Add(new DataSource() { ItemType = UnitStateConst.Rm.ItemType.rm1, UnitStateFaultData = UnitStateFaultData });
                list.Add(new DataSource() { ItemType = UnitStateConst.Rm.ItemType.rm2, UnitStateFaultData = UnitStateFaultData });
            }

            return list;
        }

        /// <summary>
        /// Row model for one RM entry. Every getter recomputes from the shared UnitStateFaultData
        /// on each read, so raising PropertyChanged is enough to refresh the row.
        /// </summary>
        public class DataSource : UnitStateDataSource
        {
            public ItemType ItemType { get; set; }
            public UnitStateFaultData UnitStateFaultData { get; set; }
            public string Item
            {
                get
                {
                    return getString(ItemType);
                }
            }
            public string Configuration
            {
                get
                {
                    // Starts as the "unused" text and changes to "used" only when the slot's flag
                    // is set. For example, rm3 maps to index 2, and if Item1[2] is true the result
                    // is the "used" text.
                    string r = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused;
                    var index = getIndex(ItemType);
                    if (index != -1)
                    {
                        if (UnitStateFaultData.SettingUnit.SettingSv.Rm.Item1[index])
                        {
                            r = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used;
                        }
                    }
                    return r;
                }
            }
            public string Status
            {
                get
                {
                    // Without a failure check the status stays blank. With a failure check, a used
                    // slot shows normal. The status is decided by comparing the Configuration text
                    // with the "unused" resource string, not a flag.
                    var r = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Blank;
                    if (UnitStateFaultData.FailureCheck == true)
                    {
                        if (Configuration != ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused)
                        {
                            r = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Normal;
                        }
                    }

                    var index = getIndex(ItemType);
                    // A nonzero error entry overrides the result above, whatever the
                    // configuration. For example, rm2 with RmErrorStateList[1] = 3 shows the error
                    // text even when the slot is unused.
                    if (UnitStateFaultData.RmErrorStateList[index] != 0)
                    {
                        r = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                    }
                    // The final status text is handed to the base class before it is returned.
                    UpdateStatusOK(r);
                    return r;
                }
            }
            public Visibility DetailVisible
            {
                get
                {
                    return getVisibility(ItemType);
                }
            }

            public void updateProperty(string propertyName)
            {
                RaisePropertyChanged(propertyName);
            }
            /// <summary>
            /// isLanguage adds Item. Configuration, Status and DetailVisible are raised in every
            /// case.
            /// </summary>
            public void updateAllProperty(bool isLanguage = false)
            {
                if (isLanguage)
                {
                    RaisePropertyChanged(nameof(Item));
                }
                RaisePropertyChanged(nameof(Configuration));
                RaisePropertyChanged(nameof(Status));
                RaisePropertyChanged(nameof(DetailVisible));
            }
        }

        /// <summary>
        /// Converts rm1 to rm8 into zero-based slot indexes 0 to 7. Any other value returns -1,
        /// which callers treat as "no slot".
        /// </summary>
        private static int getIndex(ItemType type)
        {
            var index = -1;
            switch (type)
            {
                case ItemType.rm1:
                    index = 0;
                    break;
                case ItemType.rm2:
                    index = 1;
                    break;
                case ItemType.rm3:
                    index = 2;
                    break;
                case ItemType.rm4:
                    index = 3;
                    break;
                case ItemType.rm5:
                    index = 4;
                    break;
                case ItemType.rm6:
                    index = 5;
                    break;
                case ItemType.rm7:
                    index = 6;
                    break;
                case ItemType.rm8:
                    index = 7;
                    break;
            }
            return index;
        }

        void click_up(object sender, MouseButtonEventArgs e)
        {
            // The grid selects the row on mouse down, so by mouse up SelectedItem is the clicked
            // row, or null when no row is selected.
            var data = GridPanel.SelectedItem as DataSource;
            if (data == null) return;
            var t = ResourceServiceLib.Properties.Resources.ApplicationName;
            var index = getIndex(data.ItemType);

            if (index != -1)
            {
                // The detail view gets the unit id from the settings and the zero-based slot as
                // text. For example, clicking the rm4 row gives RmId "3".
                var w = new Window() { Title = t, Content = new UnitStateRmDetail() { UnitID = UnitStateFaultData.SettingUnit.UnitId.ToString(), RmId = index.ToString() } };
                UnitStateLayoutUtil.setCommonWindow(UnitStateLayoutUtil.eLayoutType.oneColumn, w);
                show(w);
            }
        }

        /// <summary>
        /// The detail window is owned by the window that hosts this control and is shown
        /// modelessly, so this control stays usable. The window is remembered so its Closing
        /// handler can find it.
        /// </summary>
        private void show(Window w)
        {
            if (w != null)
            {
                _showWindow = w;
                Window parentWin = Window.GetWindow(this);
                w.Owner = parentWin;

                w.Closing += closing_Window;
                w.Show();
            }
        }

        /// <summary>
        /// On closing, the handler sets the owner's IsEnabled to true, unhooks itself and clears
        /// the reference, so a later show starts clean.
        /// </summary>
        private void closing_Window(object sender, CancelEventArgs e)
        {
            if (_showWindow != null)
            {
                _showWindow.Owner.IsEnabled = true;
                _showWindow.Closing -= closing_Window;
                _showWindow = null;
            }
        }
    }
}
