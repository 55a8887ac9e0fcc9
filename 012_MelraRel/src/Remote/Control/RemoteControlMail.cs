/*
 * Runs a test send of a notification mail and fetches the sent-mail history list, each inside a
 * modal progress dialog shown from the UI. SendTestMail hands the protected sendTestMail to a
 * Progress dialog, rethrows any error the dialog holds, and returns its Result. sendTestMail
 * checks the SMTP, sender and recipient settings, resolves the SMTP host through the configured
 * DNS server when it is not a literal IP, then tries each address in turn until a send succeeds.
 * ReceiveMailLog wraps receiveMailLog the same way, asking the connected leader unit for its mail
 * list. Result pairs a ResultCode with optional detail text, and its ShowResultMessage methods
 * turn that pair into a warning box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelraRel.Remote.Data;
using MelraRel.Remote.Unit;
using System.Net;
using System.Net.Mail;
using System.Windows;

namespace MelraRel.Remote.Control
{
    /// <summary>
    /// リモート制御：メール通報設定
    /// </summary>
    public class RemoteControlMail : RemoteControlSettingBase
    {
        /// <summary>
        /// SMTPサーバのアドレス
        /// </summary>
        public string SmtpAddress { get; set; }
        /// <summary>
        /// SMTPサーバのポート
        /// </summary>
        public int SmtpPort { get; set; }
        /// <summary>
        /// SMTP認証用ユーザID
        /// </summary>
        public string SmtpUserID { get; set; }
        /// <summary>
        /// SMTP認証用パスワード
        /// </summary>
        public string SmtpPassword { get; set; }
        /// <summary>
        /// DNSサーバのアドレス
        /// </summary>
        public string DnsAddress { get; set; }
        /// <summary>
        /// DNSサーバのポート
        /// </summary>
        public int DnsPort { get; set; } = 53;
        /// <summary>
        /// 差出人のメールアドレス（試験用固定）
        /// </summary>
        public MailAddress Sender { get; set; }
        /// <summary>
        /// 宛先のメールアドレス（試験用固定）
        /// </summary>
        public MailAddress[] Recipient { get; set; }
        /// <summary>
        /// 件名
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// 本文
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// テストメールを送信
        /// </summary>
        /// <returns>処理結果</returns>
        public Result SendTestMail()
        {
            Log.DetailLog.Write("メール送信テスト開始");

            // The lambda gives the dialog itself to sendTestMail as its progress argument;
            // ShowDialog blocks until the dialog closes, and only then are Error and Result read.
            var dialog = new Progress<Result>(ProgressWaitDialog.MessageType.MailSendTestMail, (p) => sendTestMail(p));
            // SingleOrDefault yields null when no window is active, and the dialog is then shown
            // without an owner.
            dialog.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            dialog.ShowDialog();
            // An exception held by the dialog is rethrown here, so callers get failures of the
            // work as exceptions rather than as a Result.
            if (dialog.Error  != null)
            {
                throw dialog.Error;
            }

            return dialog.Result;
        }
        /// <summary>
        /// テストメールを送信
        /// </summary>
        /// <returns>処理結果</returns>
        protected Result sendTestMail(Progress<Result> progress)
        {
            // Starts as Failed with an empty detail. Later Set calls that pass no detail keep
            // whatever detail is already stored.
            var ret = new Result(Result.ResultCode.Failed, string.Empty);

            // A null or empty host and a port of 0 both count as unset.
            if (string.IsNullOrEmpty(SmtpAddress) || (SmtpPort == 0))
            {
                ret.Set(Result.ResultCode.ParameterError);
                Log.DetailLog.Write("SendTestMail [InvalidParameter]");
                return ret;
            }
            // A sender and at least one recipient are required before any network work starts.
            if ((this.Recipient == null) || (!this.Recipient.Any()) || (this.Sender == null))
            {
                ret.Set(Result.ResultCode.ParameterError);
                Log.DetailLog.Write("SendTestMail [InvalidParameter]");
                return ret;
            }

            string[] ipAddresses = null;
            IPAddress  smtpIPAddress;
            if (IPAddress.TryParse(SmtpAddress, out smtpIPAddress))
            {
                ipAddresses = new string[] { SmtpAddress };
            }
            else
            {
                //SMTPサーバ名正引き
                if (string.IsNullOrEmpty(DnsAddress) || (DnsPort == 0))
                {
                    ret.Set(Result.ResultCode.ParameterError);
                    Log.DetailLog.Write("SendTestMail [InvalidParameter]");
                    return ret;
                }

                try
                {
                    // Any exception raised in this block is reported as DnsLookupError, with the
                    // exception message as detail. An empty result array also gives
                    // DnsLookupError, but with no detail.
                    ipAddresses = MelraRel.Remote.Data.DNS.LookupDns(
                        SmtpAddress, 1, DnsAddress, DnsPort);
                    if (ipAddresses.Length == 0)
                    {
                        ret.Set(Result.ResultCode.DnsLookupError);
                        Log.DetailLog.Write("SendTestMail [DnsLookupError] : Non IP");
                        return  ret;
                    }
                }
                catch (Exception e)
                {
                    ret.Set(Result.ResultCode.DnsLookupError, e.Message);
                    Log.DetailLog.Write("SendTestMail [DnsLookupError] : " + e.ToString());
                    return ret;
                }
            }

            // One client serves every candidate address. Port and credentials stay fixed, and only
            // Host changes between attempts.
            using (var smtp = new SmtpClient())
            {
                smtp.Port = SmtpPort;
                smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                // Credentials are set only when a user ID is given, and a null password is sent as
                // an empty string.
                if (!string.IsNullOrEmpty(SmtpUserID))
                {
                    //認証情報設定
                    smtp.Credentials = new NetworkCredential(
                        SmtpUserID, SmtpPassword ?? string.Empty);
                }

                // The message is built once and the same object is sent to each address until one
                // succeeds.
                var message = new MailMessage();
                message.Subject = Subject ?? string.Empty;
                message.Body = Body ?? string.Empty;
                // Sender and From both use the fixed station address; a null Sender was refused
                // above as ParameterError.
                message.Sender = Sender;    //制御局の差出人アドレス
                message.From = Sender;      //制御局の差出人アドレス
                
                
                foreach (var recipient in Recipient)
                {   //試験用固定→BCCにて送る
                    // Every recipient goes into Bcc, so the message has no To or Cc addresses.
                    message.Bcc.Add(recipient);
                }

                // Each failed attempt overwrites ret, so when all addresses fail the result
                // describes the last one. A later success keeps the earlier detail. For example, a
                // 550 failure on the first address and a success on the second gives Succeeded
                // with detail "Code=550\n…".
                foreach (var stmpIP in ipAddresses)
                {   //IPの数だけ送信してみる
                    try
                    {
                        smtp.Host = stmpIP;
                        smtp.Send(message);

                        ret.Set(Result.ResultCode.Succeeded);
                        break;
                    }
                    catch (InvalidOperationException)
                    {
                        //to～bcc系、送信元アドレスその他未入力
                        ret.Set(Result.ResultCode.ParameterError);
                        // Records ParameterError and moves on to the next address, if there is
                        // one.
                        Log.DetailLog.Write("SendTestMail [InvalidParameter]");
                        continue;
                    }
                    catch (SmtpException e)
                    {
                        // The numeric status code is put before the message unless the status is
                        // GeneralFailure. For example, MailboxUnavailable yields "Code=550\n"
                        // followed by the exception text.
                        ret.Set(Result.ResultCode.SmtpSendError,
                            ((e.StatusCode == SmtpStatusCode.GeneralFailure) ? string.Empty : $"Code={(int)e.StatusCode}\n")
                            +  e.Message);
                        Log.DetailLog.Write("SendTestMail [SmtpSendError] : " + e.ToString());
                        continue;
                    }
                    catch (Exception e)
                    {
                        // There is no continue here, but the loop still goes on to the next
                        // address because this catch ends the loop body.
                        ret.Set(Result.ResultCode.Failed, e.Message);
                        Log.DetailLog.Write("SendTestMail [Failed] : " + e.ToString());
                    }
                }

                message.Dispose();
            }

            return ret;
        }

        /// <summary>
        /// 送信メール履歴一覧を受信
        /// </summary>
        /// <returns>ファイルリスト</returns>
        public static List<string> ReceiveMailLog()
        {
            Log.DetailLog.Write("送信メール履歴一覧受信開始");

            // The lambda reads ConnectedLeaderUnit when the dialog runs it, not when the dialog is
            // created.
            var dialog = new Progress<List<string>>(ProgressWaitDialog.MessageType.MailReceiveMailLog, 
                () => receiveMailLog(ApplicationContext.ConnectedLeaderUnit));
            dialog.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.IsActive);
            dialog.ShowDialog();
            // Same pattern as SendTestMail: an error captured during the work becomes a thrown
            // exception for the caller.
            if (dialog.Error != null)
            {
                throw dialog.Error;
            }
            
            // This can be null when no usable leader unit exists, so callers must check for null
            // before using the list.
            return dialog.Result;
        }
        /// <summary>
        /// 送信メール履歴一覧を受信
        /// </summary>
        /// <param name="leader">先頭の中継局</param>
        /// <returns>ファイルリスト</returns>
        protected static List<string> receiveMailLog(RemoteUnit leader)
        {
            //中継局以外なら取得せず
            //未接続なら取得せず
            if ((leader == null) || (!leader.isLeader()) || (!leader.IsConnect))
            {
                // Returns null rather than an empty list, which lets callers tell "no connected
                // leader" apart from "no mail files".
                return null;
            }
            
            // The leader unit does the transfer, and the temporary mail folder is passed as the
            // destination.
            return leader.ReceiveMailList(PathManager.TempMailFolder);
        }

        //====================================================================================

        /// <summary>
        /// 処理結果
        /// </summary>
        public class Result
        {
            public Result()
            {
            }
            /// <summary>
            /// Goes through Set, so passing a null detail leaves Detail unset (null) instead of
            /// empty.
            /// </summary>
            public Result(ResultCode code, string detail) : this()
            {
                Set(code, detail);
            }

            /// <summary>
            /// 終了コード
            /// </summary>
            public ResultCode Code { get; set; }
            /// <summary>
            /// 詳細説明
            /// </summary>
            public string Detail { get; set; }
            /// <summary>
            /// Code is always replaced, but Detail only when a non-null detail is given. Set(code)
            /// alone keeps the previous detail.
            /// </summary>
            public void Set(ResultCode code, string detail = null)
            {
                this.Code = code;
                if (detail != null) this.Detail = detail;
            }

            /// <summary>
            /// 実行結果からダイアログ表示
            /// </summary>
            /// <param name="result">実行結果</param>
            public static void ShowResultMessage(RemoteControlMail.Result result)
            {
                string msg;
                // A null result switches on null and falls to default, which shows the generic
                // failure message with no detail.
                switch (result?.Code)
                {
                    case ResultCode.Succeeded: msg = ResourceServiceLib.Properties.Resources.UiMail_SendTest_Msg_Succeeded; break;
                    case ResultCode.ParameterError: msg = ResourceServiceLib.Properties.Resources.UiMail_SendTest_Msg_InvalidParameter; break;
                    case ResultCode.DnsLookupError: msg = ResourceServiceLib.Properties.Resources.UiMail_SendTest_Msg_DnsLookupError; break;
                    case ResultCode.SmtpSendError: msg = ResourceServiceLib.Properties.Resources.UiMail_SendTest_Msg_SmtpSendError; break;
                    default: msg = ResourceServiceLib.Properties.Resources.UiMail_SendTest_Msg_Failed; break;
                }

                ShowResultMessage(msg, result?.Detail);
            }

            /// <summary>
            /// 結果表示
            /// </summary>
            /// <param name="message">基本メッセージ</param>
            /// <param name="detail">詳細メッセージ</param>
            public static void ShowResultMessage(string message, string detail = null)
            {
                // The detail text is appended after a blank line only when it is non-empty.
                if (!string.IsNullOrEmpty(detail))
                {
                    message += "\n\n" + detail;
                }

                // Every outcome, success included, is shown with the warning icon and the
                // application name as the caption.
                MessageBox.Show(message, ApplicationContext.Instance.ApplicationName,
                    MessageBoxButton.OK, MessageBoxImage.Warning);

            }

            /// <summary>
            /// 処理結果一覧
            /// </summary>
            public enum ResultCode
            {
                /// <summary>
                /// 正常終了
                /// </summary>
                Succeeded = 0,
                /// <summary>
                /// 失敗
                /// </summary>
                Failed = 1,
                /// <summary>
                /// 入力した送信先が間違っている
                /// </summary>
                ParameterError = 2,
                /// <summary>
                /// 入力したDNSサーバが間違っている
                /// </summary>
                DnsLookupError = 3,
                /// <summary>
                /// 入力したSMTPサーバが間違っている
                /// </summary>
                SmtpSendError = 4,
            }
        }
    }
}
