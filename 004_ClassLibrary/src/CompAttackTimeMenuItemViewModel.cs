/*
 * Menu entry for one attack-time choice, built from a header and index, with a null command that
 * the pop-up assigns later.
 */
namespace ClassLibrary
{
    /// <summary>
    /// アタックタイムメニュー項目のViewModel
    /// MenuSelectCommandはCompAttackTimePopupMenuViewModelで設定するので、ここではnullを渡す
    /// </summary>
    public class CompAttackTimeMenuItemViewModel : PopupMenuItemViewModel
    {
        public CompAttackTimeMenuItemViewModel(string sHeader, int nQIndex)
            : base(nQIndex, sHeader, null, 6)
        {
        }
    }
}
