/*
 * Shows a status table of eighteen control inputs for one unit. Each row reports the input's
 * label, whether it is used and its status. When the control loads, it parses UnitID and fetches
 * that unit's UnitStateFaultData from UnitStateDataManager.Instance. It then builds one DataSource
 * per input, each holding that same data object, and becomes its own DataContext. The control
 * listens to PropertyChanged on the fault data and tells every row to raise change notifications
 * again. It does this when the error list changes or the language changes. Unloaded and the
 * finalizer detach that listener.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using MelraRel.UtlPage;

using ResourceServiceLib.Properties;

using static MelraRel.UnitStateConst;

namespace MelraRel
{
    public partial class UnitStateControlInput : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The unit number arrives as text, with a default of "-1", and is parsed with int.Parse. A
        /// value that is not an integer makes OnLoaded or the language refresh throw
        /// FormatException.
        /// </summary>
        public string UnitID { get => (string)GetValue(unitID_); set => SetValue(unitID_, value); }
        /// <summary>
        /// The registered callback has an empty body, so setting UnitID after the control has
        /// loaded rebuilds nothing. The new value is only used on the next Loaded event or language
        /// change.
        /// </summary>
        public static readonly DependencyProperty unitID_ = DependencyProperty.Register("UnitID", typeof(string), typeof(UnitStateControlInput),
            new FrameworkPropertyMetadata("-1", new PropertyChangedCallback(OnPropertyChanged)));
        private string _headerTitle;
        /// <summary>
        /// Backs the breadcrumb text bound in XAML. The setter raises PropertyChanged on every
        /// assignment, even when the text is unchanged.
        /// </summary>
        public string HeaderTitle
        {
            get { return _headerTitle; }
            set
            {
                _headerTitle = value;
                NotifyPropertyChanged("HeaderTitle");
            }
        }

        /// <summary>
        /// The delegate is copied to a local first. An unsubscribe between the null check and the
        /// call then cannot leave a null handler.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName = null)
        {

            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assigned only in OnLoaded and null until then. Every DataSource row receives this same
        /// reference, so rows see fault changes without being rebuilt.
        /// </summary>
        public UnitStateFaultData UnitStateFaultData { get; set; }

        /// <summary>
        /// This is an auto-property with no change notification of its own. OnLoaded therefore
        /// raises "DataList" by hand after replacing it.
        /// </summary>
        public ObservableCollection<DataSource> DataList { get; set; }

        /// <summary>
        /// Intentionally empty. Nothing reacts to UnitID changes here.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            WindowSetting.init(GridPanel);

            // Parses UnitID into an integer. With the default "-1" the value -1 is passed to the
            // manager.
            int unitId = int.Parse(UnitID);
            this.UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);
            // Must run after UnitStateFaultData is assigned. buildDataList copies the current
            // reference into every row, so reversing these two lines would give every row a null
            // data object and make its getters throw.
            DataList = buildDataList(unitId);

            // This is a plain +=. If Loaded fires again without an Unloaded in between, DataChange
            // is attached once more and each fault change refreshes the rows once per attachment.
            this.UnitStateFaultData.PropertyChanged += DataChange;

            // Builds the breadcrumb as unit name, then the state label, then the control-input
            // label. All three are joined with " > ", and the two labels come from the current
            // resource culture.
            this.HeaderTitle = this.UnitStateFaultData.SettingUnit.UnitName + " > " + ResourceServiceLib.Properties.Resources.UiFailureSim_State + " > " + ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_controlInput;
            // Raised before DataContext is set. Bindings pick up the new list either from this
            // event or when the context is assigned.
            this.NotifyPropertyChanged("DataList");
            // Bindings in XAML resolve HeaderTitle and DataList against this control.
            this.DataContext = this;
        }

        // --------------- 変更監視 ------------------
        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            // Only the error list and language events matter here. Any other property name on the
            // fault data is ignored.
            if (e.PropertyName == "ControlInputErrorStateList")
            {
                foreach (DataSource data in DataList)
                {
                    data.updateAllProperty();
                }
            }
            // On a language change the header is rebuilt from the new resource strings. Each row
            // also re-raises Item, because its label text comes from ControlInput.getString in the
            // current language.
            if (e.PropertyName == UnitStateFaultData.PropertyNameLanguage)
            {
                int unitId = int.Parse(UnitID);
                this.HeaderTitle = this.UnitStateFaultData.SettingUnit.UnitName + " > " + ResourceServiceLib.Properties.Resources.UiFailureSim_State + " > " + ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_controlInput;

                foreach (DataSource data in DataList)
                {
                    data.updateAllProperty(true);
                }
            }
        }
        /// <summary>
        /// If OnLoaded never ran, UnitStateFaultData is null here. The empty catch swallows the
        /// resulting exception, so finalization cannot throw.
        /// </summary>
        ~UnitStateControlInput()
        {
            try
            {
                this.UnitStateFaultData.PropertyChanged -= DataChange;
            }
            catch (Exception) { }
        }

        // --------------- リストデータ構築 ------------------

        public UnitStateControlInput()
        {
            InitializeComponent();
            // Detaching on Unloaded stops the fault data object from calling back into a control
            // that is no longer shown. The null check covers a control that was unloaded before it
            // ever loaded.
            this.Unloaded += (s, e) =>
            {
                if (this.UnitStateFaultData != null)
                {
                    this.UnitStateFaultData.PropertyChanged -= DataChange;
                }
            };
        }

        /// <summary>
        /// Returns rows for controlIn1 through controlIn18 in that order. Each row gets the
        /// control's current UnitStateFaultData reference.
        /// </summary>
        private ObservableCollection<DataSource> buildDataList(int unitId)
        {
            return new ObservableCollection<DataSource>() {
                new DataSource() { ItemType = ControlInput.ItemType.controlIn1,  UnitStateFaultData = this.UnitStateFaultData} ,
                new DataSource() { ItemType = ControlInput.ItemType.controlIn2,  UnitStateFaultData = this.UnitStateFaultData} ,
                new DataSource() { ItemType = ControlInput.ItemType.controlIn3,  UnitStateFaultData = this.UnitStateFaultData} ,
                new DataSource() { ItemType = ControlInput.ItemType.controlIn4,  UnitStateFaultData = this.UnitStateFaultData} ,
                new DataSource() { ItemType = ControlInput.ItemType.controlIn5,  UnitStateFaultData = this.UnitStateFaultData} ,
                new DataSource() { ItemType = ControlInput.ItemType.controlIn6,  UnitStateFaultData = this.UnitStateFaultData} ,
                new DataSource() { ItemType = ControlInput.ItemType.controlIn7,  UnitStateFaultData = this.UnitStateFaultData} ,
                new DataSource() { ItemType = ControlInput.ItemType.controlIn8,  UnitStateFaultData = this.UnitStateFaultData} ,
                new DataSource() { ItemType = ControlInput.ItemType.controlIn9,  UnitStateFaultData = this.UnitStateFaultData} ,
                new DataSource() { ItemType = ControlInput.ItemType.controlIn10, UnitStateFaultData = this.UnitStateFaultData} ,
                new DataSource() { ItemType = ControlInput.ItemType.controlIn11, UnitStateFaultData = this.UnitStateFaultData} ,
                new DataSource() { ItemType = ControlInput.ItemType.controlIn12, UnitStateFaultData = this.UnitStateFaultData} ,
                new DataSource() { ItemType = ControlInput.ItemType.controlIn13, UnitStateFaultData = this.UnitStateFaultData} ,
                new DataSource() { ItemType = ControlInput.ItemType.controlIn14, UnitStateFaultData = this.UnitStateFaultData} ,
                new DataSource() { ItemType = ControlInput.ItemType.controlIn15, UnitStateFaultData = this.UnitStateFaultData} ,
                new DataSource() { ItemType = ControlInput.ItemType.controlIn16, UnitStateFaultData = this.UnitStateFaultData} ,
                new DataSource() { ItemType = ControlInput.ItemType.controlIn17, UnitStateFaultData = this.UnitStateFaultData} ,
                new DataSource() { ItemType = ControlInput.ItemType.controlIn18, UnitStateFaultData = this.UnitStateFaultData}  };
        }

        private void click_up(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        // ------------------- データソース ----------------------
        public class DataSource : UnitStateDataSource
        {
            public ControlInput.ItemType ItemType { get; set; }

            public UnitStateFaultData UnitStateFaultData { get; set; }


            /// <summary>
            /// The label for this input, fetched from ControlInput.getString on every read. It
            /// follows the language active at read time.
            /// </summary>
            public string Item
            {
                get
                {
                    return ControlInput.getString(this.ItemType);
                }
            }

            // Configuration -------------------------------------
            public string Configuration
            {
                // Maps ItemType to a slot through getIndex and reads the boolean at that slot of
                // SettingSv.CIn.Item1. For example, controlIn3 gives index 2, and if Item1[2] is
                // true the text is the Used resource, otherwise it is Unused.
                get
                {
                    string retVal = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused;
                    int index = getIndex(ItemType);
                    if (this.UnitStateFaultData.SettingUnit.SettingSv.CIn.Item1[index])
                    {
                        retVal = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used;
                    }
                    return retVal;
                }
            }

            // Status -------------------------------------
            public string Status
            {
                get
                {
                    string retVal;
                    // With failure checking off, or with the Configuration text equal to the
                    // Unused resource, the base result is Blank; otherwise it is Normal. For
                    // example, controlIn3 with FailureCheck true, Item1[2] true and
                    // ControlInputErrorStateList[2] equal to none yields Normal. Configuration is
                    // recomputed on each read.
                    if (this.UnitStateFaultData.FailureCheck == false || Configuration == ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused)
                    { retVal = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Blank; }
                    else
                    { retVal = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Normal; }

                    int index = getIndex(ItemType);
                    // An entry other than ControlInputErrorState.none overrides both Blank and Normal. An
                    // unused input, or one read while FailureCheck is off, still shows the error.
                    if ((UnitStateFaultData.ControlInputErrorStateList[index] != ControlInputErrorState.none))
                    { retVal = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error; }
                    // Called on every Status read with the final text, so the base class sees
                    // exactly what the row displays.
                    UpdateStatusOK(retVal);
                    return retVal;
                }
            }

            /// <summary>
            /// Maps controlIn1 through controlIn18 to 0 through 17, the slots used in both
            /// CIn.Item1 and ControlInputErrorStateList. Any other value leaves -1.
            /// </summary>
            int getIndex(ControlInput.ItemType type)
            {
                int retVal = -1;
                switch (type)
                {
                    case ControlInput.ItemType.controlIn1: retVal = 0; break;
                    case ControlInput.ItemType.controlIn2: retVal = 1; break;
                    case ControlInput.ItemType.controlIn3: retVal = 2; break;
                    case ControlInput.ItemType.controlIn4: retVal = 3; break;
                    case ControlInput.ItemType.controlIn5: retVal = 4; break;
                    case ControlInput.ItemType.controlIn6: retVal = 5; break;
                    case ControlInput.ItemType.controlIn7: retVal = 6; break;
                    case ControlInput.ItemType.controlIn8: retVal = 7; break;
                    case ControlInput.ItemType.controlIn9: retVal = 8; break;
                    case ControlInput.ItemType.controlIn10: retVal = 9; break;
                    case ControlInput.ItemType.controlIn11: retVal = 10; break;
                    case ControlInput.ItemType.controlIn12: retVal = 11; break;
                    case ControlInput.ItemType.controlIn13: retVal = 12; break;
                    case ControlInput.ItemType.controlIn14: retVal = 13; break;
                    case ControlInput.ItemType.controlIn15: retVal = 14; break;
                    case ControlInput.ItemType.controlIn16: retVal = 15; break;
                    case ControlInput.ItemType.controlIn17: retVal = 16; break;
                    case ControlInput.ItemType.controlIn18: retVal = 17; break;
                }

                return retVal;
            }

            public Visibility DetailVisible
            {
                get
                {
                    return ControlInput.getVisibility(ItemType);
                }
            }

            public void updateProperty(string propertyName)
            {
                RaisePropertyChanged(propertyName);
            }
            /// <summary>
            /// Re-raises the computed properties so bindings read their getters again. Item is only
            /// included when isLanguage is true, because its text changes only with the language,
            /// not with fault data.
            /// </summary>
            public void updateAllProperty(bool isLanguage = false)
            {
                if (isLanguage) { RaisePropertyChanged(nameof(Item)); }
                RaisePropertyChanged(nameof(Configuration));
                RaisePropertyChanged(nameof(Status));
                RaisePropertyChanged(nameof(DetailVisible));
            }
        }
    }
}
