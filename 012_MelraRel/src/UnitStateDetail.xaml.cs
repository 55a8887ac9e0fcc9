/*
 * Shows one unit's fault summary as a grid with one row per unit item type, and opens a per-item
 * detail window when a row is clicked. When the control loads, it fetches the unit's shared fault
 * data from UnitStateDataManager using the UnitID property and builds the row list from it. It
 * then listens for property changes on that data and has only the matching row re-raise its
 * Configuration and Status. Every row reads the same UnitStateFaultData object, so the grid always
 * shows the current values; this class only decides when the bindings should read them again.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelraRel
{
    /// <summary>
    /// UnitStateDetail.xaml の相互作用ロジック
    /// </summary>
    
    public partial class UnitStateDetail : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// One grid row. Item, Configuration, Status and DetailVisible are computed again on every
        /// read from ItemType and the shared fault data, so the row stores no results and only
        /// needs a change notification to refresh.
        /// </summary>
        public class DataSource : UnitStateDataSource
        {
            /// <summary>
            /// The same object the owning control holds; buildDataList gives this reference to
            /// every row.
            /// </summary>
            public UnitStateFaultData UnitStateFaultData { get; set; }
            /// <summary>
            /// Picks the branch that every computed property below takes, so it must be set before
            /// any binding reads the row.
            /// </summary>
            public UnitStateConst.Detail.ItemType ItemType { get; set; }
            public UnitStateConst.StatusType StatusType { get; set; }
           
            /// <summary>
            /// Looked up again on each read, so raising a change for Item after a language switch
            /// returns the text in the new language.
            /// </summary>
            public String Item
            {
                get
                {
                    return UnitStateConst.Detail.getString(ItemType);
                }
            }

            /// <summary>
            /// Reports whether the unit's settings use this item at all, as the localized Used or
            /// Unused text.
            /// </summary>
            public String Configuration
            {
                get
                {
                    // Any item type without a case below, and any type whose checks all fail,
                    // stays Unused.
                    string configuration= ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused;

                    switch (ItemType)
                    {
                        // The system item counts as used no matter what the settings say.
                        case UnitStateConst.Detail.ItemType.system:
                            configuration= ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used;
                            break;
                        case UnitStateConst.Detail.ItemType.controlInput:
                            // Checks the first 20 control input flags and stops at the first true
                            // one; for example, if only CIn.Item1[3] is true, the loop sets Used
                            // on its fourth pass.
                            for (int i = 0; i < 20; i++)
                            {
                                if (UnitStateFaultData.SettingUnit.SettingSv.CIn.Item1[i])
                                {
                                    configuration = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used;
                                    // This break leaves only the for loop; the switch is exited by
                                    // the break after the loop.
                                    break;
                                }
                            }
                            break;
                        case UnitStateConst.Detail.ItemType.externalInput:
                            // Either of the two named flags makes the item Used.
                            if (UnitStateFaultData.SettingUnit.SettingSv["ExtentionInput1"]
                                || UnitStateFaultData.SettingUnit.SettingSv["ExtentionInput2"])
                            {
                                configuration = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used;

                            }
                            break;
                        case UnitStateConst.Detail.ItemType.stbInput:
                            if (UnitStateFaultData.SettingUnit.SettingSv["StandbyInput"])
                                configuration = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used;
                            break;
                        case UnitStateConst.Detail.ItemType.ds:
                            if (UnitStateFaultData.SettingUnit.SettingSv["DS-LINK"])
                                configuration = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used;
                            break;
                        case UnitStateConst.Detail.ItemType.amp:
                            // Same first-true scan as control input, here over 5 amp flags.
                            for (int i = 0; i < 5; i++)
                            {
                                if (UnitStateFaultData.SettingUnit.SettingSv.Amp.Item1[i])
                                {
                                    configuration = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used;
                                    break;
                                }
                            }
                            break;
                        case UnitStateConst.Detail.ItemType.svAmp:
                            if (UnitStateFaultData.SettingUnit.SettingSv.IsDetectEnable)
                                configuration = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used;
                            break;
                        case UnitStateConst.Detail.ItemType.sp:
                            // Same scan over 16 sp flags.
                            for (int i = 0; i < 16; i++)
                            {
                                if (UnitStateFaultData.SettingUnit.SettingSv.Sp.Item1[i])
                                {
                                    configuration = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used;
                                    break;
                                }
                            }
                            break;
                        case UnitStateConst.Detail.ItemType.rm:
                            // Same scan over 8 rm flags.
                            for (int i = 0; i < 8; i++)
                            {
                                if (UnitStateFaultData.SettingUnit.SettingSv.Rm.Item1[i])
                                {
                                    configuration = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used;
                                    break;
                                }
                            }
                            break;
                        case UnitStateConst.Detail.ItemType.im:
                            // Both bounds are inclusive, so the scan covers ImRangeEnd −
                            // ImRangeStart + 1 flags.
                            for (int i = AppConst.ImRangeStart; i <= AppConst.ImRangeEnd; i++)
                            {
                                if (UnitStateFaultData.SettingUnit.SettingSv.Im.Item1[i])
                                {
                                    configuration = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used;
                                    break;
                                }
                            }
                            break;
                    }

                    return configuration;
                }
            }
            /// <summary>
            /// Picks a baseline from the failure-check flag, then replaces it with the error text
            /// if this item's error state is set.
            /// </summary>
            public String Status
            {
                get
                {
                    string status;
                    
                    // The baseline is Normal only when the failure check is on and the item is
                    // used; otherwise it is Blank. Because this reads Configuration, Status
                    // depends on the settings as well as the error state.
                    if (UnitStateFaultData.FailureCheck == true && Configuration != ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused)
                    {
                        status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Normal;
                    }
                    else
                    {
                        status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Blank;
                    }
                    
                    switch (ItemType)
                    {
                        case UnitStateConst.Detail.ItemType.system:
                            // Any system, chime or syllable error marks the row as an error. A
                            // null chime or syllable list counts as no error, because `?.Any() !=
                            // true` is true for both null and false.
                            if (UnitStateFaultData.SystemErrorState == UnitStateConst.SystemErrorState.none &&
                                UnitStateFaultData.ChimeErrorStateList?.Any() != true &&
                                UnitStateFaultData.SyllableErrorStateList?.Any() != true)
                                break;
                            else
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            break;
                        case UnitStateConst.Detail.ItemType.controlInput:
                            // Any nonzero entry in the list is an error; an empty list keeps the
                            // baseline. The error text replaces the baseline even when the item is
                            // Unused.
                            if (UnitStateFaultData.ControlInputErrorStateList.Any(state => state != 0))
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            break;
                        case UnitStateConst.Detail.ItemType.externalInput:
                            if (UnitStateFaultData.ExternalInputErrorStateList.Any(state => state != 0))
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            break;
                        case UnitStateConst.Detail.ItemType.stbInput:
                            // The single-value error states compare against their own none member
                            // instead of scanning a list.
                            if (UnitStateFaultData.StbInputErrorState != UnitStateConst.StbInputErrorState.none)
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            break;
                        case UnitStateConst.Detail.ItemType.ds:
                            if (UnitStateFaultData.DsErrorState != UnitStateConst.DsErrorState.none)
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            break;
                        case UnitStateConst.Detail.ItemType.amp:
                            if (UnitStateFaultData.AmpErrorStateList.Any(state => state != 0))
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            break;
                        case UnitStateConst.Detail.ItemType.svAmp:
                            if (UnitStateFaultData.SvAmpErrorState != UnitStateConst.SvAmpErrorState.none)
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            break;
                        case UnitStateConst.Detail.ItemType.sp:
                            if (UnitStateFaultData.SpErrorStateList.Any(state => state != 0))
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            break;
                        case UnitStateConst.Detail.ItemType.rm:
                            if (UnitStateFaultData.RmErrorStateList.Any(state => state != 0))
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            break;
                        case UnitStateConst.Detail.ItemType.im:
                            if (UnitStateFaultData.ImErrorStateList.Any(state => state != 0))
                                status = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error;
                            break;
                    }
                    // Runs on every read of Status, so the base class is told about each result
                    // the binding fetches.
                    UpdateStatusOK(status);
                    return status;
                }
            }

            /// <summary>
            /// Rows for stbInput and svAmp hide their detail part; Hidden keeps the layout space,
            /// unlike Collapsed. click_up also opens no window for these two types.
            /// </summary>
            public Visibility DetailVisible
            {
                get
                {
                    Visibility visibility = Visibility.Visible;
                    switch (ItemType)
                    {
                        case UnitStateConst.Detail.ItemType.stbInput:
                        case UnitStateConst.Detail.ItemType.svAmp:
                            visibility = Visibility.Hidden;
                            break;
                    }

                    return visibility;
                }
            }

            /// <summary>
            /// Public entry point so the control can raise a row's change notification through the
            /// base class's RaisePropertyChanged.
            /// </summary>
            public void updateProperty(string propertyName)
            {
                this.RaisePropertyChanged(propertyName);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// A null name, the default, tells WPF bindings that every property of the control has
        /// changed.
        /// </summary>
        protected void NotifyPropertyChanged(String propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The key for the control's unit, given as a string in XAML. It defaults to "-1" and is
        /// parsed only in OnLoaded, so a change after loading does not rebuild the rows.
        /// </summary>
        public static readonly DependencyProperty unitID_ =
           DependencyProperty.Register("UnitID", typeof(string), typeof(UnitStateDetail), new FrameworkPropertyMetadata("-1", new PropertyChangedCallback(OnPropertyChanged)));
        public string UnitID
        {
            get { return (string)GetValue(unitID_); }
            set { SetValue(unitID_, value); }
        }

        private string _headerTitle;

        /// <summary>
        /// A plain CLR property with its own notification, so bindings on the header update when
        /// DataChange sets it again after a language change.
        /// </summary>
        public string HeaderTitle
        {
            get
            {
                return this._headerTitle;

            }
            set
            {
                _headerTitle= value;
                NotifyPropertyChanged(nameof(HeaderTitle));
            }
        }

        /// <summary>
        /// Set in OnLoaded from the data manager; it stays null until the control first loads.
        /// </summary>
        public UnitStateFaultData UnitStateFaultData { get; set; }
        /// <summary>
        /// Replaced as a whole on every load, which is why OnLoaded raises DataList by hand.
        /// </summary>
        public ObservableCollection<DataSource> DataList { get; set; }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Can run more than once, since WPF raises Loaded again when the control is reattached.
        /// Each run therefore replaces the data and the rows.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UnitStateConst.WindowSetting.init(GridPanel);

            // Int32.Parse throws FormatException on non-numeric text, so UnitID must be a number
            // string by load time; the default gives unit -1.
            int unitID = Int32.Parse(this.UnitID);

            // Detaches from the previous data object first, so a repeated Loaded leaves no second
            // handler on it.
            if (this.UnitStateFaultData != null)
                this.UnitStateFaultData.PropertyChanged -= new PropertyChangedEventHandler(DataChange);
            this.UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitID);
            // buildDataList reads this.UnitStateFaultData, so the assignment above has to come
            // first; the handler is attached only after the new rows exist for DataChange to
            // search.
            DataList = buildDataList(unitID);
            this.UnitStateFaultData.PropertyChanged += new PropertyChangedEventHandler(DataChange);

            HeaderTitle = ResourceServiceLib.Properties.Resources.UiUnitStatus_Header_UnitFailure;

            // Setting DataContext to the control itself makes the grid's bindings resolve DataList
            // and HeaderTitle on this instance.
            this.NotifyPropertyChanged("DataList");
            this.DataContext = this;
        }

        /// <summary>
        /// A last attempt to detach from the shared data. The empty catch swallows the
        /// NullReferenceException thrown when the control never loaded and UnitStateFaultData is
        /// still null.
        /// </summary>
        ~UnitStateDetail()
        {
            try
            { 
                UnitStateFaultData.PropertyChanged -= new PropertyChangedEventHandler(DataChange);
            }
            catch(Exception) { }
        }

        /// <summary>
        /// Adds one row for each value of the item type enum, in the enum's declared order, except
        /// the types skipped below.
        /// </summary>
        ObservableCollection<DataSource> buildDataList(int unitId)
        {
            ObservableCollection<DataSource> dataList = new ObservableCollection<DataSource>();

            foreach (var item in Enum.GetValues(typeof(UnitStateConst.Detail.ItemType)))
            {
                // VX-3004F units get no external input row.
                if (((UnitStateConst.Detail.ItemType)item) == UnitStateConst.Detail.ItemType.externalInput
                    && UnitStateFaultData.SettingUnit.UnitType == UnitStateConst.eUnitType.eVx3004F)
                    continue;

                // amp, rm and im never get a row, whatever the unit type.
                switch ((UnitStateConst.Detail.ItemType)item)
                {
                    case UnitStateConst.Detail.ItemType.amp:
                    case UnitStateConst.Detail.ItemType.rm:
                    case UnitStateConst.Detail.ItemType.im:
                        continue;
                }

                DataSource data = new DataSource
                {
                    UnitStateFaultData = this.UnitStateFaultData,
                    ItemType = (UnitStateConst.Detail.ItemType)item,
                };
                dataList.Add(data);

                // Raises both computed properties right after the row is added, so Configuration
                // and Status are read from the current fault data.
                data.updateProperty(nameof(data.Configuration));
                data.updateProperty(nameof(data.Status));
            }

            return dataList;
        }

        /// <summary>
        /// Detaching on Unloaded keeps the shared data object from calling into this control after
        /// it leaves the visual tree.
        /// </summary>
        public UnitStateDetail()
        {
            InitializeComponent();
            this.Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Pairs with the subscription in OnLoaded; the null check covers a control that is
        /// unloaded without ever having loaded.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (this.UnitStateFaultData != null)
                this.UnitStateFaultData.PropertyChanged -= new PropertyChangedEventHandler(DataChange);
        }

        /// <summary>
        /// Maps the changed property name on the fault data to the single item type whose row
        /// depends on it. Only that row is refreshed, not the whole grid.
        /// </summary>
        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            UnitStateConst.Detail.ItemType? itemtype = null;

            if (e.PropertyName == nameof(this.UnitStateFaultData.SystemErrorState)//システム機能
                || e.PropertyName == nameof(this.UnitStateFaultData.ChimeErrorStateList)
                || e.PropertyName == nameof(this.UnitStateFaultData.SyllableErrorStateList))
                itemtype = UnitStateConst.Detail.ItemType.system;
            else if (e.PropertyName == nameof(this.UnitStateFaultData.ControlInputErrorStateList))//入力制御基板
                itemtype = UnitStateConst.Detail.ItemType.controlInput;
            else if (e.PropertyName == nameof(this.UnitStateFaultData.ExternalInputErrorStateList))
                itemtype = UnitStateConst.Detail.ItemType.externalInput;
            else if (e.PropertyName == nameof(this.UnitStateFaultData.StbInputErrorState))
                itemtype = UnitStateConst.Detail.ItemType.stbInput;
            else if (e.PropertyName == nameof(this.UnitStateFaultData.DsErrorState))
                itemtype = UnitStateConst.Detail.ItemType.ds;
            else if (e.PropertyName == nameof(this.UnitStateFaultData.AmpErrorStateList))
            { }
            else if (e.PropertyName == nameof(this.UnitStateFaultData.SvAmpErrorState))
                itemtype = UnitStateConst.Detail.ItemType.svAmp;
            else if (e.PropertyName == nameof(this.UnitStateFaultData.SpErrorStateList))
                itemtype = UnitStateConst.Detail.ItemType.sp;
            else if (e.PropertyName == nameof(this.UnitStateFaultData.RmErrorStateList)
                     || e.PropertyName == nameof(this.UnitStateFaultData.SettingUnit.RmTypeList)
                     || e.PropertyName == nameof(this.UnitStateFaultData.RmExtCntCurrentList)
                     || e.PropertyName == nameof(this.UnitStateFaultData.RmTypeCurrentList)
                     || e.PropertyName == nameof(this.UnitStateFaultData.RmExtCntCurrentList))
                itemtype = UnitStateConst.Detail.ItemType.rm;
            else if (e.PropertyName == nameof(this.UnitStateFaultData.ImErrorStateList)
                     || e.PropertyName == nameof(this.UnitStateFaultData.SettingUnit.IsolatorTypeList)
                     || e.PropertyName == nameof(this.UnitStateFaultData.ImTypeCurrentList)
                     || e.PropertyName == nameof(this.UnitStateFaultData.ImExtCntCurrentList))
                itemtype = UnitStateConst.Detail.ItemType.im;
            else if (e.PropertyName == UnitStateFaultData.PropertyNameLanguage)
            {
                // A language change refreshes the header and the text of every row. It leaves
                // itemtype null, so the method returns right after this loop.
                HeaderTitle = ResourceServiceLib.Properties.Resources.UiUnitStatus_Header_UnitFailure;
                foreach (var data in this.DataList)
                {
                    data.updateProperty(nameof(data.Item));
                    data.updateProperty(nameof(data.Configuration));
                    data.updateProperty(nameof(data.Status));
                }
            }
            
            // Names not listed above end up here too and cause no update.
            if (itemtype == null)
                return;

            // Only the first row with a matching ItemType is refreshed. A type with no row in
            // DataList, such as one skipped by buildDataList, passes through the loop without
            // effect.
            foreach (var data in this.DataList)
            {
                if (itemtype == data.ItemType)
                {
                    data.updateProperty(nameof(data.Configuration));
                    data.updateProperty(nameof(data.Status));

                    return;
                }
            }
        }

        /// <summary>
        /// Opens the detail window for the grid's selected row on mouse up; the handler does
        /// nothing if no row is selected.
        /// </summary>
        private void click_up(object sender, MouseButtonEventArgs e)
        {
            DataSource data = GridPanel.SelectedItem as DataSource;
            if (data == null)
                return;

            String title = ResourceServiceLib.Properties.Resources.ApplicationName;
            Window w = null;
            // Each case builds a window holding the matching detail control, given the unit id as
            // a string, and applies one of the shared layouts. Types without a case leave w null.
            switch (data.ItemType)
            {
                case UnitStateConst.Detail.ItemType.system:
                    w = new Window
                    {
                        Title = title,
                        Content = new UnitStateSystem { UnitID = this.UnitStateFaultData.SettingUnit.UnitId.ToString() }
                    };
                    UnitStateLayoutUtil.setCommonWindow(UnitStateLayoutUtil.eLayoutType.twoColumnShort, w);
                    break;

                case UnitStateConst.Detail.ItemType.controlInput:
                    w = new Window
                    {
                        Title = title,
                        Content = new UnitStateControlInput { UnitID = this.UnitStateFaultData.SettingUnit.UnitId.ToString() }
                    };
                    UnitStateLayoutUtil.setCommonWindow(UnitStateLayoutUtil.eLayoutType.twoColumnLong, w);
                    break;

                case UnitStateConst.Detail.ItemType.externalInput:
                    w = new Window
                    {
                        Title = title,
                        Content = new UnitStateExternalInput { UnitID = this.UnitStateFaultData.SettingUnit.UnitId.ToString() }
                    };
                    UnitStateLayoutUtil.setCommonWindow(UnitStateLayoutUtil.eLayoutType.oneColumnShortHeight, w);
                    break;

                case UnitStateConst.Detail.ItemType.ds:
                    w = new Window
                    {
                        Title = title,
                        Content = new UnitStateDs { UnitID = this.UnitStateFaultData.SettingUnit.UnitId.ToString() }
                    };
                    UnitStateLayoutUtil.setCommonWindow(UnitStateLayoutUtil.eLayoutType.oneColumnShortHeight, w);
                    break;

                case UnitStateConst.Detail.ItemType.sp:
                    w = new Window
                    {
                        Title = title,
                        Content = new UnitStateSp { UnitID = this.UnitStateFaultData.SettingUnit.UnitId.ToString() }
                    };
                    UnitStateLayoutUtil.setCommonWindow(UnitStateLayoutUtil.eLayoutType.twoColumnLong, w);
                    break;


            }

            // show ignores a null window, so clicking a row without a detail view does nothing.
            show(w);
        }

        /// <summary>
        /// Holds only the most recently shown window; opening another replaces the reference.
        /// </summary>
        private Window _showWindow;
        /// <summary>
        /// The window is non-modal and owned by the window containing this control, so it stays
        /// above its owner and closes with it.
        /// </summary>
        private void show(Window w)
        {
            if (w != null)
            {
                _showWindow = w;

                w.Owner = Window.GetWindow(this);
                // The Closing handler is attached here and removed in closing_Window.
                w.Closing += new System.ComponentModel.CancelEventHandler(closing_Window);
                w.Show();
            }
        }

        /// <summary>
        /// Re-enables the owner window, detaches this handler and clears the stored reference. It
        /// acts on _showWindow, not on the sender.
        /// </summary>
        private void closing_Window(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_showWindow != null)
            {
                _showWindow.Owner.IsEnabled = true;
                _showWindow.Closing -= new System.ComponentModel.CancelEventHandler(closing_Window);
                _showWindow = null;
            }
        }
    }
}
