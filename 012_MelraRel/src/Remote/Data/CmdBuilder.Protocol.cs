using System;
using System.Linq;
using System.Text;

using Log;

namespace MelraRel.Remote.Data
{
    /// <summary>
    /// 送受信データ作成クラス（コマンド種別・応答データ・フレームの組立/分解）
    /// </summary>
    /// <remarks>
    /// This is this program's framing as written here; no other layout was in the source. A frame,
    /// in both directions, is a 6-byte header followed by the payload:
    ///     [command id u16][response code u16][payload length u16][payload]
    /// Every word is big-endian. A request carries response code 0. The unit answers with the id
    /// of the request; the Greeting is the one frame the unit sends unasked.
    /// </remarks>
    public partial class CmdBuilder
    {
        #region コマンド種別
        /// <summary>
        /// コマンド種別（フレームのコマンドID）
        /// </summary>
        public enum eCmdType : ushort
        {
            // Ids given in the comments of SocketMng (decimal).
            Greeting = 43144,
            NOOP = 4242,
            AuthExecute = 65520,
            AuthUpdate = 65523,
            GetStateControlInputVxPmRm = 32675,
            GetStateControlOutputVxPmRm = 32677,
            GetStateControlLogicalInputVxPmRm = 20236,
            GetStateControlLogicalOutputVxPmRm = 20238,
            MentTimeGet = 64001,
            MentTimeUpdate = 64003,
            MentImpInit = 64014,
            MentImpGetState = 64016,
            MentImpGetValue = 64019,
            MentImpUpdateValue = 64022,
            MentImpClearValue = 64026,
            MentFaultGetZone = 64029,
            MentFaultUpdateZone = 64031,
            MentHistoryInit = 64032,
            MentHistoryGet = 64034,
            MentSystemUpdateState = 64038,
            MentSettingUpdate = 64080,
            MentTimerSettingUpdate = 64081,
            SoundQualityUpdateInVolume = 64147,
            SoundQualityUpdateInFilter = 64153,
            SoundQualityUpdateInFBS = 64155,
            SoundQualityUpdateInComp = 64159,
            SoundQualityUpdateOutFilter = 64165,
            SoundQualityUpdateOutComp = 64167,
            SoundQualityUpdateOutVolume = 64169,
            SoundQualityUpdateOutBGMOffset = 64171,
            SoundQualityUpdateOutDelay = 64173,
            SoundQualityUpdateOutANC = 64175,
            SoundQualityUpdateInVOX = 64177,
            SoundQualityReflectChange = 64179,
            AncMeasure = 64182,
            AncGetState = 64183,
            AncGetValue = 64185,

            // No id is given in the source for these: each has a value of this program's own,
            // unique in this enum.
            GetStateLeader = 60001,
            GetStateBasePattern = 60002,
            GetStateBroadcastingPattern = 60003,
            GetStateEmergencyPattern = 60004,
            GetStateEmergencySeq = 60005,
            GetStateControlInputVx = 60006,
            GetStateControlInputNw = 60007,
            GetStateControlOutputVx = 60008,
            GetStateControlOutputNw = 60009,
            GetStateBroadcastingSoundVx = 60010,
            GetStateBroadcastingSoundNw = 60011,
            GetStateControlInputVxPm = 60012,
            GetStateControlOutputVxPm = 60013,
            GetStateMainFailure = 60014,
            GetStateDataFailure = 60015,
            GetStateTermFailure = 60016,
            GetStateAmpFailure = 60017,
            GetStateZoneFailure = 60018,
            GetStateDsFailure = 60019,
            GetStateRmFailure = 60020,
            GetStateLineFailure = 60021,
            GetStateIsolatorFailure = 60022,
            GetStatePmFailure = 60023,
            MentSummerTimeGet = 60024,
            MentSummerTimeUpdate = 60025,
            GetUnitConfig = 60026,
            GetAmpConfig = 60027,
            GetRmConfig = 60028,
            GetPmConfig = 60029,
            GetCtConfig = 60030,
            SendTest = 60031,
        }

        /// <summary>
        /// 応答コード（フレームのレスポンス詳細）
        /// </summary>
        public enum eResponseCmd : ushort
        {
            /// <summary>正常</summary>
            normal = 0x0000,
            /// <summary>処理中</summary>
            processing = 0x0001,
            /// <summary>パラメータ不正</summary>
            invalidparameter = 0x0902,
        }
        #endregion

        #region コマンド基底
        /// <summary>
        /// コマンド基底クラス
        /// </summary>
        public abstract class CmdBase
        {
            /// <summary>
            /// コマンド種別
            /// </summary>
            public abstract eCmdType CmdType { get; }
        }

