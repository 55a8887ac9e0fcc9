/*
 * Window that creates its own SystemCombinationRemoveWindowViewModel and exposes it as Model. Its
 * button handler sets DialogResult true, which closes a window opened with ShowDialog.
 */
using System.Windows;

namespace MelraRel
{
    /// <summary>CombineSystemRemoveWindow.xaml の相互作用ロジック</summary>
    public partial class CombineSystemRemoveWindow : Window
	{
		public CombineSystemRemoveWindow()
		{
			this.InitializeComponent();
			DataContext = new SystemCombinationRemoveWindowViewModel();
		}

		public SystemCombinationRemoveWindowViewModel Model => this.DataContext as SystemCombinationRemoveWindowViewModel;


		private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
