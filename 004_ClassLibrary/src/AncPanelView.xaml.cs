/*
 * Code-behind for a user control; its constructor only loads the content defined in the paired
 * XAML.
 */
using System.Windows.Controls;

namespace ClassLibrary
{
    /// <summary>
    /// AncPanelView.xaml 的互動邏輯
    /// </summary>
    public partial class AncPanelView : UserControl
    {
        public AncPanelView()
        {
            InitializeComponent();            
        }        
    }
}
