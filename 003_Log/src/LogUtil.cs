/*
 * Turns arrays into one-line text for log messages, writing each element as " [index]=value"; for
 * example, the bytes 12 and 255 give " [0]=12 [1]=255".
 */
using System.Linq;
using System.Text;

namespace Log
{
	/// <summary>
	/// ログに関するユーティリティクラス
	/// </summary>
	public static class LogUtil
	{
		/// <summary>
		/// Byte配列の値を出力する
		/// </summary>
		static public string outputByteStr(byte[] data)
		{
			StringBuilder sb = new StringBuilder();
			if(data != null)
			{
				for( var I = 0 ; I < data.Length ; ++I)
				{
					sb.Append(" [" + I +"]=" + data[I]);
				}
			}else{
				// A null array gives a fixed marker instead of throwing, and an empty array gives
				// an empty string.
				sb.Append("data[] = null");
			}
			return sb.ToString();
		}

		/// <summary>
		/// 汎用の配列の値を出力する
		/// </summary>
		static public string outputObjectStr<T>(T[] data)
		{
			StringBuilder sb = new StringBuilder();
			if(data != null)
			{
				for( var I = 0 ; I < data.Length ; ++I)
				{
					sb.Append(" [" + I +"]=" + data[I]);
				}
			}else{
				sb.Append("null");
			}
			return sb.ToString();
		}
	}
}
