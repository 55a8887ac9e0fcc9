/*
 * Lists the EV sources read from the XML document as rows of ID, name, type and syllable count.
 * DataSource.Update rebuilds the list when the control becomes visible and when a property change
 * arrives while it is visible. SetEvSourceNo lets another screen refresh the list, then select one
 * source by ID and scroll to it.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace MelraRel
{
    /// <summary>
    /// EV音源の一覧 (EVSetting/EVSource: ID、名称、種別、音声素材の数)
    /// </summary>
    public partial class EvSourceRegist : UserControl
    {
        public EvSourceRegist()
        {
            InitializeComponent();
            var dataSource = new DataSource();
            // The data source's base handler is hooked to this control's visibility so it learns
            // when the control is shown.
            this.IsVisibleChanged += dataSource.IsVisibleChanged;
            this.DataContext = dataSource;
        }

        /// <summary>
        /// EV音源を選択して表示します。(不整合画面からの移動)
        /// </summary>
        /// <param name="no">EV音源のID</param>
        public void SetEvSourceNo(string no)
        {
            var ds = DataContext as DataSource;
            // The list is rebuilt before the search so that a source added since the last refresh
            // can be found; if no row has the ID, nothing is selected.
            ds?.Update();
            var item = ds?.EvSources.FirstOrDefault(x => x.ID == no);
            if (item != null)
            {
                dataGrid_.SelectedItem = item;
                dataGrid_.ScrollIntoView(item);
            }
        }

        public class EvSourceInfo
        {
            public string ID { get; set; }
            public string Name { get; set; }
            public string Type { get; set; }
            public int SyllableCount { get; set; }
        }

        public class DataSource : DataSourceBase
        {
            public EvSourceInfo[] EvSources { get; private set; } = new EvSourceInfo[0];

            public void Update()
            {
                // Rows are sorted by the numeric value of the ID attribute, so ID 10 follows 9
                // rather than 1; a missing attribute gives a null string in the row.
                EvSources = XDocMan.Instance.XEVSource()
                    .OrderBy(x => XDocMan.AttrToInt(x, "ID"))
                    .Select(x => new EvSourceInfo
                    {
                        ID = x.Attribute("ID")?.Value,
                        Name = x.Attribute("Name")?.Value,
                        Type = x.Attribute("Type")?.Value,
                        SyllableCount = x.Elements("Syllable").Count(),
                    })
                    .ToArray();
                RaisePropertyChanged("EvSources");
            }

            protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
            {
                if (ownerIsVisible)
                {
                    Update();
                }
            }

            protected override void notifyToVisible(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
            {
                Update();
            }
        }
    }
}
