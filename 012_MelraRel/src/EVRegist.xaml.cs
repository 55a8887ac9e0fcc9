using System.Windows.Controls;

namespace MelraRel
{
    /// <summary>
    /// EV登録画面
    /// タブ0: EV音声データ(EvFileRegist)、タブ1: EV音源(EvSourceRegist)。
    /// 不整合画面からの移動はtabControl_とEvSource_を使います。
    /// </summary>
    public partial class EVRegist : UserControl
    {
        public EVRegist()
        {
            InitializeComponent();
        }
    }
}
