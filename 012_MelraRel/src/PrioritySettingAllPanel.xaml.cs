/*
 * Shows a grid whose data context is a PriorityDataSourceAll view model, and the view model is
 * told whenever the panel's visibility changes. Its listUpdate_ event clears the grid's selection,
 * refreshes the items and gives the grid focus. Column sorting is handed to PrioritySettingPanel's
 * shared PrioritySorting routine.
 */
using ClassLibrary;
using Helper;
using ResourceServiceLib;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using DataItem = System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<System.Tuple<bool, System.Collections.Generic.List<string>, System.Collections.Generic.List<System.Xml.Linq.XElement>>>>;

namespace MelraRel
{
    /// <summary>
    /// PrioritySettingAllPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class PrioritySettingAllPanel : UserControl
    {
        public PrioritySettingAllPanel()
        {
            InitializeComponent();
            MelraRel.SettingPage.PrioritySetting.PriorityDataSourceAll vm = new MelraRel.SettingPage.PrioritySetting.PriorityDataSourceAll();
            this.IsVisibleChanged += vm.IsVisibleChanged;
            vm.listUpdate_ += (sender, e) => { if (dataGrid_ != null) { dataGrid_.SelectedIndex = -1; dataGrid_.Items?.Refresh(); dataGrid_.Focus(); } };
            this.DataContext = vm;

        }

        private void dataGrid__Sorting(object sender, DataGridSortingEventArgs e)
        {
            PrioritySettingPanel.PrioritySorting(sender, e);
        }
    }

}
