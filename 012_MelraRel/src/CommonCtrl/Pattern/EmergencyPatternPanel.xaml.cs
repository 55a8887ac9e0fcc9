using System.Windows.Controls;

namespace MelraRel.CommonCtrl.Pattern
{
    /// <summary>
    /// Emergency broadcast pattern page: picks a pattern and edits its name (VXD frame df0047).
    /// </summary>
    public partial class EmergencyPatternPanel : UserControl
    {
        public EmergencyPatternPanel()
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
                get => XDocMan.Instance.Vxd.EmergencyBroadcastPattern[ushort.Parse(patternNo_)]?.Name ?? DataClass.vxd.df0047_EmergencyBroadcastPattern.GetDefName(ushort.Parse(patternNo_));
                set
                {
                    // Setting the name creates the pattern's frame if it does not exist yet.
                    XDocMan.Instance.Vxd.aEmergencyBroadcastPattern(ushort.Parse(patternNo_)).Name = value;
                    XDocMan.Instance.Vxd.IsModified = true;
                    RaisePropertyChanged("PatternName");
                }
            }

            public DataSource() : base(AppConst.EmergencyPatternMax)
            {
            }
        }
    }
}
