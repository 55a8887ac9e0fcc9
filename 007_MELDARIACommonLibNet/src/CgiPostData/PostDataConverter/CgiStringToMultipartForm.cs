/*
 * Turns a named string into one multipart/form-data part. After the base class's UTF-8
 * Content-Disposition prefix, this class writes name="…", a blank line, the value and a closing
 * CRLF, using the chosen encoding. For name "id" and value "42" the part reads:
 * Content-Disposition: form-data; name="id"\r\n\r\n42\r\n. The creator writes the boundary lines
 * around it.
 */
using System.IO;
using System.Text;

namespace MELDARIA.CommonLib.Net.CgiPostData.PostDataConverter
{
    /// <summary>
    /// 文字列データをmultipartに変換
    /// </summary>
    public class CgiStringToMultipartForm : AbstractCgiMultipartForm
    {
        #region plivate property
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
        public CgiStringToMultipartForm(string name, string value)
        {
            _name = name;
            _value = value;
            // UTF-8 is the default; the other constructor lets the name and value text use another
            // encoding.
            _encode = Encoding.UTF8;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">キー名</param>
        /// <param name="value">値</param>
        /// <param name="encode">エンコード</param>
        public CgiStringToMultipartForm(string name, string value, Encoding encode)
        {
            _name = name;
            _value = value;
            _encode = encode;
        }
        #endregion

        /// <summary>
        /// data作成
        /// </summary>
        /// <returns></returns>
        private string Getdata()
        {
            // Neither name nor value is escaped, and a value containing the boundary text would
            // end the part early.
            return "name=\"" + _name + "\"" + "\r\n" + 
                "\r\n" + _value + "\r\n";
        }

        /// <summary>
        /// data取得
        /// </summary>
        /// <param name="data">作成済みPOSTデータ</param>
        /// <returns>データ</returns>
        public override MemoryStream AddData(MemoryStream data)
        {
            try
            {
                // The base call writes the header prefix in UTF-8 whatever _encode is, so only the
                // text that follows uses the chosen encoding.
                data = base.AddData(data);

                byte[] buf = _encode.GetBytes(this.Getdata());
                data.Write(buf, 0, buf.Length);
            }
            catch
            {
                // On failure the shared stream is closed and null is returned to the creator.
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
