/*
 * Dialog window whose AddedVxUnit returns the unit ID currently selected in its AddCTUnitViewModel
 * data context.
 */
using System.Windows;
using System.Windows.Controls;
using Helper;
using ResourceServiceLib.Properties;


namespace MelraRel
{
	/// <summary>AddCTUnit.xaml の相互作用ロジック</summary>
	public partial class AddCTUnit : Window
	{
		public AddCTUnit()
		{
			this.InitializeComponent();
		}

		public ushort AddedVxUnit => ((AddCTUnitViewModel)this.DataContext).VxUnitID;
	}
}
