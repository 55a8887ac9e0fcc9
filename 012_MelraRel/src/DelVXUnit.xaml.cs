/*
 * A dialog that lists every VX-3000Unit element of the shared XDocMan document as a checkbox row
 * and deletes the units the user ticks. DataSource reads the rows once, sorted by ID, when the
 * window is built. checkBox_Checked makes rows sharing an ExID follow their parent row.
 * Button_Click removes each ticked element from the document, resets its unit tags and marks the
 * document modified. It then publishes the removed IDs and parent IDs through two sets that the
 * caller can read after the window closes. Both sets stay empty when nothing was removed.
 */
using DataClass;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelraRel
{
    /// <summary>
    /// DelVXUnit.xaml の相互作用ロジック
    /// </summary>
    public partial class DelVXUnit : Window
    {
        /// <summary>
        /// Holds the IDs removed by the button click; it is empty before the click and when no
        /// element was removed.
        /// </summary>
        public HashSet<string> RemovedVxUnit { get; private set; }
        /// <summary>
        /// The ExtendedParentID of every removed unit. A unit without that attribute adds its own
        /// ID here.
        /// </summary>
        public HashSet<string> RemovedVxParentUnit { get; private set; }

        public DelVXUnit()
        {
            RemovedVxUnit = new HashSet<string>();
            RemovedVxParentUnit = new HashSet<string>();
            // The DataContext is set before InitializeComponent, so the row list already exists
            // when the XAML bindings load.
            this.DataContext = new DataSource();
            InitializeComponent();
        }

        /// <summary>
        /// Reads item.IsChecked rather than the event type, so the same logic covers ticking and
        /// unticking.
        /// </summary>
        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            var item = (ChkBox)((FrameworkElement)e.Source).DataContext;
            var data = (DataSource)this.DataContext;
            // A parent row is one whose ID text equals its ExID. Example: row 3 with ExID "3" is a
            // parent, and rows 5 and 6 with ExID "3" follow it.
            if (item.ID.ToString() == item.ExID)
            {
                foreach (var chk in data.ChkBoxs)
                {
                    if (item.ExID == chk.ExID)
                    {
                        if (chk.ExID != chk.ID.ToString())
                        {
                            if (item.IsChecked)
                            {
                                // Children of a ticked parent are forced on and locked, so they
                                // cannot be deleted separately from it; unticking the parent
                                // clears and unlocks them.
                                chk.IsChecked = true;
                                chk.IsEnabled = false;
                            }
                            else
                            {
                                chk.IsChecked = false;
                                chk.IsEnabled = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // For non-parent rows the current value is written back, which only raises
                // PropertyChanged again.
                if (item.IsChecked)
                {
                    item.IsChecked = true;
                }
                else
                {
                    item.IsChecked = false;
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Edits apply directly to the shared document, not to a copy.
            var xdoc = XDocMan.Instance.Xdoc;
            var data = (DataSource)this.DataContext;

            var changed = false;
            var unitID = new HashSet<string>();
            var exUnitID = new HashSet<string>();
            foreach (var chk in data.ChkBoxs)
            {
                if (chk.IsChecked)
                {
                    // The XPath is built from the integer ID, so only elements whose ID attribute
                    // text matches exactly are found.
                    var xpath = string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']", chk.ID);
                    var e_ = xdoc.XPathSelectElement(xpath);
                    if (e_ != null)
                    {
                        // A unit without ExtendedParentID is its own parent.
                        var exId = e_.Attribute("ExtendedParentID")?.Value ?? chk.ID.ToString();
                        // The parent ID is read before Remove, while the element is still
                        // available.
                        exUnitID.Add(exId);
                        e_.Remove();
                        var unit_id = chk.ID.ToString();
                        // Every tag of the unit is reset to blank. The last argument is true only
                        // in Simple setting mode.
                        XDocMan.Instance.ResetUnitTag(unit_id, exId, true, PcDataSetting.Instance.SettingMode == SettingMode.Simple); //ユニットのタグを全て空白で更新する。
                        changed = true;
                        unitID.Add(unit_id);
                    }
                }
            }
            // If no ticked row matched an element, the modified flags and both result sets are
            // left untouched.
            if (changed)
            {
                XDocMan.Instance.IsModified = true;
                XDocMan.Instance.IsEventSettingEnable = true;
                // The sets are replaced, not merged, so they reflect only this click.
                RemovedVxUnit = unitID;
                RemovedVxParentUnit = exUnitID;
            }
            // Closes whether or not anything was removed; no DialogResult is set.
            Close();
        }

        public class DataSource : DataSourceBase
        {
            public List<ChkBox> ChkBoxs { get; set; }

            public DataSource()
            {
                // The list is built once here, so later changes to the document are not shown.
                ChkBoxs = GetVXUnitInfo();
            }

            public List<ChkBox> GetVXUnitInfo()
            {
                var chkInfoList = new List<ChkBox>();

                chkInfoList = new List<ChkBox>();

                var xdoc = XDocMan.Instance.Xdoc;

                var xpath = "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit";
                var vxUnits = xdoc.XPathSelectElements(xpath);
                foreach (var vxUnit in vxUnits)
                {
                    var id = vxUnit.Attribute("ID");
                    var exID = vxUnit.Attribute("ExtendedParentID");
                    var name = XDocMan.GetUnitName(vxUnit, null, true);
                    var enbale = true;
                    // The unit with ID "0" is listed but starts disabled, so the user cannot tick
                    // it directly.
                    if ("0" == id.Value)
                    {
                        enbale = false;
                    }

                    // This requires an ID on every unit; ExtendedParentID is optional and a unit
                    // without it is its own parent. If the ID is missing or not an integer, the
                    // dialog fails to open.
                    var info = new ChkBox(name, false, int.Parse(id.Value), exID?.Value ?? id.Value, enbale);
                    chkInfoList.Add(info);
                }
                // Sorts ascending by ID by subtracting one ID from the other.
                chkInfoList.Sort((a, b) => { return (a.ID - b.ID); });
                return chkInfoList;
            }


        }


        /// <summary>
        /// One bindable row. Only IsChecked and IsEnabled raise change notifications, so a change
        /// to Name, ID or ExID after binding does not update the display.
        /// </summary>
        public class ChkBox : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            public string Name { set; get; }

            bool _IsChecked;
            public bool IsChecked
            {
                get { return _IsChecked; }
                set
                {
                    _IsChecked = value;
                    if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("IsChecked"));
                }
            }
            public int ID { set; get; }

            public string ExID { set; get; }
            bool _IsEnabled;
            public bool IsEnabled
            {
                get { return _IsEnabled; }
                set
                {
                    _IsEnabled = value;
                    if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("IsEnabled"));
                }
            }
            public ChkBox(string name, bool check, int id, string exid, bool enable)
            {
                this.Name = name;
                // Backing fields are set directly, so building a row raises no change events.
                this._IsChecked = check;
                this.ID = id;
                this.ExID = exid;
                this._IsEnabled = enable;
            }
        }
    }
}