        /// <summary>
        /// 送信コマンド（パラメータなし）
        /// </summary>
        public interface ISendCmd
        {
        }

        /// <summary>
        /// 送信コマンド（パラメータ1つ）
        /// </summary>
        public interface ISendCmd<T>
        {
            byte[] sendDataBuild(T inputData);
        }

        /// <summary>
        /// 送信コマンド（パラメータ2つ）
        /// </summary>
        public interface ISendCmd<T1, T2>
        {
            byte[] sendDataBuild(T1 inputData1, T2 inputData2);
        }

        /// <summary>
        /// 受信コマンド
        /// </summary>
        public interface IReceiveCmd<R>
        {
            R receiveDataParser(ResponseData response);
        }
        #endregion

        #region 応答データ
        /// <summary>
        /// 受信した1フレーム
        /// </summary>
        public class ResponseData
        {
            /// <summary>コマンドID</summary>
            public eCmdType Id { get; set; }

            /// <summary>レスポンス詳細</summary>
            public ushort Response { get; set; }

            /// <summary>ペイロード長（ヘッダーの長さ欄）</summary>
            public int Len { get; set; }

            /// <summary>ペイロード（なければ空配列）</summary>
            public byte[] PayloadData { get; set; } = new byte[0];

            /// <summary>受信したフレーム全体（ヘッダーを含む）</summary>
            public byte[] receive { get; set; }

            public override string ToString()
            {
                return string.Format("Id={0}, Res=0x{1:X04}, Len={2}, Payload=[{3}]", Id, Response, Len, LogUtil.outputByteStr(PayloadData));
            }
        }
        #endregion

        #region フレーム組立/分解
        /// <summary>ヘッダー長（コマンドID、レスポンス詳細、ペイロード長）</summary>
        private const int HeaderLen = 2 + 2 + 2;

        /// <summary>
        /// 送信フレームを生成します（レスポンス詳細は0）。
        /// </summary>
        public static byte[] createSendData(eCmdType cmdType, byte[] payload = null)
        {
            return createFrame(cmdType, 0, payload);
        }

        /// <summary>
        /// フレームを生成します。The unit side answers through this with its response code.
        /// </summary>
        public static byte[] createFrame(eCmdType cmdType, ushort response, byte[] payload)
        {
            payload = payload ?? new byte[0];
            var frame = new byte[HeaderLen + payload.Length];
            putWord(frame, 0, (ushort)cmdType);
            putWord(frame, 2, response);
            putWord(frame, 4, (ushort)payload.Length);
            Array.Copy(payload, 0, frame, HeaderLen, payload.Length);
            return frame;
        }

        /// <summary>
        /// buf の pos から1フレームを取り出します。
        /// </summary>
        /// <param name="nextPos">取り出したフレームの次の位置。フレームが揃っていなければ pos、解析できなければ buf の末尾</param>
        /// <param name="unavailable">解析できないデータ（未定義のコマンドID）なら真</param>
        /// <param name="undefinedCmdAccept">真なら未定義のコマンドIDも受け付ける</param>
        /// <returns>フレーム / null（揃っていない、または解析できない）</returns>
        public static ResponseData createResponseData(byte[] buf, int pos, out int nextPos, out bool unavailable, bool undefinedCmdAccept)
        {
            nextPos = pos;
            unavailable = false;

            // The header is not complete yet: wait for more bytes.
            if (buf.Length - pos < HeaderLen)
            {
                return null;
            }

            var id = getWord(buf, pos);
            if (!undefinedCmdAccept && !Enum.IsDefined(typeof(eCmdType), id))
            {
                // Nothing after an unknown id can be trusted to start a frame: the rest is dropped.
                unavailable = true;
                nextPos = buf.Length;
                return null;
            }

            int len = getWord(buf, pos + 4);
            if (buf.Length - pos - HeaderLen < len)
            {
                return null;
            }

            nextPos = pos + HeaderLen + len;
            return new ResponseData()
            {
                Id = (eCmdType)id,
                Response = getWord(buf, pos + 2),
                Len = len,
                PayloadData = buf.Skip(pos + HeaderLen).Take(len).ToArray(),
                receive = buf.Skip(pos).Take(HeaderLen + len).ToArray(),
            };
        }

        private static void putWord(byte[] buf, int pos, ushort value)
        {
            buf[pos] = (byte)(value >> 8);
            buf[pos + 1] = (byte)value;
        }

        private static ushort getWord(byte[] buf, int pos)
        {
            return (ushort)((buf[pos] << 8) | buf[pos + 1]);
        }
        #endregion
    }
}
