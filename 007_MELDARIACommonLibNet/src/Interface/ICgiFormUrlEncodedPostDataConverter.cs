using System.IO;

namespace MELDARIA.CommonLib.Net.Interface
{
    /// <summary>
    /// 対象クラスのポスト用コンバーターインターフェイス
    /// </summary>
    public interface ICgiFormUrlEncodedPostDataConverter
    {
        /// <summary>
        /// data取得
        /// </summary>
        /// <param name="data">作成済みPOSTデータ</param>
        /// <returns>データ</returns>
        MemoryStream AddData(MemoryStream data);
    }
}
