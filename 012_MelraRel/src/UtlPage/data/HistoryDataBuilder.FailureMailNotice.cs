using System;

using Log;
using ClassLibrary;


namespace MelraRel.UtlPage.data
{
#region FailureMailNotice
    public partial class HistoryDataBuilder
    {
        /// <summary>
        /// メール送信失敗要因情報  要因/内容/詳細
        /// </summary>
        public static partial class FailureMailNotice
        {
            #region Detail
            /// <summary>
            /// No376 メール送信失敗要因情報 詳細部
            /// </summary>
            public static partial class Detail
            {
                /// <summary>
                /// 詳細
                /// </summary>
                public enum eKind
                {
                    /// <summary>
                    /// 正常終了
                    /// </summary>
                    Succeeded = 0,
                    /// <summary>
                    /// SMTP接続失敗
                    /// </summary>
                    Failed_Smtp_Connect,
                    /// <summary>
                    /// 送信失敗
                    /// </summary>
                    Failed_Send,
                    /// <summary>
                    /// DNS接続失敗
                    /// </summary>
                    Failed_Dns_Connect,
                    /// <summary>
                    /// 宛先(ドメイン)不正
                    /// </summary>
                    Failed_Dns_Lookup,
                    /// <summary>
                    /// 認証失敗
                    /// </summary>
                    Failed_Smtp_Auth,
                    /// <summary>
                    /// 送信に失敗しました
                    /// </summary>
                    Failed,
                    /// <summary>
                    /// 通信に必要なリソースの確保に失敗
                    /// </summary>
                    Failed_ResourceShortage,
                    /// <summary>
                    /// メール情報ファイルの内容不正
                    /// </summary>
                    Failed_MailFileError,
                    None = -1,
                }

                /// <summary>
                /// Maps the raw detail value of a mail-send history record to a failure reason.
                /// Only a record whose factor is SendMail and whose first content is SendMail carries
                /// a mail-send detail. Any other factor or content pair yields None, whatever the
                /// value.
                /// </summary>
                public static eKind getKind(Factor.eKind factorKind, Contents1.eKind contents1Kind, int value)
                {
                    eKind ret = eKind.None;
                    try
                    {
                        // Both conditions must hold. A SendMail content under another factor, or a
                        // SendMail record with another content, stays None so that no mail reason
                        // is printed for it.
                        if (factorKind == Factor.eKind.SendMail && contents1Kind == Contents1.eKind.SendMail)
                        {
                            // Device codes 0 to 8 follow the order of the enum members, so 0 is
                            // Succeeded and 8 is Failed_MailFileError. A value outside 0..8,
                            // including a negative one, matches no case and leaves None.
                            switch (value)
                            {
                                case 0:
                                    ret = eKind.Succeeded;
                                    break;
                                case 1:
                                    ret = eKind.Failed_Smtp_Connect;
                                    break;
                                case 2:
                                    ret = eKind.Failed_Send;
                                    break;
                                case 3:
                                    ret = eKind.Failed_Dns_Connect;
                                    break;
                                case 4:
                                    ret = eKind.Failed_Dns_Lookup;
                                    break;
                                case 5:
                                    ret = eKind.Failed_Smtp_Auth;
                                    break;
                                case 6:
                                    ret = eKind.Failed;
                                    break;
                                case 7:
                                    ret = eKind.Failed_ResourceShortage;
                                    break;
                                case 8:
                                    ret = eKind.Failed_MailFileError;
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The failure is logged before it is rethrown, so the caller still sees
                        // it.
                        DetailLog.Write("HistoryDataBuilder.FailureMailNotice.Detail.getKind() e=" + ex);
                        throw ex;
                    }

                    return ret;

                }

                /// <summary>
                /// Returns the localized text for a failure reason. Value is not used in the text.
                /// None yields an empty string rather than a lookup.
                /// </summary>
                public static string build(eKind kind, int Value)
                {
                    string ret = "";
                    try
                    {
                        // None is skipped because it has no resource key. Looking it up would make
                        // the dictionary indexer throw KeyNotFoundException.
                        if (kind != eKind.None)
                        {
                            // Any other kind missing from ResString also throws
                            // KeyNotFoundException. That exception is logged and rethrown below.
                            ret = getString(ResString[kind]);
                        }
                    }
                    catch (Exception ex)
                    {
                        DetailLog.Write("HistoryDataBuilder.FailureMailNotice.Detail.build() e=" + ex);
                        throw ex;
                    }

                    return ret;
                }
            }
            #endregion
        }
    }
#endregion
}
