/*
 * Defines the enumerations shared by the remote operations: the result code of an operation, the
 * yes or no answer of a confirmation dialog, and the kind of dialog to show.
 */
namespace MelraRel.Remote.Windows
{
    /// <summary>
    /// リモート操作の定数
    /// </summary>
    public static class RemoteConst
    {
        /// <summary>
        /// リモート操作結果
        /// </summary>
        public enum eRemoteResult
        {
            /// <summary>
            /// No member has an explicit value, so the values follow declaration order from 0:
            /// Success is 0 and UploadSkipped is 9.
            /// </summary>
            Success,
            SuccessWarrning,
            ConnectFail,
            RemoteFail,
            RemoteFailNotSettingFile,
            AuthFail,
            Canceled,
            UploadComplete,
            UploadFail,
            UploadSkipped,
        }

        /// <summary>
        /// 確認ダイアログの結果
        /// </summary>
        public enum ConfirmResult
        {
            Yes,
            No,
        }

        /// <summary>
        /// 確認ダイアログの種類
        /// </summary>
        public enum RemoteWindowType
        {
            showConnectErrorMessageDialog,
            showConfirmConnectionDialog,
            showConfirmBeforeUploadingDialog,
            showConfirmBeforeUploadingSaveCurrrentSettingDialog,
            showConfirmSaveSettingDialog,
            showConfirmReceiveConfigSaveSettingDialog,
            Anc_showConfirmMeasureDialog,
            Anc_showConfirmApplyMaxLevelDialog,
            Anc_showConfirmApplyMinLevelDialog,
        }
    }
}
