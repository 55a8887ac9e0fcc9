/*
 * Holds the input, output and ANC sound-adjustment tabs; when it becomes visible, each tab
 * refreshes its enabled state and an invalid selection moves to the first enabled tab.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelraRel
{
	/// <summary>
	/// SoundAdjSetting.xaml の相互作用ロジック
	/// </summary>
	public partial class SoundAdjSetting : System.Windows.Controls.UserControl
	{
		public SoundAdjSetting()
		{
			InitializeComponent();
		}
		
		public void SetInputSelectedID(int vxid, int ch)
		{
			soundAdjInput_?.SetSelectedID(vxid, ch);
		}


		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if((bool)e.NewValue)
			{
				bool[] flges = new bool[]
				{
					soundAdjInput_.UpdateEnable(),
					soundAdjOutput_.UpdateEnable(),
					soundAdjAnc_.UpdateEnable(),
				};

				// E.g. flags {false, true, true} with tab 0 selected moves to tab 1; with none
				// enabled, IndexOf returns -1 and no tab is selected.
				if(tabControl_.SelectedIndex < 0 || tabControl_.SelectedIndex >= flges.Length || !flges[tabControl_.SelectedIndex])
				{
					// 無効なTabを選択したとき、次の有効なTabを選択
					tabControl_.SelectedIndex = System.Array.IndexOf(flges, true);
				}
			}
		}
	}
}
