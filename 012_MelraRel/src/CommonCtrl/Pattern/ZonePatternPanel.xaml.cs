using System.Windows.Controls;

namespace MelraRel.CommonCtrl.Pattern
{
    /// <summary>
    /// Zone pattern page: picks a zone pattern, edits its name and shows its zones.
    /// </summary>
    public partial class ZonePatternPanel : UserControl
    {
        public ZonePatternPanel()
        {
            InitializeComponent();
            DataSource ds = new DataSource();
            IsVisibleChanged += ds.IsVisibleChanged;
            DataContext = ds;
        }

        public void SetPatternNo(string no)
        {
            (DataContext as DataSource)?.SetPatternNo(no);
        }

        public class DataSource : PatternPanelDataSource
        {
            public string PatternName
            {
                get => XDocMan.Instance.XZonePattern(patternNo_, "Name") ?? DefaultElement.GetName(DefaultElement.eNames.eZonePattern, patternNo_);
                set
                {
                    // Setting the name creates the ZonePattern element if it does not exist yet.
                    XDocMan.Instance.InitPattern_ZonePattern(patternNo_, out bool c)?.SetAttributeValue("Name", value);
                    XDocMan.Instance.IsModified = true;
                    RaisePropertyChanged("PatternName");
                }
            }

            public DataSource() : base(AppConst.ZonePatternMax)
            {
            }
        }
    }
}
