/*
 * Shows an external-input status table for one unit. The table has two rows, one row or none,
 * depending on the unit's type. On load, the control fetches the unit's UnitStateFaultData from
 * UnitStateDataManager.Instance using the parsed UnitID. It builds rows that all hold that same
 * object and binds itself as DataContext. The rows compute Configuration from named flags in
 * SettingSv, and Status from FailureCheck plus ExternalInputErrorStateList. The control re-raises
 * row properties when that list or the language changes, and detaches its listener on Unloaded or
 * finalization.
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
    public partial class UnitStateExternalInput : UserControl, INotifyPropertyChanged
    {
        public string UnitID { get => (string)GetValue(unitID_); set => SetValue(unitID_, value); }
        public static readonly DependencyProperty unitID_ = DependencyProperty.Register("UnitID", typeof(string), typeof(UnitStateExternalInput),
            new FrameworkPropertyMetadata("-1", new PropertyChangedCallback(OnPropertyChanged)));
        private string _headerTitle;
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

            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public UnitStateFaultData UnitStateFaultData { get; set; }

        public ObservableCollection<DataSource> DataList { get; set; }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            WindowSetting.init(GridPanel);

            int unitId = int.Parse(UnitID);
            this.UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(unitId);
            DataList = buildDataList(unitId);

            // Removing before adding keeps exactly one DataChange subscription even if Loaded
            // fires more than once. Removing a handler that is not attached does nothing.
            this.UnitStateFaultData.PropertyChanged -= DataChange;
            this.UnitStateFaultData.PropertyChanged += DataChange;

            // Breadcrumb of unit name, state label and external-input label, joined with " > ".
            this.HeaderTitle = this.UnitStateFaultData.SettingUnit.UnitName + " > " + ResourceServiceLib.Properties.Resources.UiFailureSim_State + " > " + ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_externalInput;
            this.NotifyPropertyChanged("DataList");
            this.DataContext = this;
        }

        // --------------- 変更監視 ------------------
        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            // A new external-input error list changes only Configuration, Status and
            // DetailVisible, so Item is not re-raised here.
            if (e.PropertyName == "ExternalInputErrorStateList")
            {
                foreach (DataSource data in DataList)
                {
                    data.updateAllProperty();
                }
            }
            // Rebuilds the header and re-raises every row property, including Item, in the new
            // language.
            if (e.PropertyName == UnitStateFaultData.PropertyNameLanguage)
            {
                this.HeaderTitle = this.UnitStateFaultData.SettingUnit.UnitName + " > " + ResourceServiceLib.Properties.Resources.UiFailureSim_State + " > " + ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_externalInput;

                foreach (DataSource data in DataList)
                {
                    data.updateAllProperty(true);
                }
            }
        }
        /// <summary>
        /// If the control never loaded, UnitStateFaultData is null. The empty catch absorbs the
        /// exception so finalization cannot throw.
        /// </summary>
        ~UnitStateExternalInput()
        {
            try
            {
                this.UnitStateFaultData.PropertyChanged -= DataChange;
            }
            catch (Exception) { }
        }

        // --------------- リストデータ構築 ------------------

        public UnitStateExternalInput()
        {
            InitializeComponent();
            // A named handler, which OnUnloaded uses to detach from the fault data.
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (this.UnitStateFaultData != null)
            {
                this.UnitStateFaultData.PropertyChanged -= DataChange;
            }
        }

        /// <summary>
        /// Row count depends only on SettingUnit.UnitType. eVx3008F gets externalIn1 and
        /// externalIn2, eVx3016F gets only externalIn1, and any other type gets an empty list and
        /// an empty table. UnitStateFaultData must already be set, because each row copies it.
        /// </summary>
        private ObservableCollection<DataSource> buildDataList(int unitId)
        {
            var list = new ObservableCollection<DataSource>();

            eUnitType type = this.UnitStateFaultData.SettingUnit.UnitType;
            if (type == eUnitType.eVx3008F)
            {
                list.Add(new DataSource() { ItemType = ExternalInput.ItemType.externalIn1, UnitStateFaultData = this.UnitStateFaultData });
                list.Add(new DataSource() { ItemType = ExternalInput.ItemType.externalIn2, UnitStateFaultData = this.UnitStateFaultData });
            }
            else if (type == eUnitType.eVx3016F)
            {
                list.Add(new DataSource() { ItemType = ExternalInput.ItemType.externalIn1, UnitStateFaultData = this.UnitStateFaultData });
            }

            return list;
        }

        private void click_up(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        // ------------------- データソース ----------------------
        public class DataSource : UnitStateDataSource
        {
            public ExternalInput.ItemType ItemType { get; set; }

            public UnitStateFaultData UnitStateFaultData { get; set; }


            public string Item
            {
                get
                {
                    return ExternalInput.getString(this.ItemType);
                }
            }

            // Configuration -------------------------------------
            public string Configuration
            {
                // Each input checks its own named flag in SettingSv: externalIn1 reads
                // "ExtentionInput1" and externalIn2 reads "ExtentionInput2". If the flag is true
                // the result is the Used text. Any other ItemType keeps Unused.
                get
                {
                    string retVal = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused;
                    switch(ItemType)
                    {
                        case ExternalInput.ItemType.externalIn1:
                            if(this.UnitStateFaultData.SettingUnit.SettingSv["ExtentionInput1"])
                            { retVal = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used; }
                            break;

                        case ExternalInput.ItemType.externalIn2:
                            if (this.UnitStateFaultData.SettingUnit.SettingSv["ExtentionInput2"])
                            { retVal = ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Used; }
                            break;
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
                    // The base result is Blank when failure checking is off or the input is
                    // unused, and Normal otherwise. Any entry other than none at the input's slot
                    // turns it into error, even for an unused input. For example, externalIn2 that
                    // is used, with FailureCheck true and ExternalInputErrorStateList[1] set to
                    // none, shows Normal.
                    if (this.UnitStateFaultData.FailureCheck == false || Configuration == ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused)
                    { retVal = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Blank; }
                    else
                    { retVal = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Normal; }

                    int index = getIndex(ItemType);
                    if ((UnitStateFaultData.ExternalInputErrorStateList[index] != ExternalInputErrorState.none) )
                    { retVal = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error; }
                    UpdateStatusOK(retVal);
                    return retVal;
                }
            }

            /// <summary>
            /// externalIn1 maps to slot 0 and externalIn2 to slot 1 of ExternalInputErrorStateList.
            /// Any other type leaves -1.
            /// </summary>
            int getIndex(ExternalInput.ItemType type)
            {
                int retVal = -1;
                switch (type)
                {
                    case ExternalInput.ItemType.externalIn1: retVal = 0; break;
                    case ExternalInput.ItemType.externalIn2: retVal = 1; break;
                }

                return retVal;
            }

            public Visibility DetailVisible
            {
                get
                {
                    return ExternalInput.getVisibility(ItemType);
                }
            }

            public void updateProperty(string propertyName)
            {
                RaisePropertyChanged(propertyName);
            }
            /// <summary>
            /// Item is re-raised only when isLanguage is true, since only a language change alters
            /// its text.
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
