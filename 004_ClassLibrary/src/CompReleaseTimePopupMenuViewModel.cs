/*
 * Builds a fixed list of seventeen release-time entries, each pairing a label with its index, and
 * ties the menu to a CompData through the base constructor. The entries reuse the attack-time item
 * type. The list is a public field, created fresh for each instance.
 */
using System.Collections.ObjectModel;

namespace ClassLibrary
{
    /// <summary>
    /// リリースタイム選択ポップアップメニュー用のViewModel項目（インデックス = CompData.ReleaseTime、単位ms）
    /// </summary>
    public class CompReleaseTimePopupMenuViewModel : DataViewModelBase
    {
        /// <summary>
        /// An entry's index is its position, so inserting or reordering entries shifts which label
        /// a stored ReleaseTime shows. For example, index 4 shows "100". The labels are plain text
        /// and are not parsed.
        /// </summary>
        public ObservableCollection<CompAttackTimeMenuItemViewModel> _CompReleaseTimeMenuList = new ObservableCollection<CompAttackTimeMenuItemViewModel>()
        {
            new CompAttackTimeMenuItemViewModel("10", 0),
            new CompAttackTimeMenuItemViewModel("20", 1),
            new CompAttackTimeMenuItemViewModel("50", 2),
            new CompAttackTimeMenuItemViewModel("70", 3),
            new CompAttackTimeMenuItemViewModel("100", 4),
            new CompAttackTimeMenuItemViewModel("120", 5),
            new CompAttackTimeMenuItemViewModel("150", 6),
            new CompAttackTimeMenuItemViewModel("200", 7),
            new CompAttackTimeMenuItemViewModel("250", 8),
            new CompAttackTimeMenuItemViewModel("300", 9),
            new CompAttackTimeMenuItemViewModel("500", 10),
            new CompAttackTimeMenuItemViewModel("700", 11),
            new CompAttackTimeMenuItemViewModel("1000", 12),
            new CompAttackTimeMenuItemViewModel("2000", 13),
            new CompAttackTimeMenuItemViewModel("3000", 14),
            new CompAttackTimeMenuItemViewModel("5000", 15),
            new CompAttackTimeMenuItemViewModel("10000", 16)
        };

        /// <summary>
        /// Adds nothing of its own. The base constructor subscribes
        /// DataModel_NotifyPropertyChanged, which is not overridden here, to the data's
        /// PropertyChanged.
        /// </summary>
        public CompReleaseTimePopupMenuViewModel(CompData data)
            : base(data)
        {
        }
    }
}
