/*
 * Lists the sound sources defined in the loaded XML configuration and marks those the unit's fault
 * data reports as failing. On load, the control fetches the unit's UnitStateFaultData and builds
 * one row per SyllableData element, with its number and name. It subscribes to the fault data and
 * refreshes every row when SystemErrorState or SyllableErrorStateList changes, or when the
 * language changes. Rows show only error or Blank, based on whether their zero-based ID is in
 * SyllableErrorStateList.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows;
using System.Windows.Controls;

using MelraRel.UtlPage;

using ResourceServiceLib.Properties;

using static MelraRel.UnitStateConst;

namespace MelraRel
{
    public partial class UnitStateSound : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Text unit number with a default of "-1". It is parsed in OnLoaded and again on every
        /// language change.
        /// </summary>
        public string UnitID { get => (string)GetValue(unitIDProperty); set => SetValue(unitIDProperty, value); }
        public static readonly DependencyProperty unitIDProperty = DependencyProperty.Register("UnitID", typeof(string), typeof(UnitStateSound),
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

            // Removing before adding keeps a single subscription if Loaded fires more than once.
            this.UnitStateFaultData.PropertyChanged -= DataChange;
            this.UnitStateFaultData.PropertyChanged += DataChange;

            // The unit name comes from UnitStateDataManager.getUnitName, using the parsed id and
            // the unit type. Four parts are joined with " > ": unit name, state, system and sound
            // source.
            this.HeaderTitle = UnitStateDataManager.getUnitName(unitId, this.UnitStateFaultData.SettingUnit.UnitType) + " > " + ResourceServiceLib.Properties.Resources.UiFailureSim_State + " > " + ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_system + " > " + ResourceServiceLib.Properties.Resources.UiBroadcast_SoundSource;
            // Each row raises its No and Status changes once before DataContext is assigned.
            foreach (DataSource data in DataList)
            {
                data.updateAllProperty();
            }

            this.NotifyPropertyChanged("DataList");
            this.DataContext = this;
        }

        // --------------- 変更監視 ------------------
        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            // Status reads SyllableErrorStateList, which is assigned after SystemErrorState.
            if (e.PropertyName == "SystemErrorState" || e.PropertyName == "SyllableErrorStateList")
            {
                foreach (DataSource data in DataList)
                {
                    data.updateAllProperty();
                }
            }
            // The header is rebuilt with the same four-part pattern in the new language, and the
            // rows are refreshed.
            if (e.PropertyName == UnitStateFaultData.PropertyNameLanguage)
            {
                int unitId = int.Parse(UnitID);
                this.HeaderTitle = UnitStateDataManager.getUnitName(unitId, this.UnitStateFaultData.SettingUnit.UnitType) + " > " + ResourceServiceLib.Properties.Resources.UiFailureSim_State + " > " + ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_system + " > " + ResourceServiceLib.Properties.Resources.UiBroadcast_SoundSource;

                foreach (DataSource data in DataList)
                {
                    data.updateAllProperty(true);
                }
            }
        }
        /// <summary>
        /// If the control never loaded, the null UnitStateFaultData throws here and the empty catch
        /// absorbs it.
        /// </summary>
        ~UnitStateSound()
        {
            try
            {
                this.UnitStateFaultData.PropertyChanged -= DataChange;
            }
            catch (Exception) { }
        }

        // --------------- リストデータ構築 ------------------

        public UnitStateSound()
        {
            InitializeComponent();
            Unloaded += (s, e) =>
            {
                if (this.UnitStateFaultData != null) { this.UnitStateFaultData.PropertyChanged -= DataChange; }
            };
        }

        private ObservableCollection<DataSource> buildDataList(int unitId)
        {
            var list = new ObservableCollection<DataSource>();


            // If Xdoc is null, the null-conditional operator skips both the XPath query and
            // OrderBy, and the ?? yields an empty sequence, so the list has no rows. Otherwise the
            // elements are sorted by the value XDocMan.StringToInt returns for their ID attribute,
            // with int.MaxValue passed as its second argument.
            foreach (var item in XDocManMant.Instance.Xdoc?.XPathSelectElements("//VX3000System/SystemPreset/EVSetting/SyllableData")
                .OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue)) ?? Enumerable.Empty<XElement>())
            {
                // An element whose ID is missing or fails int.TryParse produces no row.
                if (int.TryParse(item.Attribute("ID")?.Value, out var id))
                {
                    // The display number is one more than the zero-based ID. For example, ID 4
                    // becomes No 5, and Status later checks for 4 again through No - 1.
                    list.Add(new DataSource() { No = id + 1, Name = item.Attribute("Name")?.Value, UnitStateFaultData = this.UnitStateFaultData });
                }
            }
            return list;
        }

        // ------------------- データソース ----------------------
        public class DataSource : UnitStateDataSource
        {
            public UnitStateFaultData UnitStateFaultData { get; set; }

            public int No { get; set; }
            public string Name { get; set; }

            // Status -------------------------------------
            public string Status
            {
                get
                {
                    string retVal;
                    // A null SyllableErrorStateList falls back to false through ??, so the row
                    // shows Blank. There is no Normal state: a source is either listed as failing
                    // or blank, regardless of FailureCheck.
                    if (UnitStateFaultData.SyllableErrorStateList?.Contains(No - 1) ?? false)
                    { retVal = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_error; }
                    else
                    { retVal = ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Blank; }
                    UpdateStatusOK(retVal);
                    return retVal;
                }
            }

            public void updateProperty(string propertyName)
            {
                RaisePropertyChanged(propertyName);
            }
            /// <summary>
            /// Re-raises No and Status so bindings re-read them. With isLanguage set, "Item" is
            /// raised as well.
            /// </summary>
            public void updateAllProperty(bool isLanguage = false)
            {
                if (isLanguage) { RaisePropertyChanged("Item"); }
                RaisePropertyChanged(nameof(No));
                RaisePropertyChanged(nameof(Status));
            }
        }
    }
}
