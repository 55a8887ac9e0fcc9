/*
 * Hosts a history grid that starts empty and can be filled from a binary history file opened
 * through HistoryDataManager, then written out as CSV under the opened file's name. The control
 * registers itself with MentenanceContext with an empty data-type list. Of its IChangeData
 * callbacks only two do work: a language change reloads the grid, and an application-context
 * change re-evaluates the connection-dependent button. The grid and the save handler share _list.
 * Opening a file replaces it and raises IsSaveButtonEnable, which is true only once rows exist.
 */
using static MelraRel.MentenanceWindowNotifyControl;
using static MelraRel.RemoteDataControl;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MelraRel
{
    /// <summary>
    /// HistoryListFile.xaml の相互作用ロジック
    /// </summary>
    public partial class HistoryListFile : UserControl, IChangeData, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler eventHandler = PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The collection the grid shows and the source for saving; open_Click swaps in the loaded
        /// collection instead of refilling this one.
        /// </summary>
        private ObservableCollection<HistoryGridData.DataSource> _list = new ObservableCollection<HistoryGridData.DataSource>();
        /// <summary>
        /// Stays null until a file is opened successfully, and is then passed as the name for the
        /// CSV save.
        /// </summary>
        private string _openFileName;

        public HistoryListFile()
        {
            InitializeComponent();

            MentenanceContext.Instance.Regist(this, this, new List<DataType>() { });

            // The grid gets an empty list first, so it has a source before any file is opened.
            _list = new ObservableCollection<HistoryGridData.DataSource>();
            historyGridData.New(_list);

            // Binding to the control itself lets the XAML read IsSaveButtonEnable and
            // IsButtonEnable directly.
            this.DataContext = this;
        }

        ~HistoryListFile()
        {
        }

        /// <summary>
        /// True only when _list is non-null and holds at least one row; bindings see a new value
        /// only when PropertyChanged is raised for it, which open_Click does after a successful
        /// load.
        /// </summary>
        public bool IsSaveButtonEnable
        {
            get
            {
                var isEnable = false;
                if (_list != null)
                {
                    if (0 < _list.Count())
                    {
                        isEnable = true;
                    }
                }
                return isEnable;
            }
        }

        #region IChangeData

        public void updateSettingFile(bool isGet) { }


        /// <summary>
        /// Enables All History only while connected. ApplicationContextPropertyChanged raises
        /// PropertyChanged for it, so the binding follows connection changes.
        /// </summary>
        public bool IsButtonEnable
        {
            get
            {
                var result = false;

                if (ApplicationContext.Instance.ConnectStatus == ApplicationContext.ConnectStatusType.connected)
                {
                    result = true;
                }

                return result;
            }
        }

        public void changeData(DataType type, object data) { }

        public void changeLanguage()
        {
            // Reloading lets the grid pick up text for the new language.
            historyGridData.Reload();
        }

        public void changeVisible(bool isVisible) { }

        public void ApplicationContextPropertyChanged(string property)
        {
            this.OnPropertyChanged(nameof(IsButtonEnable));
        }

        #endregion

        private void open_Click(object sender, RoutedEventArgs e)
        {
            string fileName;
            // A null result leaves the current list, grid and file name untouched.
            var result = HistoryDataManager.Instance.OpenHistoryBin(out fileName);
            if (result != null)
            {
                _list = result;
                historyGridData.New(result);
                _openFileName = fileName;

                // Without this notification the save button would keep the state it had before the
                // load.
                this.OnPropertyChanged("IsSaveButtonEnable");
            }
        }

        private void save_Click(object sender, RoutedEventArgs e)
        {
            // Copies the observable collection into a plain List snapshot for the CSV writer.
            var list = _list.ToList();
            HistoryDataManager.Instance.SaveCsvHistory(_openFileName, list);
        }

        private void allHistory_Click(object sender, RoutedEventArgs e)
        {
            HistoryDataManager.Instance.SaveBinHistory();
        }
    }
}
