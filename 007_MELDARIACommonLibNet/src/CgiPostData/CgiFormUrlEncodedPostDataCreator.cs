/*
 * Builds an application/x-www-form-urlencoded request body from queued name/value converters.
 * Callers add converters with AddPostData, then call GetPostData once. Each converter appends its
 * encoded pair to one shared MemoryStream, and the creator writes "&" between pairs. The queue is
 * emptied after every GetPostData, so each instance yields one body per batch of added fields.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.IO;
using MELDARIA.CommonLib.Net.Interface;

namespace MELDARIA.CommonLib.Net.CgiPostData
{
    /// <summary>
    /// post data作成クラス
    /// </summary>
    public class CgiFormUrlEncodedPostDataCreator : ICgiPostDataCreator
    {
        #region プロパティ
        /// <summary>
        /// 送信データフィールド
        /// </summary>
        private readonly ObservableCollection<ICgiFormUrlEncodedPostDataConverter> _sendData;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CgiFormUrlEncodedPostDataCreator()
        {
            _sendData = new ObservableCollection<ICgiFormUrlEncodedPostDataConverter>();
        }
        #endregion

        #region ICgiPostDataCreateメンバ
        /// <summary>
        /// データコレクションに追加
        /// </summary>
        /// <param name="data">追加するデータ</param>
        public void AddPostData(ICgiFormUrlEncodedPostDataConverter data)
        {
            // Fields are written in the order they are added here.
            _sendData.Add(data);
        }
        
        /// <summary>
        /// post data取得
        /// </summary>
        /// <returns>post data</returns>
        public byte[] GetPostData()
        {
            // With no fields queued, the result is null rather than an empty array.
            if (_sendData.Count <= 0)
            {
                return null;
            }

            byte[] postData = null;
            MemoryStream ret = new MemoryStream();
            int cnt = 1;
            foreach (var tmp in _sendData)
            {
                // "&" goes before every field except the first, so fields a=1, b=2 and c=3 become
                // "a=1&b=2&c=3".
                if (1 != cnt)
                {
                    byte[] buf = Encoding.UTF8.GetBytes("&");
                    ret.Write(buf, 0, buf.Length);
                }
                // A converter returns null when its write fails, so only a non-null result
                // replaces ret.
                MemoryStream work = tmp.AddData(ret);
                if (null != work)
                {
                    ret = work;
                }
                cnt++;
            }

            if (ret.Length > 0)
            {
                postData = new byte[ret.Length];
                // The writes left the position at the end, so it is rewound before the whole
                // stream is copied out.
                ret.Seek(0, SeekOrigin.Begin);
                ret.Read(postData, 0, (int)ret.Length);
            }
            ret.Close();
            // Clearing the queue makes a second call without new fields return null.
            _sendData.Clear();

            if (null != postData)
            {
                return postData;
            }
            return null;
        }

        /// <summary>
        /// Content-Type値を取得
        /// </summary>
        /// <returns></returns>
        public string GetContentType()
        {
            return "application/x-www-form-urlencoded";
        }
        #endregion
    }
}
