/*
 * Shows one row of per-zone checkboxes for a unit and reports which visible zones the user
 * selected. The DataSource reads the unit's model and zone count. It hides columns for unused
 * outputs and LO zones, using A/B pairing for the 3004, and keeps 16-slot arrays of checked and
 * visibility flags. The control binds a one-element collection, writes zone names into the column
 * headers, and exposes the selection through IsChecked and Zones. Replacing IsChekeced or setting
 * a slot through the indexer invokes the changeCheck callback supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.XPath;
using DataClass;
using MelraRel.UtlPage;

namespace MelraRel
{
    /// <summary>
    /// UnitImpInitSetting.xaml の相互作用ロジック
    /// </summary>
    public partial class UnitImpInitSetting : UserControl
    {
        private ObservableCollection<DataSource> dataList = new ObservableCollection<DataSource>();
        /// <summary>
        /// The numeric unit ID is kept as a string in Id.
        /// </summary>
        public UnitImpInitSetting(int id, Action changeCheck)
        {
            InitializeComponent();

            _changeCheck = changeCheck;

            Id = id + "";

            var ds = new DataSource(this,id);
            dataList.Add(ds);

            // Every zone below ZoneCount starts checked and the remaining slots of the 16 start
            // unchecked. Assigning the array also invokes the callback.
            var arrIsVisible = Enumerable.Range(0, 16).Select(i => (i < ds.ZoneCount) ? true : false).ToArray();
            ds.IsChekeced = arrIsVisible;
            
            this.DataContext = dataList;

            // Must run after DataContext is set, because updateZoneName reads the collection from
            // it.
            updateZoneName();
            
            this._changeCheck?.Invoke();
        }

        public class DataSource : DataSourceBase
        {
            /// <summary>
            /// Owner control, used to reach its _changeCheck callback.
            /// </summary>
            UnitImpInitSetting _main;

            public DataSource(UnitImpInitSetting main,int id)
            {
                _main = main;

                UnitId = id;
                var Model = UnitModel;
                // Only the first ZoneCount slots are made visible; the rest keep the Hidden
                // default from the initializer.
                ZoneCount = AppConst.AudioOutputCount(Model);
                for (int i = 0; i < ZoneCount; i++)
                {
                    // Direct element writes raise no notification and do not invoke the callback.
                    IsChekeced[i] = false;  // BindingOperationsの初期値
                    IsVisible[i] = Visibility.Visible;
                }

                var los = XDocManMant.Instance.GetLoZonesSS(UnitId+"");
                var lo = los[UnitId +""];

                if (Model == AppConst.VXModel_3004)
                {
                    if (XDocManMant.Instance.XVX3000Unit(UnitId+"", "LineHowToUse") != AppConst.UseAsIndividual)
                    {
                        // Paired mode: UnUse hides both columns of the pair, starting at
                        // ABZoneToIdx of the output ID, and UseAZone hides only the second column.
                        var pairs = XDocManMant.Instance.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID = '{id}']/AudioOutput[@SpeakerLineUse != '{AppConst.Use}']");
                        var idx = 0;
                        var idx2 = 0;
                        foreach (var elm in pairs)
                        {
                            var attr = elm.Attribute("SpeakerLineUse").Value;
                            idx = AppConst.ABZoneToIdx(elm.Attribute("ID").Value);
                            idx2 = idx + 1;
                            if (attr == AppConst.UnUse)
                            {
                                IsVisible[idx] = Visibility.Hidden;
                                IsVisible[idx2] = Visibility.Hidden;
                            }
                            else if (attr == AppConst.UseAZone)
                            {
                                IsVisible[idx2] = Visibility.Hidden;
                            }
                        }
                    }
                    else
                    {
                        // A/B独立使用
                        var pairs = XDocManMant.Instance.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID = '{id}']/AudioOutput[@SpeakerLineUse = '{AppConst.UnUse}']");
                        // Individual mode: each UnUse output hides only its own column.
                        foreach (var elm in pairs)
                        {
                            var idx = AppConst.ABZoneToIdx(elm.Attribute("ID").Value);
                            IsVisible[idx] = Visibility.Hidden;
                        }
                    }

                    // LOゾーン
                    var cLo = lo.Select(x => AppConst.ABZoneToIdx(x));
                    // LO zones are converted to column indices and hidden, so they cannot be
                    // selected.
                    foreach (var z in cLo)
                    {
                        IsVisible[z] = Visibility.Hidden;
                    }
                }
                else if(Model == AppConst.VXModel_3008 || Model == AppConst.VXModel_3016)
                {
                    // On the 3008 and 3016, the output ID is the column index directly.
                    var noUse = XDocManMant.Instance.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID = '{id}']/AudioOutput[@SpeakerLineUse = '{AppConst.UnUse}']");
                    foreach (var elm in noUse)
                    {
                        Int16 idx = Convert.ToInt16(elm.Attribute("ID").Value);
                        IsVisible[idx] = Visibility.Hidden;
                    }

                    // LOゾーン
                    foreach (var x in lo)
                    {
                        // LO zone numbers are used directly as column indices.
                        IsVisible[x] = Visibility.Hidden;
                    }
                }
            }

            /// <summary>
            /// Binding to single checkbox slots goes through this indexer. The empty property name
            /// tells WPF that all properties changed.
            /// </summary>
            public bool this[int index]
            {
                get { return IsChekeced[index]; }
                set
                {
                    IsChekeced[index] = value;
                    this.RaisePropertyChanged("");

                    _main._changeCheck?.Invoke();
                }
            }
            
            /// <summary>
            /// Sized for the largest model (16 zones) whatever ZoneCount is.
            /// </summary>
            private bool[] _isChekeced = new bool [16];
            public bool[] IsChekeced
            {
                get { return _isChekeced; }
                set { _isChekeced = value; this.RaisePropertyChanged("");
                    _main._changeCheck?.Invoke();
                }
            }

            private Visibility[] _isVisible = Enumerable.Repeat(Visibility.Hidden,16).ToArray();
            public Visibility[] IsVisible
            {
                get { return _isVisible; }
                set { _isVisible = value; this.RaisePropertyChanged("IsVisible"); }
            }
            public int ZoneCount { get; set; }
            public int UnitId { get; set; }

            /// <summary>
            /// Read from the XML document on every access, not cached.
            /// </summary>
            public string UnitModel {
                get {
                    return XDocManMant.Instance.GetAttr($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{UnitId}']", "Model");
                }
            }
            public string UnitName {
                get {
                    return XDocManMant.Instance.GetVxUnitName(UnitId);
                }
            }
        }

        public void ClearData()
        {
            this.DataContext = "";
            updateZoneName();
        }

        /// <summary>
        /// 表示データを更新する
        /// </summary>
        public void ReloadData()
        {
            this.DataContext = "";
            this.DataContext = dataList;    // Listを入れ直さないと、色が更新されない

            updateZoneName();
        }

        private void updateZoneName()
        {
            // Clears the headers of columns 1 to 16, the zone columns.
            for (var ii = 1; ii < (16+1); ii++)
            {
                this.GridPanel.Columns[ii].Header = "";
            }

            // After ClearData the DataContext is "", so the cast gives null and the headers stay
            // blank.
            var ds = this.DataContext as ObservableCollection<DataSource>;
            if ((ds != null) && (0 < ds.Count()))
            {
                var s = ds[0];
                var sModel = s?.UnitModel;

                if (!string.IsNullOrEmpty(sModel))
                {
                    // Column i gets the name of 1-based zone i.
                    for (int i = 1; i < s.ZoneCount + 1; i++)
                    {
                        this.GridPanel.Columns[i].Header = XDocMan.getZoneName(sModel, i);
                    }
                }
            }
        }


        public bool IsChecked()
        {
            var rc = false;
            if (dataList != null)
            {
                // Any checked slot counts, including slots in hidden columns; Zones filters those
                // out.
                if(dataList.Any(data=>data.IsChekeced.Any(check=>check)))
                {
                    rc = true;
                }
            }
            return rc;
        }

        public string Id { get; set; }

        public ushort[] Zones
        {
            get
            {
                var l = new List<ushort>();
                DataSource src = dataList?.FirstOrDefault();
                if (src != null)
                {
                    // Returns 0-based zone indices that are both visible and checked. For example,
                    // zones 0 and 2 checked with 2 hidden gives [0].
                    for (ushort i = 0, s = (ushort)src.IsChekeced.Length; i < s; i++)
                    {
                        if (src.IsVisible[i] == System.Windows.Visibility.Visible && src.IsChekeced[i])
                        {
                            l.Add(i);
                        }
                    }
                }
                return l.ToArray();
            }
        }

        private Action _changeCheck;

        public void DoExpand(bool open)
        {
            this.ctlExpander.IsExpanded = open;
        }

        /// <summary>
        /// 「すべて選択」のコマンド実行時の動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckAllCmdExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Works as a toggle: if any zone was unchecked, all zones become checked; if all were
        /// checked, all are cleared. The indexer writes in the loop invoke the callback once per
        /// zone, and the final array assignment invokes it again.
        /// </summary>
        private void Check_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var data = dataList[0];
            bool isAllChecked = false;
            for (int ii = 0; ii < data.ZoneCount; ii++)
            {
                if (data.IsChekeced[ii] == false)
                {
                    isAllChecked = true;
                }

                data[ii] = true;
            }

            var arrIsChekeced = Enumerable.Range(0, 16).Select(i => (i < data.ZoneCount) ? isAllChecked : false).ToArray();
            data.IsChekeced = arrIsChekeced;
        }

    }
}
