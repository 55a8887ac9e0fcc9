/*
 * Shows the amplifiers of one VX-3000 unit, read-only. Units and Amps are computed from XDocMan on
 * every read, so raising their change notifications is enough to redisplay the current document.
 * SelectedID picks the unit, from the combo box or from SetSelectedID.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace MelraRel
{
    /// <summary>
    /// アンプ画面
    /// VX-3000本体毎に、実装されたアンプ(DAUnit)の型番・出力・スピーカーライン電圧を表示します。
    /// アンプの構成は機器構成画面(VXUnitGroup)で変更します。
    /// </summary>
    public partial class AmpSetting : UserControl
    {
        public AmpSetting()
        {
            InitializeComponent();
            var dataSource = new DataSource();
            // The DataSource has to learn the page's visibility to decide when to refresh.
            this.IsVisibleChanged += dataSource.IsVisibleChanged;
            this.DataContext = dataSource;
        }

        /// <summary>
        /// 表示するVX-3000本体を選択します。(不整合画面からの移動)
        /// </summary>
        /// <param name="unitId">VX-3000本体のID</param>
        public void SetSelectedID(string unitId)
        {
            if (DataContext is DataSource ds)
            {
                ds.SelectedID = unitId;
            }
        }

        public class AmpInfo
        {
            public string ID { get; set; }
            public string Model { get; set; }
            public int Wattage { get; set; }
            public string SpeakerLineVoltage { get; set; }
        }

        public class DataSource : DataSourceBase
        {
            private string selectedID_;

            public KeyValuePair<string, string>[] Units
            {
                get
                {
                    // Units are sorted by the numeric value of ID, so unit 10 comes after unit 9
                    // rather than after unit 1.
                    return XDocMan.Instance.XVX3000Unit()
                        .OrderBy(x => XDocMan.AttrToInt(x, "ID"))
                        .Select(x => new KeyValuePair<string, string>(XDocMan.GetUnitName(x, null, true), x.Attribute("ID")?.Value))
                        .ToArray();
                }
            }

            public string SelectedID
            {
                // Until a unit is chosen, the first unit in the sorted list is used, or null when
                // there are none.
                get { return selectedID_ ?? Units.Select(x => x.Value).FirstOrDefault(); }
                set
                {
                    selectedID_ = value;
                    RaisePropertyChanged();
                    // Amps depends on SelectedID, so its change is raised as well.
                    RaisePropertyChanged("Amps");
                }
            }

            public AmpInfo[] Amps
            {
                get
                {
                    // An unknown unit gives an empty list. A DAUnit without a Model uses the
                    // document's default amplifier model, and any voltage other than the 70 V and
                    // 50 V values is shown as 100 V.
                    return (XDocMan.Instance.XVX3000Unit(SelectedID)?.Elements("DAUnit") ?? Enumerable.Empty<System.Xml.Linq.XElement>())
                        .OrderBy(x => XDocMan.AttrToInt(x, "ID"))
                        .Select(x => new AmpInfo
                        {
                            ID = x.Attribute("ID")?.Value,
                            Model = AppConst.AmpModelName(x.Attribute("Model")?.Value ?? XDocMan.Instance.DefAmpModel),
                            Wattage = AppConst.AmpWattage(x.Attribute("Model")?.Value ?? XDocMan.Instance.DefAmpModel),
                            SpeakerLineVoltage = x.Attribute("SpeakerLineVoltage")?.Value == AppConst.AMPVolt_070 ? ResourceServiceLib.Properties.Resources.UiCommon_SPLineVol070
                                           : x.Attribute("SpeakerLineVoltage")?.Value == AppConst.AMPVolt_050 ? ResourceServiceLib.Properties.Resources.UiCommon_SPLineVol050
                                           : ResourceServiceLib.Properties.Resources.UiCommon_SPLineVol100,
                        })
                        .ToArray();
                }
            }

            /// <summary>
            /// Any notification while the page is visible refreshes every property, because the
            /// name is null.
            /// </summary>
            protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
            {
                if (ownerIsVisible)
                {
                    RaisePropertyChanged(null);
                }
            }

            /// <summary>
            /// Unlike BasicSetting, this refreshes every time the page is shown, whether or not
            /// anything changed while it was hidden.
            /// </summary>
            protected override void notifyToVisible(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
            {
                RaisePropertyChanged(null);
            }
        }
    }
}
