/*
 * Shows a two-row table comparing the configured CT type with the current one for one unit. On
 * load it parses UnitID and fetches that unit's UnitStateFaultData. It then builds the rows,
 * subscribes to data changes and sets itself as DataContext. DataChange re-raises the row
 * properties when the CT lists change; on a language change it also refreshes the header and the
 * Item text. The subscription is removed both on Unloaded and in Dispose.
 */
using Log;
using ResourceServiceLib;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using UiResx = ResourceServiceLib.Properties.Resources;

namespace MelraRel
{
    /// <summary>
    /// UnitStateConfigurationCt.xaml の相互作用ロジック
    /// </summary>
    public partial class UnitStateConfigurationCt : UserControl, INotifyPropertyChanged, System.IDisposable
    {
        //-----------------------------------------
        public static readonly DependencyProperty UnitIDProperty = DependencyProperty.Register("UnitID", typeof(string), typeof(UnitStateConfigurationCt), new FrameworkPropertyMetadata("-1"));
        private string HeaderTitle_;
        //-----------------------------------------
        public UnitStateConfigurationCt()
        {
            InitializeComponent();
            // UnitStateFaultData is null if the control unloads without ever having loaded. Each
            // load adds a subscription and each unload removes it, so repeated load and unload
            // cycles do not stack handlers.
            Unloaded += (s, e) =>
            {
                if (UnitStateFaultData != null)
                    UnitStateFaultData.PropertyChanged -= DataChange;
            };
        }
        //-----------------------------------------
        public string UnitID
        {
            get
            {
                return (string)GetValue(UnitIDProperty);
            }
            set
            {
                SetValue(UnitIDProperty, value);
            }
        }
        //-----------------------------------------
        public string HeaderTitle
        {
            get
            {
                return this.HeaderTitle_;
            }
            set
            {
                this.HeaderTitle_ = value;
                this.NotifyPropertyChanged();
            }
        }

        public UnitStateFaultData UnitStateFaultData { get; set; }
        public ObservableCollection<DataSource> DataList { get; set; }

        //-----------------------------------------
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UnitStateConst.WindowSetting.init(this.GridPanel);

            // int.Parse throws FormatException for non-numeric text. The default "-1" parses to -1
            // and is passed on as is.
            int id = int.Parse(this.UnitID);
            this.UnitStateFaultData = UnitStateDataManager.Instance.GetUnitStateFaultData(id);
            // DataList is filled before DataContext is set below; on a later load, the change
            // is announced so the existing binding picks up the new rows.
            this.DataList = this.buildDataList(id);
            this.NotifyPropertyChanged(nameof(this.DataList));

            // The subscription is made after DataList exists, so DataChange never runs over a null
            // list.
            this.UnitStateFaultData.PropertyChanged += this.DataChange;

            // The header text comes from resources, and the language branch of DataChange sets it
            // again when the language changes.
            this.HeaderTitle = UiResx.UiUnitStatus_Ct_Configuration_Title;
            //----------------------------------------

            this.DataContext = this;
        }

        //-------------------------
        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            // Either list changing can alter Configuration, Current and Status on every row.
            if (e.PropertyName == "CtList" || e.PropertyName == "CtCurrentList")
            {
                foreach (var dataSource in this.DataList)
                {
                    dataSource.updateAllProperty();
                }
            }

            // Compared against the name constant that UnitStateFaultData publishes for language
            // changes.
            if (e.PropertyName == UnitStateFaultData.PropertyNameLanguage)
            {
                //カラムはxamlで自動更新。
                //スレッド判定は省略。今TerminalStateはメインのみなので。
                this.HeaderTitle = UiResx.UiUnitStatus_Ct_Configuration_Title;

                foreach (var dataSource in this.DataList)
                {
                    dataSource.updateAllProperty(true);
                }
            }
        }

        //-------------------------
        private ObservableCollection<DataSource> buildDataList(int unitId)
        {
            // Exactly two rows are built, with IDs 0 and 1 and the same UnitStateFaultData. Only
            // the first two CT entries are ever shown.
            return new ObservableCollection<DataSource>()
            {
                new DataSource(){ ID = 0,  UnitStateFaultData = this.UnitStateFaultData},
                new DataSource(){ ID = 1,  UnitStateFaultData = this.UnitStateFaultData},
            };
        }

        #region  INotifyPropertyChanged

        //-------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        //-------------------------
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the caller's name, so a call from the HeaderTitle setter
            // raises "HeaderTitle". OnLoaded passes its name explicitly.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        //-------------------------
        #region IDisposable Support
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // Removing a handler that Unloaded already removed does nothing, so running
                    // both paths is harmless.
                    this.UnitStateFaultData.PropertyChanged -= this.DataChange;
                }

                this.disposedValue = true;
            }
        }

        //-------------------------
        public void Dispose()
        {
            this.Dispose(true);
        }
        #endregion

        //-----------------------------------------
        public class DataSource : UnitStateDataSource
        {
            /// <summary>
            /// Used as the index into both CtList and CtCurrentList.
            /// </summary>
            public ushort ID { get; set; }

            public UnitStateFaultData UnitStateFaultData { get; set; }

            //--------------------------
            public string Item
            {
                get
                {
                    // The label is the CT item text, a space and the row number. For example, ID 1
                    // gives the label text followed by " 1", passed through getItemString.
                    return UnitStateConst.getItemString(UiResx.UiUnitStatus_Item_Ct + " " + this.ID);
                }
            }

            //--------------------------
            public string Configuration
            {
                get
                {
                    // An index past the end of CtList is read as false. For example, with a CtList
                    // count of 1, row 1 shows CtTypeName(false).
                    return UnitStateConst.CtTypeName(this.ID < this.UnitStateFaultData.SettingUnit.CtList.Count ? this.UnitStateFaultData.SettingUnit.CtList[this.ID] : false);
                }
            }

            //--------------------------
            public string Current
            {
                get
                {
                    // A null list, an index out of range, or any exception while reading gives the
                    // "none" text. A missing reading therefore differs from CtTypeName(false).
                    try
                    {
                        if (this.UnitStateFaultData.CtCurrentList != null && this.ID < this.UnitStateFaultData.CtCurrentList.Count)
                        {
                            return UnitStateConst.CtTypeName(this.UnitStateFaultData.CtCurrentList[this.ID]);
                        }
                    }

                    catch
                    {

                    }
                    return UiResx.UiUnitStatus_Configuration_None;
                }
            }

            //--------------------------
            public string Status
            {
                get
                {
                    // Compares the two display strings, not the raw values. UpdateStatusOK
                    // receives the result on every read, so the base class sees each recalculated
                    // status.
                    var status = this.Configuration != this.Current ? UiResx.UiUnitStatus_Difference : UiResx.UiUnitStatus_Status_correct;
                    base.UpdateStatusOK(status);

                    return status;
                }
            }

            //--------------------------
            public void updateProperty(string propertyName)
            {
                this.RaisePropertyChanged(propertyName);
            }

            //--------------------------
            public void updateAllProperty(bool isLanguage = false)
            {
                // Item depends only on the language and the ID, so it is raised only on a language
                // change. Status is raised last, after the two values it compares.
                if (isLanguage)
                {
                    this.RaisePropertyChanged("Item");
                }
                this.RaisePropertyChanged("Configuration");
                this.RaisePropertyChanged("Current");
                this.RaisePropertyChanged("Status");
            }
        }
    }
}
