/*
 * Turns a named in-memory byte stream into one multipart/form-data part. The base class writes the
 * Content-Disposition prefix, then this class adds name="…", a blank line, every byte of the
 * stream and a closing CRLF. No Content-Type header is written for the part. For name "blob" and a
 * 3-byte stream, the part is: Content-Disposition: form-data; name="blob"\r\n\r\n, then the 3
 * bytes, then \r\n.
 */
using System.IO;
using System.Text;

namespace MELDARIA.CommonLib.Net.CgiPostData.PostDataConverter
{
    /// <summary>
    /// ファイルデータをmultipartに変換
    /// </summary>
    public class CgiMemoryStreamToMultipartForm : AbstractCgiMultipartForm
    {
        #region plivate property
        /// <summary>
        /// value属性
        /// </summary>
        private readonly MemoryStream _value;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">キー名</param>
        /// <param name="value">値</param>
        public CgiMemoryStreamToMultipartForm(string name, MemoryStream value)
        {
            _name = name;
            // The stream is kept by reference, so its contents are read when the body is built,
            // not when this object is created.
            _value = value;
        }
        #endregion

        /// <summary>
        /// data作成
        /// </summary>
        /// <returns></returns>
        private string Getdata()
        {
            // The name is inserted without escaping, so a name holding a quote changes the header
            // text.
            string tmp = "name=\"" + _name + "\"";

            tmp += "\r\n\r\n";
            return tmp;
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
                data = base.AddData(data);
                // An empty stream writes the name and blank line with no body.
                byte[] buf1 = Encoding.UTF8.GetBytes(this.Getdata());
                data.Write(buf1, 0, buf1.Length);

                if (_value.Length > 0)
                {
                    byte[] work = new byte[_value.Length];
                    // Seeking to 0 sends the whole stream whatever its current position, and it
                    // leaves the value's position at its end.
                    _value.Seek(0, SeekOrigin.Begin);
                    _value.Read(work, 0, (int)_value.Length);

                    data.Write(work, 0, work.Length);
                }

                byte[] buf = Encoding.UTF8.GetBytes("\r\n");
                data.Write(buf, 0, buf.Length);
            }
            catch
            {
                // On any failure the shared body stream is closed and null is returned to the
                // creator.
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
