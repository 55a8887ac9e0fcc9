/*
 * Dialog window whose AddedVxUnit returns the unit ID selected in its AddPMUnitViewModel.
 */
using System.Windows;

namespace MelraRel
{
	/// <summary>AddPMUnit.xaml の相互作用ロジック</summary>
	public partial class AddPMUnit : Window
	{
		public AddPMUnit()
		{
			this.InitializeComponent();
		}


		public ushort AddedVxUnit => ((AddPMUnitViewModel)this.DataContext).VxUnitID;
	}
}
