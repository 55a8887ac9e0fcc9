using System;
using System.Net;

namespace MELDARIA.CommonLib.Net.Interface
{
    /// <summary>
    /// CgiCallbackインタフェース
    /// </summary>
    public interface ICgiCallback
    {
        /// <summary>
        /// Cgiの情報をコールバックで受け取ります。
        /// </summary>
        /// <param name="host">ホスト情報</param>
        /// <param name="code">受け取りステータス</param>
        /// <param name="description">ステータスの説明</param>
        void ReceiveCgiStatus(ICgiHostInfo host, HttpStatusCode code, string description);

        /// <summary>
        /// Cgiの情報をコールバックで受け取ります。
        /// </summary>
        /// <param name="host">ホスト情報</param>
        /// <param name="code">受け取りステータス</param>
        /// <param name="description">ステータスの説明</param>
        /// <param name="recvMessage">受信メッセージ</param>
        void ReceiveCgiMessage(ICgiHostInfo host, HttpStatusCode code, string description, string recvMessage);

        /// <summary>
        /// Cgiの情報をコールバックで受け取ります。
        /// </summary>
        /// <param name="host">ホスト情報</param>
        /// <param name="e">例外情報</param>
        void CgiException(ICgiHostInfo host, Exception e);

        /// <summary>
        /// Cgiの情報をコールバックで受け取ります。
        /// </summary>
        /// <param name="host">ホスト情報</param>
        /// <param name="e">例外情報</param>
        void CgiWebException(ICgiHostInfo host, WebException e);
    }
}
