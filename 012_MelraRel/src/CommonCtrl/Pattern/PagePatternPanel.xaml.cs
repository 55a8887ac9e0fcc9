using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;

namespace MelraRel.CommonCtrl.Pattern
{
    /// <summary>
    /// Page (general broadcast) pattern page: picks a pattern, edits its name and use, and shows the zones of its output zone pattern.
    /// </summary>
    public partial class PagePatternPanel : UserControl
    {
        public PagePatternPanel()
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
                get => XDocMan.Instance.XGeneralBroadcastPattern(patternNo_, "Name") ?? DefaultElement.GetName(DefaultElement.eNames.eGeneralBroadcastPattern, patternNo_);
                set
                {
                    // Setting the name creates the GeneralBroadcastPattern element if it does not exist yet.
                    XDocMan.Instance.InitPattern_GeneralBroadcastPattern(patternNo_, out bool c)?.SetAttributeValue("Name", value);
                    XDocMan.Instance.IsModified = true;
                    RaisePropertyChanged("PatternName");
                }
            }

            public bool IsEnable
            {
                get => XDocMan.Instance.XGeneralBroadcastPattern(patternNo_, "Enable") == AppConst.Use;
                set
                {
                    XDocMan.Instance.InitPattern_GeneralBroadcastPattern(patternNo_, out bool c)?.SetAttributeValue("Enable", value ? AppConst.Use : AppConst.UnUse);
                    XDocMan.Instance.IsModified = true;
                    RaisePropertyChanged("IsEnable");
                }
            }

            /// <summary>
            /// The zone pattern the pattern outputs to, or NoItem when it outputs to zones.
            /// </summary>
            public string OutputZonePattern
            {
                get => XDocMan.Instance.XGeneralBroadcastPattern(patternNo_)?.Elements("OutputTarget").Where(x => x.Attribute("Kind")?.Value == AppConst.OutputTargetKind_ZonePattern).
                    Elements("ZonePattern").Attributes("No").FirstOrDefault()?.Value ?? AppConst.NoItem;
            }

            public DataSource() : base(AppConst.PagePatternMax)
            {
            }
        }
    }
}
