/*
 * Code-behind for the volume popup menu control, plus a menu item model that forwards to
 * PopupMenuItemViewModel. The item constructor takes the header first but passes Index first,
 * followed by the header, null, 9 and 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ClassLibrary
{
    /// <summary>
    /// VolumePopupMenuView
    /// </summary>
    public partial class VolumePopupMenuView : UserControl
    {
        public VolumePopupMenuView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// VolumeMenuItem
    /// </summary>
    public class VolumeMenuItemViewModel : PopupMenuItemViewModel
    {
        /// <summary>
        /// constracter
        /// </summary>
        public VolumeMenuItemViewModel(string sHeader, int Index)
            : base(Index, sHeader, null, 9, 0)
        {
        }
    }
}
