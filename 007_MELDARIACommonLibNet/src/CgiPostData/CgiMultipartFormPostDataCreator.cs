/*
 * Builds a multipart/form-data request body from queued part converters, under one boundary fixed
 * when the instance is created. GetPostData writes a delimiter line before each part, lets the
 * converter append that part's headers and body to the same MemoryStream, then adds the closing
 * delimiter. GetContentType returns the same boundary, so the body and the header agree only when
 * both come from one instance. The queue is emptied after each GetPostData call.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.IO;
using MELDARIA.CommonLib.Net.Interface;

namespace MELDARIA.CommonLib.Net.CgiPostData
{
    /// <summary>
    /// post data作成クラス
    /// </summary>
    public class CgiMultipartFormPostDataCreator : ICgiPostDataCreator
    {
        #region プロパティ
        /// <summary>
        /// 送信データフィールド
        /// </summary>
        private readonly ObservableCollection<ICgiMultipartFormPostDataConverter> _sendData;

        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CgiMultipartFormPostDataCreator()
        {
            _sendData = new ObservableCollection<ICgiMultipartFormPostDataConverter>();
            // The boundary comes from the tick count when the instance is built and stays fixed
            // for its lifetime; a tick count of 5000 gives "--5000".
            _boundary = "--" + Environment.TickCount.ToString();
        }
        #endregion

        #region ICgiPostDataCreateメンバ
        /// <summary>
        /// データコレクションに追加
        /// </summary>
        /// <param name="data">追加するデータ</param>
        public void AddPostData(ICgiMultipartFormPostDataConverter data)
        {
            // Parts appear in the body in the order they are added.
            _sendData.Add(data);
        }

        #region boundary
        /// <summary>
        /// boundary値フィールド
        /// </summary>
        private readonly string _boundary;

        /// <summary>
        /// boundary値取得
        /// </summary>
        /// <returns>boundary値</returns>
        private string GetBoundary()
        {
            return _boundary;
        }
        #endregion

        /// <summary>
        /// post data取得
        /// </summary>
        /// <returns>post data</returns>
        public byte[] GetPostData()
        {
            // With no parts queued, nothing is written and null is returned.
            if (_sendData.Count > 0)
            {
                byte[] postData = null;
                MemoryStream ret = new MemoryStream();

                // The delimiter is "--" plus the boundary, so boundary "--5000" opens each part
                // with "----5000\r\n", as the multipart format requires.
                string boundary = "--" + GetBoundary() + "\r\n";
                foreach (var tmp in _sendData)
                {
                    byte[] bound = Encoding.UTF8.GetBytes(boundary);
                    ret.Write(bound, 0, bound.Length);

                    // Each converter writes its Content-Disposition header, a blank line and its
                    // body ending in CRLF, then returns the stream it was given.
                    ret = tmp.AddData(ret);
                }

                if (ret.Length > 0)
                {
                    // The closing delimiter is written in the same form as the openers, with
                    // the trailing "--".
                    byte[] bound = Encoding.UTF8.GetBytes("--" + GetBoundary() + "--\r\n");
                    ret.Write(bound, 0, bound.Length);

                    postData = new byte[ret.Length];
                    // The stream is rewound so the full body, closing delimiter included, is
                    // copied into the array.
                    ret.Seek(0, SeekOrigin.Begin);
                    ret.Read(postData, 0, (int)ret.Length);
                }
                ret.Close();
                // Clearing the queue makes a second call without new parts return null.
                _sendData.Clear();

                if (null != postData)
                {
                    return postData;
                }
            }
            return null;
        }

        /// <summary>
        /// Content-Type値を取得
        /// </summary>
        /// <returns></returns>
        public string GetContentType()
        {
            // multipart/form-data; boundary=--89421926422648
            return "multipart/form-data; boundary=" + GetBoundary();
        }
        #endregion
    }
}
