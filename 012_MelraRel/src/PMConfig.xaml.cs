/*
 * Clears temporary document state, builds the window, then binds it to a view model for the given
 * Vx and PM IDs.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelraRel
{
    /// <summary>
    /// PMConfig.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PMConfig : Window
    {
        public PMConfig(ushort vxId, ushort pmId)
        {
            XDocMan.TempReset(false);
            InitializeComponent();
            DataContext = new PMConfigViewModel(vxId, pmId);
        }
    }
}
