using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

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

        /// <summary>
        /// The wheel steps the value through the view model's wheel command.
        /// </summary>
        private void UserControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            UpDownMenuCtrlViewModelBase viewModel = DataContext as UpDownMenuCtrlViewModelBase;
            if (viewModel != null)
            {
                viewModel.ValueWheelCmd.Execute(e);
                e.Handled = true;
            }
        }
    }
}
