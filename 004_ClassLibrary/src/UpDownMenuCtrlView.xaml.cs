using System.Windows;
using System.Windows.Controls;

namespace ClassLibrary
{
    /// <summary>
    /// UpDownMenuCtrlView.xaml 的互動邏輯
    /// </summary>
    public partial class UpDownMenuCtrlView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; behavior comes from bindings to the view model.
        /// </summary>
        public UpDownMenuCtrlView()
        {
            InitializeComponent();
        }
    }
}
