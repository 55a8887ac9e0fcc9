/*
 * Menu entry for one ANC choice, built from a header and index; its command is left null for the
 * owning pop-up to assign.
 */
namespace ClassLibrary
{
    /// <summary>
    /// ANCレベルメニュー項目のViewModel
    /// MenuSelectCommandはAncPopupMenuViewModelで設定するので、ここではnullを渡す
    /// </summary>
    public class AncMenuItemViewModel : PopupMenuItemViewModel
    {
        public AncMenuItemViewModel(string sHeader, int Index, bool resourceId = false)
            : base(Index, sHeader, resourceId, null, 9)
        {
        }
    }
}
