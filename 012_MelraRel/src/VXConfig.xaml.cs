using System.Windows;

namespace MelraRel
{
    /// <summary>
    /// VX-3000本体の設定ウィンドウ
    /// タブ0: 本体(制御入出力)、1: 音声入力、2: 音声出力。作業用ドキュメント(XDocMan.Temp)を編集し、[OK]で確定します。
    /// </summary>
    public partial class VXConfig : Window
    {
        /// <param name="UnitID">VX-3000本体のID</param>
        /// <param name="TabIndex">初期選択するタブ</param>
        public VXConfig(int UnitID, int TabIndex)
        {
            // Discard pending edits first so the pages read a fresh temp document.
            XDocMan.TempReset(false);

            // Set before InitializeComponent, because the XAML's Initialized handler reads it.
            TabIndex_ = TabIndex;
            InitializeComponent();

            this.DataContext = new DataSource(UnitID.ToString());
            Title = XDocMan.GetUnitName(XDocMan.Temp.XVX3000Unit(UnitID.ToString()), null, true);
        }

        /// <summary>初期選択するタブ</summary>
        private int TabIndex_;

        private void Window_Initialized(object sender, System.EventArgs e)
        {
            vxTab.SelectedIndex = TabIndex_;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Commits only when something changed.
            if (XDocMan.Temp.IsModified == true) { XDocMan.TempReset(true); }
            this.Close();
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            // After OK the edits are already committed; otherwise they are dropped.
            XDocMan.TempReset(false);
        }

        public class DataSource
        {
            public string UnitID { get; }

            public DataSource(string unitID)
            {
                UnitID = unitID;
            }
        }
    }
}
