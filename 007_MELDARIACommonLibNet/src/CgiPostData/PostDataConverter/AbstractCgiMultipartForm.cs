/*
 * Base for multipart part converters. Subclasses call AddData here first, so each part opens with
 * the "Content-Disposition: form-data; " prefix. They then append their own name attribute, any
 * extra headers and the body to the same stream. The prefix is always written as UTF-8, and the
 * stream is returned to the caller.
 */
using System.IO;
using MELDARIA.CommonLib.Net.Interface;

namespace MELDARIA.CommonLib.Net.CgiPostData.PostDataConverter
{
    /// <summary>
    /// ICgiMultipartFormPostDataConverter
    /// </summary>
    public abstract class AbstractCgiMultipartForm : ICgiMultipartFormPostDataConverter
    {
        /// <summary>
        /// name属性
        /// </summary>
        protected string _name;

        /// <summary>
        /// ヘッダ
        /// </summary>
        protected string _header = "Content-Disposition: form-data; ";

        /// <summary>
        /// data取得
        /// </summary>
        /// <param name="data">作成済みPOSTデータ</param>
        /// <returns>データ</returns>
        public virtual MemoryStream AddData(MemoryStream data)
        {
            byte[] temp = System.Text.Encoding.UTF8.GetBytes(this._header);
            data.Write(temp, 0, temp.Length);
            return data;
        }
    }
}
