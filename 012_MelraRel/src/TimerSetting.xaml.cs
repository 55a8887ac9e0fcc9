/*
 * User control with no logic beyond loading its XAML.
 */
using System.Windows.Controls;


namespace MelraRel
{
    /// <summary>TimerSetting.xaml の相互作用ロジック</summary>
    public partial class TimerSetting : UserControl
	{
		public TimerSetting()
		{
			this.InitializeComponent();
		}
	}
}
