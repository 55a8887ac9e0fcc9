/*
 * Dialog window that reads, from its DelCTUnitViewModel, the sets of unit IDs that lost CTs and
 * those units' parent IDs.
 */
using System.Collections.Generic;

using System.Windows;

namespace MelraRel
{
	/// <summary>DelCTUnit.xaml の相互作用ロジック</summary>
	public partial class DelCTUnit : Window
	{
		public DelCTUnit()
		{
			this.InitializeComponent();
		}

		public HashSet<string> RemovedVxUnit => ((DelCTUnitViewModel)this.DataContext).RemovedVxUnit;
		public HashSet<string> RemovedVxParentUnit => ((DelCTUnitViewModel)this.DataContext).RemovedVxParentUnit;
	}
}
