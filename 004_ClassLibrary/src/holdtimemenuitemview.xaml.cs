/*
 * Declares a popup menu item that forwards its header and index, with fixed settings, to
 * PopupMenuItemViewModel.
 */
using System.Windows.Controls;
using ResourceServiceLib.Properties;

namespace ClassLibrary
{
    public class VoxHoldtimeMenuItemViewModel : PopupMenuItemViewModel
    {
        public VoxHoldtimeMenuItemViewModel(string sHeader, int nQIndex)
            : base(nQIndex, sHeader, null, 6, 0)
        {
        }
    }
}
