/*
 * Code-behind for a WPF user control; its constructor only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using MelraRel.Remote.Unit;
using ResourceServiceLib.Properties;

namespace MelraRel
{
	public partial class FailureSimulation : UserControl
	{
		public FailureSimulation()
		{
			this.InitializeComponent();
		}
	}
}
