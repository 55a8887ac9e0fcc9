/*
 * Edits the remote-maintenance connection list, one row per system up to RmtMntManager.DataCount,
 * and preselects the stored system. On OK, every row must parse as an IP address and subnet. The
 * whole list is then written back to the manager, the selected row becomes the active connection,
 * the settings are saved and the main window title is refreshed. Any invalid row aborts the save
 * with nothing changed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using Helper;

namespace MelraRel.SettingPopup.RmtMnt.View
{
    /// <summary>
    /// 遠隔保守の接続先(システム1～RmtMntManager.DataCount のIPアドレス/サブネット)の編集。
    /// 選択したシステムが接続先(RmtMntManager.RmtMnt_Ip/RmtMnt_Subnet)になり、OKでPcDataSettingへ保存する。
    /// </summary>
    public partial class RmtMntView : Window
    {
        public class Row
        {
            public int No { get; set; }
            public string Ip { get; set; }
            public string Subnet { get; set; }
        }

        private readonly List<Row> rows_;

        public RmtMntView()
        {
            InitializeComponent();
            var list = RmtMntManager.Ins.RmtMntDataList;
            // Rows past the stored list get empty text; with three stored entries, rows from No 4
            // on start blank. A null entry gives null text. No is 1-based for display, while the
            // row index stays 0-based.
            rows_ = Enumerable.Range(0, RmtMntManager.DataCount).Select(i => new Row
            {
                No = i + 1,
                Ip = (i < list.Count) ? list[i]?.RmtMnt_Ip?.ToString() : string.Empty,
                Subnet = (i < list.Count) ? list[i]?.RmtMnt_Subnet?.ToString() : string.Empty,
            }).ToList();
            dataGrid_.ItemsSource = rows_;
            // SelectSystem is used directly as a 0-based row index.
            dataGrid_.SelectedIndex = RmtMntManager.Ins.SelectSystem;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Pushes any cell still in edit into its Row, so the loop below reads the typed text.
            dataGrid_.CommitEdit();
            var data = new List<RmtMntManager.RmtMntData>();
            foreach (var row in rows_)
            {
                IPAddress ip, subnet;
                // Blank rows also fail here, so every row up to DataCount must hold values to
                // save. Any text IPAddress.TryParse accepts passes, IPv6 included.
                if (!IPAddress.TryParse(row.Ip, out ip) || !IPAddress.TryParse(row.Subnet, out subnet))
                {
                    MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgInvalidData, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    dataGrid_.SelectedItem = row;
                    return;
                }
                data.Add(new RmtMntManager.RmtMntData(ip, subnet));
            }
            RmtMntManager.Ins.RmtMntDataList = data;
            // With no row selected, system 0 becomes active. data holds one entry per row, so the
            // index is in range whenever DataCount is above 0.
            var select = (dataGrid_.SelectedIndex < 0) ? 0 : dataGrid_.SelectedIndex;
            RmtMntManager.Ins.SelectSystem = select;
            RmtMntManager.Ins.RmtMnt_Ip = data[select].RmtMnt_Ip;
            RmtMntManager.Ins.RmtMnt_Subnet = data[select].RmtMnt_Subnet;
            // Called only after the manager holds the new list, selection, IP and subnet.
            PcDataSetting.Instance.SaveRemoteParam();
            ApplicationContext.Instance.UpdateMainWindowTitle();
            DialogResult = true;
            Close();
        }
    }
}
