/*
 * A Q menu entry: it passes the Q index first, then the header, a null command and the turn count
 * and offset to PopupMenuItemViewModel's constructor.
 */
namespace ClassLibrary
{
    /// <summary>
    /// Qメニュー項目のViewModel
    /// MenuSelectCommandはQPopupMenuViewModelで設定するので、ここではnullを渡す
    /// </summary>
    public class QMenuItemViewModel : PopupMenuItemViewModel
    {
        public QMenuItemViewModel(string sHeader, int nQIndex, int nTurnCount, int nTurnOffset)
            : base(nQIndex, sHeader, null, nTurnCount, nTurnOffset)
        {
        }
    }
}
