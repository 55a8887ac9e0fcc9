/*
 * Shows a modal message box for a remote-operation window type and reduces its answer to a two-way
 * confirmation result. The switch picks the message resource, buttons and icon for each type, and
 * the box is titled with the application name.
 */
using System.Windows;
using ResourceServiceLib.Properties;

namespace MelraRel.Remote.Windows
{
    /// <summary>
    /// リモート操作の確認ダイアログ（MessageBox で表示する）
    /// </summary>
    public static class RemoteConfirmDialog
    {
        /// <summary>
        /// 種類に応じた確認ダイアログを表示する。OK/はい なら Yes、それ以外は No。
        /// </summary>
        public static RemoteConst.ConfirmResult show(RemoteConst.RemoteWindowType type)
        {
            string message;
            // Defaults kept by the cases that do not override them: OK/Cancel buttons with a
            // question icon.
            MessageBoxButton button = MessageBoxButton.OKCancel;
            MessageBoxImage image = MessageBoxImage.Question;
            switch (type)
            {
                // The connection error and failed-leader-connection notices offer only OK, so
                // pressing it is reported as Yes.
                case RemoteConst.RemoteWindowType.showConnectErrorMessageDialog:
                    message = Resources.Message_Network_ConnectErrCommon;
                    button = MessageBoxButton.OK;
                    image = MessageBoxImage.Error;
                    break;
                case RemoteConst.RemoteWindowType.showConfirmConnectionDialog:
                    // 接続確認（リーダー接続に失敗したとき）
                    message = Resources.Message_Network_Common_Fail_connection;
                    button = MessageBoxButton.OK;
                    image = MessageBoxImage.Warning;
                    break;
                case RemoteConst.RemoteWindowType.showConfirmBeforeUploadingDialog:
                    // 設定値アップロード確認
                    message = Resources.Message_Remote_ConfirmUpload;
                    break;
                case RemoteConst.RemoteWindowType.showConfirmBeforeUploadingSaveCurrrentSettingDialog:
                    // アップロード後に現在データを保存します
                    message = Resources.Message_Remote_ConfirmUploadSaveCurrent;
                    image = MessageBoxImage.Warning;
                    break;
                case RemoteConst.RemoteWindowType.Anc_showConfirmMeasureDialog:
                    // 選択したチャンネルを測定し、測定結果に基づき調整を行います。
                    message = Resources.Message_Anc_ConfirmMeasure;
                    break;
                // Max-level and min-level checks share one message; nothing in this method tells
                // them apart.
                case RemoteConst.RemoteWindowType.Anc_showConfirmApplyMaxLevelDialog:
                case RemoteConst.RemoteWindowType.Anc_showConfirmApplyMinLevelDialog:
                    // 測定を行い、音圧レベルを測定をもとに自動調整します。
                    message = Resources.Message_Anc_ConfirmApplyLevel;
                    break;
                // Every other window type, including any not listed above, falls back to a save
                // prompt with Yes/No buttons.
                default:
                    // 保存確認
                    message = Resources.MsgSaveConfirmation;
                    button = MessageBoxButton.YesNo;
                    break;
            }
            MessageBoxResult result = MessageBox.Show(message, ApplicationContext.Instance.ApplicationName, button, image);
            // OK and Yes both map to Yes; Cancel, No and any other result map to No.
            return (result == MessageBoxResult.OK || result == MessageBoxResult.Yes) ? RemoteConst.ConfirmResult.Yes : RemoteConst.ConfirmResult.No;
        }
    }
}
