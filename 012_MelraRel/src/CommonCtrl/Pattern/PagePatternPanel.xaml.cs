using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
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

        public class DataSource : DataSourceBase
        {
            private string patternNo_;

            /// <summary>
            /// Display text counts from 1, the stored value from 0, as in BasePatternPanel.
            /// </summary>
            public ObservableCollection<Tuple<string, string>> PatternNoList { get; } = new ObservableCollection<Tuple<string, string>>(
                Enumerable.Range(0, AppConst.PagePatternMax).Select(i => new Tuple<string, string>((i + 1).ToString(), i.ToString())));

            public string PatternNo
            {
                get => patternNo_;
                set
                {
                    patternNo_ = value;
                    RaisePropertyChanged("");
                }
            }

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

            public DataSource()
            {
                PatternNo = PatternNoList.FirstOrDefault()?.Item2 ?? string.Empty;
            }

            protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
            {
                if (ownerIsVisible)
                {
                    // A document change (new, open) returns to the first pattern; a language
                    // change only refreshes the texts.
                    if (sender is ApplicationContext)
                    {
                        PatternNo = PatternNoList.FirstOrDefault()?.Item2 ?? string.Empty;
                    }
                    else
                    {
                        RaisePropertyChanged("");
                    }
                }
            }

            protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
            {
                // The pattern goes back to the first entry only when something changed while
                // hidden; SetPatternNo clears the flag, so a requested pattern is kept.
                if (propertyChangedDuringHide_)
                {
                    PatternNo = PatternNoList.FirstOrDefault()?.Item2 ?? string.Empty;
                }
                else
                {
                    RaisePropertyChanged("");
                }
                base.notifyToVisible(sender, e);
            }

            public void SetPatternNo(string no)
            {
                // The flag is cleared first so that showing the page does not go back to a
                // refresh of the old pattern.
                propertyChangedDuringHide_ = false;
                PatternNo = no;
            }
        }
    }
}
