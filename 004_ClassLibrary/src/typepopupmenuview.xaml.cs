/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ClassLibrary
{
    /// <summary>
    /// TypePopupMenuView.xaml の相互作用ロジック
    /// </summary>
	public partial class TypePopupMenuView : UserControl
	{
		public TypePopupMenuView()
		{
			this.InitializeComponent();
		}
	}
}
