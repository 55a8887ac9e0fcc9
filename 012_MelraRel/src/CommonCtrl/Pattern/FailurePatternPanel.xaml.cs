using System.Windows.Controls;

namespace MelraRel.CommonCtrl.Pattern
{
    /// <summary>
    /// Failure output pattern page: picks a pattern, edits its name and shows its status output (VXD frame df004D).
    /// </summary>
    public partial class FailurePatternPanel : UserControl
    {
        public FailurePatternPanel()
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
                get => XDocMan.Instance.Vxd.FailurePattern[ushort.Parse(patternNo_)]?.Name ?? DataClass.vxd.df004D_FailurePattern.GetDefName(ushort.Parse(patternNo_));
                set
                {
                    // Setting the name creates the pattern's frame if it does not exist yet.
                    XDocMan.Instance.Vxd.aFailurePattern(ushort.Parse(patternNo_)).Name = value;
                    XDocMan.Instance.Vxd.IsModified = true;
                    RaisePropertyChanged("PatternName");
                }
            }

            public bool IsStatusOutputEnable
            {
                get => XDocMan.Instance.Vxd.FailurePattern[ushort.Parse(patternNo_)]?.StatusOutputEnable ?? false;
            }

            public DataSource() : base(AppConst.FailurePatternMax)
            {
            }
        }
    }
}
