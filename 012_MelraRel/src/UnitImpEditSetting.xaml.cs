/*
 * Builds a per-zone impedance grid for one unit taken from the XML system preset, then fills it
 * from remote detection results. The constructor finds the unit by ID, gets the zone count from
 * its model, and adds one DataSource row per zone. A row is read-only when its AudioOutput is
 * unused (with A/B pairing rules for the 3004 model) or when its zone is a LO zone. update()
 * copies state, base wattage and open/short thresholds into the rows, disables GridPanel when the
 * result is not Success, and resets DataContext so that bindings refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Xml.XPath;
using DataClass;
using ResourceServiceLib.Properties;
using MelraRel.UtlPage;
using MelraRel.Remote.Unit;
using static MelraRel.Remote.Data.CmdBuilder;

namespace MelraRel
{
    /// <summary>
	/// UnitImpEditSetting.xaml の相互作用ロジック
	/// </summary>
	public partial class UnitImpEditSetting : UserControl
    {
        /// <summary>
        /// インピーダンス連動係数を格納
        /// </summary>
        public static readonly float IMP_COEFFICIENT = 135.0f;
        /// <summary>
        /// Set once in the constructor from getZone(Model); it bounds both the row-creation loop
        /// and the loop in update().
        /// </summary>
        public int ZoneCount { get; set; }
        public string UnitName { get; set; }
        public string Id { get; set; }
        public string Model { get; set; }
        /// <summary>
        /// One row per zone index from 0 to ZoneCount-1, in index order; the XAML reaches it
        /// through DataContext = this.
        /// </summary>
        private ObservableCollection<DataSource> dataList = new ObservableCollection<DataSource>();
        public ObservableCollection<DataSource> DataList { get { return dataList; } set { dataList = value; } }

        /// <summary>
        /// 対応しているインピーダンスリスト
        /// </summary>
        public class ImpItem
        {
            public int ID { get; set; }
            public string Name { get; set; }
            public override string ToString() { return Name; }
        }

        public class EditData
        {
            public string Zone { get; set; }
            public string InitValue { get; set; }
            public string OpenRange { get; set; }
            public string ShortRange { get; set; }
        }

        public UnitImpEditSetting(string id)
        {
            InitializeComponent();
            // The ID is concatenated into the XPath. If no unit matches, unit is null, Model
            // becomes null, and getZone falls back to 8 zones.
            var unit = XDocManMant.Instance.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + id + "']");
            Model = unit?.Attribute("Model")?.Value;
            UnitName = XDocMan.GetUnitName(unit);
            ZoneCount = getZone(Model);

            Id = id;
            // True only for a 3004 whose LineHowToUse is not UseAsIndividual; in that mode two
            // grid rows share one AudioOutput.
            var isNotIndividual = (Model == AppConst.VXModel_3004 && unit?.Attribute("LineHowToUse")?.Value != AppConst.UseAsIndividual);
            // The dictionary is keyed by unit ID string. Lo holds this unit's LO zones, which are
            // compared against the real zone number, not the row index.
            var loZoneDict = XDocManMant.Instance.GetLoZonesSS(id);
            var Lo = loZoneDict[id];

            for (int i = 0; i < ZoneCount; i++)
            {
                // Placeholders shown before any detection result arrives. "-" fails the float
                // parse in ToOmega, so the ohm column also shows "-".
                var ImpValue = "-";
                var OpenValue = "200";
                var ShortValue = "50";
                var readOnly = false;    // AmpのGridPanelは入力可能
                var isLoZone = false;
                // Equals the row index except on the 3004, where IdxToABZone maps the row to its
                // A/B zone.
                var zone = i; // 実ゾーン
                if (Model == AppConst.VXModel_3004)
                {
                    zone = AppConst.IdxToABZone(i);
                    if (isNotIndividual)
                    {
                        // In paired mode, row i reads AudioOutput i/2. An even row needs only
                        // SpeakerLineUse != UnUse; an odd row also rejects UseAZone. For example,
                        // i=3 with output 1 set to UseAZone matches nothing, so row 3 becomes
                        // read-only.
                        readOnly = unit.XPathSelectElement($"./AudioOutput[@ID='{i / 2}' and ({((i % 2 == 0) ? $"@SpeakerLineUse!='{AppConst.UnUse}'" : $"@SpeakerLineUse!='{AppConst.UnUse}' and @SpeakerLineUse!='{AppConst.UseAZone}'")})]") == null;
                    }
                    else
                    {
                        // In individual mode, the AudioOutput is matched by the real zone ID. A
                        // missing element or an UnUse value makes the row read-only.
                        var zoneid = zone.ToString();
                        var result = unit.Elements("AudioOutput").FirstOrDefault(x => x.Attribute("ID")?.Value == zoneid);
                        readOnly = (result == null || result.Attribute("SpeakerLineUse")?.Value == AppConst.UnUse);
                    }
                }
                else
                {
                    // For other models, the AudioOutput ID is the row index itself. A null unit
                    // also yields null here, so the row is read-only.
                    readOnly = (unit?.XPathSelectElement($"./AudioOutput[@ID='{i}' and @SpeakerLineUse!='{AppConst.UnUse}']") == null);
                }
                // The LO check applies only to rows that are not already read-only, so an unused
                // output never gets IsLoZone. That flag changes the text ImpName shows.
                if (!readOnly && Lo.Contains(zone))
                {
                    readOnly = true;
                    isLoZone = true;
                }
                // The row's Zone is the row index i, not the real zone; update() matches detection
                // data against this index. The status starts at 0 (NONE).
                DataList.Add(new DataSource(Model, i, 0, ImpValue, OpenValue, ShortValue, readOnly, isLoZone));
            }
            this.DataContext = this;
        }

        /// <summary>
        /// データをクリアする
        /// </summary>
        public void ClearData()
        {
            this.DataContext = "";
        }

        /// <summary>
        /// 表示データを更新する
        /// </summary>
        public void ReloadData()
        {
            // Going through an empty value forces every binding to re-evaluate. Assigning the same
            // object again would not raise a DataContext change.
            this.DataContext = "";
            this.DataContext = this;
        }

        /// <summary>
        /// エラーかどうか判定する
        /// (グリッドの表示が無効かどうかで判定)
        /// </summary>
        public bool IsError
        {
            get
            {
                var rc = false;

                // GridPanel.IsEnabled is switched only by update(), so this reports whether the
                // last detection result failed.
                if (!GridPanel.IsEnabled)
                {
                    rc = true;
                }

                return rc;
            }
        }

        /// <summary>
        /// 検出結果から、データ更新
        /// </summary>
        /// <param name="impInitData"></param>
        public void update(RemoteUnit.ImpInitData impInitData)
        {
            // Any result other than Success marks every row as an error.
            var isError = (impInitData.Result != Remote.Windows.RemoteConst.eRemoteResult.Success);
            for (int zone = 0; zone < ZoneCount; zone++)
            {
                var data = DataList.Where(data1 => data1.Zone == zone).FirstOrDefault();
                if (isError)
                {
                    GridPanel.IsEnabled = false;
                    // -1 selects the Error entry of ImpList and blanks the Wattage, OpenRange and
                    // ShortRange getters.
                    data.ImpStatusType = -1;
                }
                else
                {
                    // A row is updated only when both its impedance entry and its threshold entry
                    // exist and are enabled. Otherwise it keeps its previous values. If no row
                    // matches, GridPanel keeps whatever enabled state it already had.
                    var impinfo = impInitData.ImpedanceInfoArray.FirstOrDefault(info => info.ZoneNo == zone);
                    var thrinfo = impInitData.ThresholdInfoArray.FirstOrDefault(info => info.ZoneNo == zone);
                    if ((impinfo != null) && (impinfo.IsEnable) && (thrinfo != null) && (thrinfo.IsEnable) && (data != null))
                    {
                        GridPanel.IsEnabled = true;
                        data.ImpStatusType = impinfo.State;
                        // The BaseWattage setter also recomputes BaseOmega and resets the
                        // displayed Wattage.
                        data.BaseWattage = impinfo.Value;
                        data.ShortRange = "" + thrinfo.Short;
                        data.OpenRange = "" + thrinfo.Open;
                    }
                }
            }
            // Rebinds so that all rows show the new values.
            this.DataContext = "";
            this.DataContext = this;
        }

        /// <summary>
        /// 機種から、ゾーン数を返す
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        static int getZone(string model)
        {
            // Default for null or unlisted models; only "2" gives 16 zones.
            var rc = 8;
            switch (model)
            {
                case "0":
                    rc = 8;
                    break;
                case "1":
                    rc = 8;
                    break;
                case "2":
                    rc = 16;
                    break;
            }
            return rc;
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
        /// Opens or collapses the expander that holds the grid.
        /// </summary>
        public void DoExpand(bool open)
        {
            this.ctlExpander.IsExpanded = open;
        }

        /// <summary>
        /// インピーダンス状態
        /// </summary>
        public enum ImpStatusType
        {
            /// <summary>
            /// Values 0 to 4 are the IDs used by ImpList. The error status -1 is outside this enum.
            /// </summary>
            NONE  = 0,
            NORMAL,
            SHORT,
            OPEN,
            EARTH,
        }
        /// <summary>
        /// One grid row. Every settable property raises change notification through
        /// DataSourceBase.RaisePropertyChanged.
        /// </summary>
        public class DataSource : DataSourceBase
        {

            /// <summary>
            /// インピーダンスリストを返す
            /// </summary>
            public IEnumerable<ImpItem> ImpList
            {
                get
                {
                    if (_itemList == null)
                    {
                        // Built on first access and then shared by all rows, because _itemList is
                        // static. Besides the enum values it adds ID -1 for the error text.
                        _itemList = new[]
                        {
                            new ImpItem { ID = (int)UnitImpEditSetting.ImpStatusType.NONE,    Name = ResourceServiceLib.Properties.Resources.UiImpedance_Item_State_Blank  },
                            new ImpItem { ID = (int)UnitImpEditSetting.ImpStatusType.NORMAL,  Name = ResourceServiceLib.Properties.Resources.UiImpedance_Item_State_Normal },
                            new ImpItem { ID = (int)UnitImpEditSetting.ImpStatusType.SHORT,   Name = ResourceServiceLib.Properties.Resources.UiImpedance_Item_State_Short  },
                            new ImpItem { ID = (int)UnitImpEditSetting.ImpStatusType.OPEN,    Name = ResourceServiceLib.Properties.Resources.UiImpedance_Item_State_Open   },
                            new ImpItem { ID = (int)UnitImpEditSetting.ImpStatusType.EARTH,   Name = ResourceServiceLib.Properties.Resources.UiImpedance_Item_State_Earth  },
                            new ImpItem { ID = -1,                                            Name = ResourceServiceLib.Properties.Resources.UiImpedance_Item_State_Error  }
                        };
                    }

                    return _itemList;
                }
            }

            private static IEnumerable<ImpItem> _itemList;
            private int _status;
            public int ImpStatusType
            {
                get
                {
                    return _status;
                }
                set
                {
                    _status = value;
                    // ImpName is derived from the status, so it is notified whenever the status
                    // changes.
                    this.RaisePropertyChanged("ImpName");
                }
            }
            public string ImpName
            {
                get
                {
                    // Order of precedence: LO text first, then the status name for editable rows,
                    // then the unused text for read-only rows.
                    if (IsLoZone)
                    {
                        return ResourceServiceLib.Properties.Resources.UiImpedance_Item_State_VX300LO;
                    }
                    else if (IsReadOnly == false)
                    {
                        // The status must be one of the IDs in ImpList. First throws
                        // InvalidOperationException when nothing matches.
                        var rc = ImpList.Where(p => p.ID == ImpStatusType).First()?.Name;
                        return rc;
                    }
                    else
                    {
                        return ResourceServiceLib.Properties.Resources.UiUnitStatus_Configuration_Unused;
                    }
                }
            }

            private string BaseWattage_;    // 内部データはベース値Wで保持する
            public string BaseWattage
            {
                get { return BaseWattage_; }
                set { 
                    BaseWattage_ = value;
                    // For example, "2" becomes 2 × 135 = "270".
                    BaseOmega    = ToOmega(BaseWattage);  // Ωも更新
                    RaisePropertyChanged("BaseWattage");  // Wも変更通知する
                    RaisePropertyChanged("BaseOmega");    // Ωも変更通知する

                    // 利用者に表示する方(Wattage,Omega)も変更通知しておく
                    Wattage = BaseWattage;
                }
            }
            public string BaseOmega { get; private set; }

            private string _wattage;
            public string Wattage
            {
                get
                {
                    var rc = "";
                    // Blank while the row is in the error state (-1).
                    if (ImpStatusType != -1)
                    {
                        rc = _wattage;
                    }
                    return rc;
                }
                // Omega is computed from Wattage, so both are notified.
                set { _wattage = value; RaisePropertyChanged("Wattage"); RaisePropertyChanged("Omega"); }
            }
            public string Omega
            {
                get { return ToOmega(Wattage); }
                set
                {
                    // Restoring the exact base string avoids a trip through float division, which
                    // could give a slightly different wattage text.
                    if (value == BaseOmega)
                    {
                        // Ωの表示値が、内部値(Base値)と同じなら生値でWを決定する
                        this.Wattage = this.BaseWattage;
                    }
                    else
                    {
                        // Non-numeric or negative input gives "-".
                        this.Wattage = ToWattage(value);
                    }
                }
            }

            /// <summary>
            /// Ω(オーム)に変換
            /// </summary>
            /// <param name="wattage"></param>
            /// <returns></returns>
            public static string ToOmega(string wattage)
            {
                float f;
                // float.TryParse uses the current culture. Non-numeric or negative input is
                // returned unchanged, so "-" stays "-".
                if (float.TryParse(wattage, out f) && (f >= 0))
                {
                    // For example, "1.5" becomes 202.5.
                    return ((float)(f * IMP_COEFFICIENT)).ToString();
                }
                else
                {
                    return wattage;
                }
            }

            /// <summary>
            /// W(ワット)に変換
            /// </summary>
            /// <param name="omega"></param>
            /// <returns></returns>
            public static string ToWattage(string omega)
            {
                float f;
                if (float.TryParse(omega, out f) && (f >= 0))
                {
                    // For example, "270" becomes "2".
                    return ((float)(f / IMP_COEFFICIENT)).ToString();
                }
                else
                {
                    return "-";
                }
            }

            public bool IsReadOnly { get; set; }
            public bool IsLoZone { get; set; }


            private string _openRange;
            public string OpenRange
            {
                get
                {
                    // Blank in the error state, like Wattage.
                    var rc = "";
                    if (ImpStatusType != -1)
                    {
                        rc = _openRange;
                    }
                    return rc;
                }
                set { _openRange = value; RaisePropertyChanged("OpenRange"); }
            }
            private string _shortRange;
            public string ShortRange
            {
                get
                {
                    // Blank in the error state, like Wattage.
                    var rc = "";
                    if (ImpStatusType != -1)
                    {
                        rc = _shortRange;
                    }
                    return rc;
                }
                set { _shortRange = value; RaisePropertyChanged("ShortRange"); }
            }
            public string ZoneString {
                get
                {
                    // getZoneName takes the 1-based zone number, so row 0 is shown as zone 1.
                    string rc = XDocMan.getZoneName(ModelId, Zone + 1);
                    return rc;
                }
            }

            public string ModelId { get; set; }
            private int _zone;
            /// <summary>
            /// ZoneString depends on Zone, so it is notified too.
            /// </summary>
            public int Zone { get { return _zone; } set { _zone = value;  this.RaisePropertyChanged("ZoneString"); } }

            /// <summary>
            /// The chained constructor runs first, so IsReadOnly and IsLoZone are already set when
            /// assigning ImpStatusType raises the ImpName notification.
            /// </summary>
            public DataSource(string modelId, int zone, int impStatus, string wattage, string openRange, string shorRange, bool readOnly, bool isLo)
                                            : this(modelId, zone, openRange, shorRange, readOnly, isLo)
            {
                ImpStatusType = impStatus;
                BaseWattage = wattage;
            }

            /// <summary>
            /// Without a status argument, _status stays 0 (NONE) and BaseWattage stays null.
            /// </summary>
            public DataSource(string modelId, int zone, string openRange, string shorRange, bool readOnly, bool isLo)
            {
                ModelId = modelId;
                Zone = zone;
                OpenRange = openRange;
                ShortRange = shorRange;
                IsReadOnly = readOnly;
                IsLoZone = isLo;
            }
        }


    }
}
