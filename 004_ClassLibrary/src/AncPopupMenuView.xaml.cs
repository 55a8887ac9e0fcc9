/*
 * Code-behind for the ANC pop-up menu view; it only loads its markup.
 */
using System.Windows.Controls;

namespace ClassLibrary
{
    public partial class AncPopupMenuView : UserControl
    {
        public AncPopupMenuView()
        {
            InitializeComponent();
        }
    }

}
