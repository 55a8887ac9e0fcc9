/*
 * Code-behind for the attack-time pop-up menu view; it only loads its markup.
 */
using System.Windows.Controls;

namespace ClassLibrary
{
    public partial class CompAttackTimePopupMenuView : UserControl
    {
        public CompAttackTimePopupMenuView()
        {
            InitializeComponent();
        }
    }

}
