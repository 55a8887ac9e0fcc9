/*
 * Shows a window for one extension unit that works on XDocMan's temporary document. The
 * constructor resets that copy, binds a DataSource carrying the unit ID and flag, and titles the
 * window from the unit's XML element. The button calls TempReset(true) only when the copy is
 * modified and then closes the window, and closing always calls TempReset(false).
 */
using DataClass;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelraRel
{
    public partial class ExtConfig : Window
    {
        /// <param name="UnitID">EXT Unit ID</param>
        /// <param name="IsExtUnit">拡張ユニットかどうか</param>
        public ExtConfig(int UnitID, int TabIndex, bool IsExtUnit)
        {
            XDocMan.TempReset(false);

            // Stored before InitializeComponent, since Window_Initialized reads it to pick the
            // starting tab.
            TabIndex_ = TabIndex;
            InitializeComponent();

            this.DataContext = new DataSource(UnitID, IsExtUnit);

            // For UnitID 3 the path ends in [@ID='3']; with no match, edata is null.
            XElement edata = XDocMan.Temp.Xdoc.XPathSelectElement(string.Format("//VX3000System/SystemPreset/UnitConfig/ExtNWAudioUnit[@ID='{0}']", UnitID));
            Title = XDocMan.GetUnitName(edata, null, true);
        }

        /// <summary>初期選択するタブ</summary>
        private int TabIndex_;

        private void Window_Initialized(object sender, System.EventArgs e)
        {
            vxTab.SelectedIndex = TabIndex_;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (XDocMan.Temp.IsModified == true) { XDocMan.TempReset(true); }
            this.Close();
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            XDocMan.TempReset(false);
        }

        #region DataSource
        public class DataSource : DataSourceBase
        {
            private int UnitID_;
            private XDocument xdoc;
            private bool IsExtUnit_;
            public DataSource(int UnitID, bool extUnit)
            {
                this.xdoc = XDocMan.Temp.Xdoc;
                this.UnitID_ = UnitID;
                this.IsExtUnit_ = extUnit;
            }

            public int UnitID { get { return UnitID_; } }
            public bool IsExtUnit { get { return IsExtUnit_; } }

        }
        #endregion
    }
}
