/*
 * Lets a popup menu's select command pass the chosen index and ask whether choosing is allowed
 * now.
 */
namespace ClassLibrary
{
    /// <summary>
    /// ポップアップメニューのViewModel（PopupMenuSelectCommandから呼ばれる）
    /// </summary>
    public interface IPopupMenuViewModel
    {
        void SetIndex(int nIndex);

        bool CanSelectMenu();
    }
}
