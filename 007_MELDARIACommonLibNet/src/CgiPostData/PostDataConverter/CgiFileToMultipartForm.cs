using System;
using System.IO;
using System.Text;

namespace MELDARIA.CommonLib.Net.CgiPostData.PostDataConverter
{
    /// <summary>
    /// ファイル情報
    /// </summary>
    public class FileData
    {
        /// <summary>
        /// FileName
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// ContentType
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// File
        /// </summary>
        public MemoryStream File { get; set; }
    }

    /// <summary>
    /// ファイルデータをmultipartに変換
    /// </summary>
    public class CgiFileToMultiPartForm : AbstractCgiMultipartForm
    {
        #region plivate property
        /// <summary>
        /// value属性
        /// </summary>
        private readonly FileData _value;


        private readonly Encoding _encode;
        
        private const string ContentType = "Content-Type: ";
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor(UTF-8)
        /// </summary>
        /// <param name="name">キー名</param>
        /// <param name="value">ファイルデータ</param>
        public CgiFileToMultiPartForm(string name, FileData value)
        {
            _name = name;
            _value = value;
            _encode = Encoding.UTF8;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">キー名</param>
        /// <param name="value">ファイルデータ</param>
        /// <param name="encode">エンコード</param>
        public CgiFileToMultiPartForm(string name, FileData value, Encoding encode)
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
        private string GetFileData()
        {
            string temp = null;

            // The filename and Content-Type lines are written only when FileName is set; otherwise
            // the part carries just the name.
            if (!string.IsNullOrEmpty(_value.FileName))
            {
                temp = "filename=\"" + _value.FileName + "\"" + "\r\n";
                // The Content-Type value follows the filename on a new
                // line.
                temp += ContentType + _value.ContentType;
            }

            return temp;
        }

        /// <summary>
        /// data作成
        /// </summary>
        /// <returns></returns>
        private string Getdata()
        {
            string tmp = "name=\"" + _name + "\"";

            string retStr = GetFileData();
            if (!string.IsNullOrEmpty(retStr))
            {
                tmp += "; ";
                tmp += retStr;
            }

            // The blank line ends the part header; the raw bytes follow.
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
                MemoryStream tmp = _value.File;

                data = base.AddData(data);

                // The header text is encoded with the encoding passed in; an empty file writes
                // the header with no body.
                byte[] buf1 = _encode.GetBytes(this.Getdata());
                data.Write(buf1, 0, buf1.Length);

                if (tmp.Length > 0)
                {
                    byte[] work = new byte[tmp.Length];
                    tmp.Seek(0, SeekOrigin.Begin);
                    tmp.Read(work, 0, (int)tmp.Length);

                    data.Write(work, 0, work.Length);
                }

                byte[] buf = Encoding.UTF8.GetBytes("\r\n");
                data.Write(buf, 0, buf.Length);
            }
            catch
            {
                // On failure the shared output stream is closed and null is returned, which ends
                // the whole body.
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
