/*
 * Dialog window that reads, from its DelPMUnitViewModel, the sets of removed unit IDs and their
 * parent unit IDs.
 */
using System.Collections.Generic;

using System.Windows;

namespace MelraRel
{
	/// <summary>DelPMUnit.xaml の相互作用ロジック</summary>
	public partial class DelPMUnit : Window
	{
		public DelPMUnit()
		{
			this.InitializeComponent();
		}

		public HashSet<string> RemovedVxUnit => ((DelPMUnitViewModel)this.DataContext).RemovedVxUnit;
		public HashSet<string> RemovedVxParentUnit => ((DelPMUnitViewModel)this.DataContext).RemovedVxParentUnit;
	}
}
