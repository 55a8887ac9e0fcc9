/*
 * Turns one string pair into a name=value fragment for an application/x-www-form-urlencoded body.
 * Only the value is URL-encoded, with the chosen encoding, and its percent escapes are then
 * uppercased. The name goes in unchanged. AddData writes the fragment to the stream it is given.
 * The creator adds the "&" separators.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using MELDARIA.CommonLib.Net.Interface;

namespace MELDARIA.CommonLib.Net.CgiPostData.PostDataConverter
{
    /// <summary>
    /// 文字列データをform-urlencodedに変換
    /// </summary>
    public class CgiStringToFormUrlEncoded : ICgiFormUrlEncodedPostDataConverter
    {
        #region plivate property
        /// <summary>
        /// name属性
        /// </summary>
        private readonly string _name;

        /// <summary>
        /// value属性
        /// </summary>
        private readonly string _value;

        /// <summary>
        /// エンコード方式
        /// </summary>
        private readonly Encoding _encode;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor(UTF-8)
        /// </summary>
        /// <param name="name">キー名</param>
        /// <param name="value">値</param>
        public CgiStringToFormUrlEncoded(string name, string value)
        {
            _name = name;
            _value = value;
            // UTF-8 is the default for both the URL-encoding of the value and the bytes written.
            _encode = Encoding.UTF8;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">キー名</param>
        /// <param name="value">値</param>
        /// <param name="encode">エンコード</param>
        public CgiStringToFormUrlEncoded(string name, string value, Encoding encode) : this(name, value)
        {
            // The chained constructor first sets UTF-8, and this line then replaces it with the
            // given encoding.
            _encode = encode;
        }
        #endregion

        /// <summary>
        /// data作成
        /// </summary>
        /// <returns></returns>
        private string Getdata()
        {
            // エスケープシーケンスのみ大文字化する
            return _name + "=" + Regex.Replace(HttpUtility.UrlEncode(_value, _encode), "%[0-9a-f]{2}", m => m.Value.ToUpper());
        }

        /// <summary>
        /// data取得
        /// </summary>
        /// <param name="data">作成済みPOSTデータ</param>
        /// <returns>データ</returns>
        public MemoryStream AddData(MemoryStream data)
        {
            try
            {
                // With UTF-8, name q and value "a b/é" give HttpUtility output a+b%2f%c3%a9. The
                // regex uppercases it to q=a+b%2F%C3%A9. The name itself is not encoded.
                byte[] buf = _encode.GetBytes(this.Getdata());
                // The fragment is ASCII after URL-encoding, so any ASCII-compatible encoding
                // writes the same bytes here.
                data.Write(buf, 0, buf.Length);
            }
            catch
            {
                // On failure the shared stream is closed and null is returned, and the creator
                // keeps its previous reference.
                if (null != data)
                {
                    data.Close();
                }
                return null;
            }

            return data;
        }
    }
}
