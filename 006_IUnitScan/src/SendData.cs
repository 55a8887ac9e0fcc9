using System;

namespace IUnitScan
{
    /// <summary>
    /// 送信情報クラス
    /// </summary>
    public class SendData
    {
        /// <summary>
        /// 送信先IPアドレス
        /// </summary>
        public String DstIPAddress { get; private set; }

        /// <summary>
        /// 送信先ポート番号
        /// </summary>
        public int DstPort { get; private set; }

        /// <summary>
        /// データ本体
        /// </summary>
        public byte[] Data { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dstIPAddress">送信先のIP</param>
        /// <param name="dstPort">送信先のポート番号</param>
        /// <param name="data">データ本体</param>
        public SendData(String dstIPAddress, int dstPort, byte[] data)
        {
            // Values are stored without checks, so the address may be any text and the port any
            // int, even negative or above 65535.
            DstIPAddress = dstIPAddress;
            DstPort = dstPort;
            // The array is kept by reference; changing it after construction changes what is sent.
            Data = data;
        }
    }
}
