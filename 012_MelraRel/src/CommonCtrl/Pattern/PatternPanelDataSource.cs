using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace MelraRel.CommonCtrl.Pattern
{
    /// <summary>
    /// The pattern choice that the zone, page, emergency and failure pattern pages share: the
    /// pattern numbers, the chosen one, and the return to the first pattern after a document change.
    /// </summary>
    public abstract class PatternPanelDataSource : DataSourceBase
    {
        protected string patternNo_;

        /// <summary>
        /// Display text counts from 1, the stored value from 0, as in BasePatternPanel.
        /// </summary>
        public ObservableCollection<Tuple<string, string>> PatternNoList { get; }

        public string PatternNo
        {
            get => patternNo_;
            set
            {
                patternNo_ = value;
                RaisePropertyChanged("");
            }
        }

        protected PatternPanelDataSource(int patternMax)
        {
            PatternNoList = new ObservableCollection<Tuple<string, string>>(
                Enumerable.Range(0, patternMax).Select(i => new Tuple<string, string>((i + 1).ToString(), i.ToString())));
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
