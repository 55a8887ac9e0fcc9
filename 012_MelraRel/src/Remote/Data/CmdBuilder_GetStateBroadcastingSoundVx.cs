/*
 * Builds request frames and decodes replies for a family of device status queries:
 * broadcasting-sound state (two command types with one reply layout), main, data, terminal and
 * amplifier failure state, plus six control-state command types that only swap the command code of
 * an inherited query. Each query class turns a 16-bit argument into a two-byte big-endian payload
 * for createSendData. Its receiveDataParser wraps a ResponseData in a nested ReceiveCmd, whose
 * constructor decodes the payload and sets ResponseCode. The parser hands back that ReceiveCmd
 * only on success and null otherwise, so nodata and invalidparameter show up only in the detail
 * log. The record helpers OutputSound.SoundInfo, EvFailureInfo and AmpFailureInfo each read one
 * fixed-length record at a shared ref index and advance it, so records must be parsed in payload
 * order.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;

namespace MelraRel.Remote.Data
{
    public partial class CmdBuilder
    {
        /// <summary>
        /// One sound output slot made of a Page record and a Bgm record, which sit back to back on
        /// the wire with Page first, 16 bytes in all.
        /// </summary>
        public class OutputSound
        {
            public SoundInfo Page
            {
                get;
                set;
            }
            public SoundInfo Bgm
            {
                get;
                set;
            }

            /// <summary>
            /// True when both records are present. It does not consult SoundInfo.IsEnable, so a
            /// slot holding two eNoSound records still counts as enabled.
            /// </summary>
            public Boolean IsEnable
            {
                get
                {
                    return (Page != null) && (Bgm != null);
                }
            }

            /// <summary>
            /// 2 × 8 = 16 bytes. ReceiveCmd multiplies this by the slot count to check the whole
            /// payload length before parsing anything.
            /// </summary>
            public static int RecordLen
            {
                get
                {
                    return SoundInfo.RecordLen * 2;
                }
            }
            /// <summary>
            /// Calls ToString on both records directly, so Page and Bgm must both be non-null here.
            /// Check IsEnable first for a slot that may be partly filled.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("[OutputSound]:");
                sb.Append("[Page]=");
                sb.Append(Page.ToString());
                sb.Append("[Bgm]=");
                sb.Append(Bgm.ToString());
                return sb.ToString();
            }

            /// <summary>
            /// One 8-byte record: a 16-bit kind followed by three 16-bit parameters, all
            /// big-endian.
            /// </summary>
            public class SoundInfo
            {
                /// <summary>
                /// Kind is cast straight from the first two record bytes, so a code not listed here
                /// still lands in Kind. Such a code fails IsEnable and never compares equal to
                /// another instance.
                /// </summary>
                public enum eKind : int
                {
                    eNoSound = 0x00000000,
                    eEv = 0x00000100,
                    eChime = 0x00000101,
                    eRmPage = 0x00000200,
                    eRmEmg = 0x00000201,
                    eVxAnalog = 0x00000300,
                    eRmAux = 0x00000301,
                    eNw = 0x00000400,
                    eSoundSrcNw = 0x00000500,
                    eSystemCombine = 0x00000600,
                }
                public eKind Kind
                {
                    get;
                    set;
                }

                /// <summary>
                /// Parse always fills three values. How many of them matter depends on Kind, as
                /// operator == shows.
                /// </summary>
                public ushort[] Parameters
                {
                    get;
                    set;
                }
                /// <summary>
                /// False for eNoSound and for any Kind that is not a declared member. For example,
                /// kind bytes 01 02 give 0x0102, which Enum.IsDefined rejects.
                /// </summary>
                public Boolean IsEnable
                {
                    get
                    {
                        return ((Kind != eKind.eNoSound) && Enum.IsDefined(typeof(eKind), Kind));
                    }
                }
                /// <summary>
                /// 8 bytes = kind (2) + three parameters (2 each). Parse reads exactly this much,
                /// and OutputSound.RecordLen doubles it.
                /// </summary>
                public static int RecordLen
                {
                    get
                    {
                        return 8;
                    }
                }
                /// <summary>
                /// Array formatting is left to LogUtil.outputObjectStr, since Parameters can be
                /// null on a SoundInfo that was built by hand rather than parsed.
                /// </summary>
                public override string ToString()
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Kind=" + Kind.ToString());
                    sb.Append(",Parameters[]=" + Log.LogUtil.outputObjectStr(Parameters));
                    return sb.ToString();
                }
                /// <summary>
                /// Value equality over Kind plus only the leading parameters that kind uses: one
                /// for eEv and eChime, three for eSoundSrcNw, two for the other listed kinds. For
                /// example, two eEv records with Parameters {7,1,0} and {7,2,9} are equal, because
                /// only index 0 is compared. eNoSound and undeclared kinds fall to default and are
                /// unequal unless both sides are the same instance.
                /// </summary>
                public static bool operator ==(SoundInfo a, SoundInfo b)
                {
                    // If both are null, or both are same instance, return true.
                    if (object.ReferenceEquals(a, b))
                    {
                        // This also covers two null references, which C# passes into the operator
                        // when comparing SoundInfo variables.
                        return true;
                    }

                    // If one is null, but not both, return false.
                    if (((object)a == null) || ((object)b == null))
                    {
                        return false;
                    }

                    // Kinds must match before parameters are examined, which lets len below be
                    // chosen from a.Kind alone.
                    if ((a.Kind != b.Kind))
                    {
                        return false;
                    }
                    // Null parameter arrays compare unequal even when both are null, because the
                    // same-instance case already returned above.
                    if ((a.Parameters == null) || (b.Parameters == null))
                    {
                        return false;
                    }
                    int len = 0;
                    // The number of parameters that take part in the comparison depends on the
                    // kind.
                    switch (a.Kind)
                    {
                        case eKind.eEv:
                        case eKind.eChime:
                            len = 1;
                            break;
                        case eKind.eRmPage:
                        case eKind.eRmEmg:
                        case eKind.eVxAnalog:
                        case eKind.eRmAux:
                        case eKind.eNw:
                        case eKind.eSystemCombine:
                            len = 2;
                            break;
                        case eKind.eSoundSrcNw:
                            len = 3;
                            break;
                        default:
                            return false;
                    }
                    // An array shorter than the length this kind needs compares unequal instead of
                    // indexing past its end.
                    if ((a.Parameters.Length < len) || (b.Parameters.Length < len))
                    {
                        return false;
                    }
                    for (int i = 0; i < len; i++)
                    {
                        if (a.Parameters[i] != b.Parameters[i])
                        {
                            return false;
                        }
                    }
                    return true;
                }

                /// <summary>
                /// Defined through == so the pair always agree; C# requires both operators
                /// together.
                /// </summary>
                public static bool operator !=(SoundInfo a, SoundInfo b)
                {
                    return !(a == b);
                }

                /// <summary>
                /// A null obj or one that is not a SoundInfo becomes null through the as cast, and
                /// == then returns false because this is never null.
                /// </summary>
                public override bool Equals(Object obj)
                {
                    return this == (obj as SoundInfo);
                }

                /// <summary>
                /// Packs the parameters four bits apart into the low 16 bits and puts Kind above
                /// them. For Kind eEv (0x100) and Parameters {1,2,3}: ret goes 1, then 0x12, then
                /// 0x123. The mask leaves 0x123, and OR with 0x100 &lt;&lt; 16 gives 0x01000123.
                /// </summary>
                public override int GetHashCode()
                {
                    int ret = 0;
                    if (Parameters != null)
                    {
                        foreach (ushort val in Parameters)
                        {
                            // Because each value can be up to 16 bits wide while the shift is only
                            // 4, neighbouring values overlap, and earlier ones drift into the
                            // upper bits until the mask below drops them.
                            ret <<= 4;
                            ret |= val;
                        }
                    }
                    ret &= 0xffff;
                    // Kind occupies bit 16 and up. Kind is read from two bytes, so for any
                    // non-negative kind it stays inside an int.
                    ret |= ((int)Kind << 16);
                    return ret;
                }

                /// <summary>
                /// Reads one record at index and advances index by 8 only on success. If fewer than
                /// 8 bytes remain, it returns null and leaves index alone. For example, bytes 01 01
                /// 00 05 00 00 00 00 at index 2 give Kind 0x0101 (eChime), Parameters {5,0,0}, and
                /// index 10.
                /// </summary>
                public static SoundInfo Parse(Byte[] data, ref int index)
                {
                    if ((index + SoundInfo.RecordLen) <= (data.Length))
                    {
                        SoundInfo ret = new SoundInfo();
                        // BitConverter reads in machine order, and NetworkToHostOrder swaps that
                        // back to the big-endian wire value. The short is sign-extended on the
                        // cast to eKind, so a kind with its top bit set becomes negative and
                        // undeclared.
                        ret.Kind = (eKind)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, index));
                        // The ushort casts keep the 16 bits as they are, so a wire value of FF FF
                        // gives 65535 rather than -1.
                        ret.Parameters = new ushort[]{(ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, index + 2)),
                                                  (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, index + 4)),
                                                  (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, index + 6))}; 
                        index += SoundInfo.RecordLen;
                        return ret;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Broadcasting-sound state query: the request carries one 16-bit value, and the reply is a
        /// slot count followed by that many OutputSound slots.
        /// </summary>
        public class GetStateBroadcastingSoundVx : CmdBase, ISendCmd<ushort>, IReceiveCmd<GetStateBroadcastingSoundVx.ReceiveCmd>
    {
            public override eCmdType CmdType
            { get { return eCmdType.GetStateBroadcastingSoundVx; } }

            /// <summary>
            /// The ushort is cast to Int16 with its bits unchanged and byte-swapped to network
            /// order, so 0x0102 becomes payload bytes 01 02. createSendData then builds the frame
            /// from CmdType and this payload.
            /// </summary>
            public Byte[] sendDataBuild(ushort inputData)
            {
                Byte[] payload = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)inputData));
                Byte[] sendData = createSendData(CmdType, payload);
                Log.DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}]",
                        CmdType, Log.LogUtil.outputByteStr(sendData), inputData);
                return sendData;
            }

            /// <summary>
            /// A null response yields null without building a ReceiveCmd. Any ResponseCode other
            /// than success is logged and also yields null, so to callers null stands for every
            /// kind of failure.
            /// </summary>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                ReceiveCmd receiveCmd = null;
                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }
                Log.DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);
                if ((receiveCmd == null) || (receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success))
                {
                    // The ReceiveCmd text in this line carries ResponseCode, which is the only
                    // place a caller can see why the reply was rejected.
                    Log.DetailLog.Write("GetStateBroadcastingSoundVx Parser error=[" + receiveCmd + "]");
                    receiveCmd = null;
                }
                return receiveCmd;
            }

            /// <summary>
            /// Decoded reply. Sound is assigned only on the path that sets success, so on any other
            /// code it keeps its default.
            /// </summary>
            public class ReceiveCmd
            {
                public enum eResponseCode : int
                {
                    success,
                    invalidparameter,
                    other,
                }
                public eResponseCode ResponseCode
                {
                    get;
                    set;
                }

                public OutputSound[] Sound
                {
                    get;
                    set;
                }

                /// <summary>
                /// Starts at other and changes only when a rule below matches. Response 0 with
                /// enough payload gives success, response 0x00000902 gives invalidparameter, and
                /// every other response code, or a payload too short, stays other. receiveData must
                /// be non-null; receiveDataParser guarantees this.
                /// </summary>
                public ReceiveCmd(ResponseData receiveData)
                {
                    ResponseData = receiveData;
                    ResponseCode = eResponseCode.other;
                    if (receiveData.Response == 0)
                    {
                        // The two count bytes must exist before they are read.
                        if (ResponseData.PayloadData.Length >= 2)
                        {
                            byte[] tmp = ResponseData.PayloadData;
                            // The ushort cast reads the count as unsigned, so 0xFFFF means 65535
                            // slots, not -1. A count of zero yields an empty array and still
                            // counts as success.
                            int num = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(tmp, 0));
                            // One length check up front: for example, num = 2 needs 2 + 16 × 2 =
                            // 34 bytes. Because of this check, no Parse call in the loop runs
                            // short. Bytes after the last slot are ignored.
                            if (2 + (OutputSound.RecordLen * num) <= tmp.Length)
                            {
                                Sound = new OutputSound[num];
                                // index starts just past the count and is shared by both Parse
                                // calls, each of which advances it by 8. Slot 0 reads Page at 2
                                // and Bgm at 10; slot 1 reads Page at 18.
                                for (int i = 0, index = 2; i < Sound.Length; i++)
                                {
                                    Sound[i] = new OutputSound();
                                    Sound[i].Page = OutputSound.SoundInfo.Parse(tmp, ref index);
                                    Sound[i].Bgm = OutputSound.SoundInfo.Parse(tmp, ref index);
                                }

                                ResponseCode = eResponseCode.success;
                            }
                        }
                    }
                    else
                    {
                        // Only this nonzero response code is mapped; the others leave ResponseCode
                        // at other.
                        if (receiveData.Response == 0x00000902)
                        {
                            ResponseCode = eResponseCode.invalidparameter;
                        }
                    }
                }

                public ResponseData ResponseData
                {
                    get;
                    set;
                }

                /// <summary>
                /// Shows only ResponseCode unless PcDataSetting.Instance.DetailLogOutput is set, in
                /// which case the raw ResponseData and the slots are appended.
                /// </summary>
                public override string ToString()
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Ret=" + ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        sb.Append(",ResData=" + ResponseData);
                        sb.Append(",Sound=" + Log.LogUtil.outputObjectStr(Sound));
                    }
                    return sb.ToString();
                }
            }
        }

        /// <summary>
        /// Same request and reply layout as GetStateBroadcastingSoundVx, differing only in CmdType
        /// and log text. The two are separate copies, so an edit to one does not reach the other.
        /// </summary>
        public class GetStateBroadcastingSoundNw : CmdBase, ISendCmd<ushort>, IReceiveCmd<GetStateBroadcastingSoundNw.ReceiveCmd>
        {
            public override eCmdType CmdType
            { get { return eCmdType.GetStateBroadcastingSoundNw; } }

            /// <summary>
            /// Two-byte big-endian payload, built exactly as in the Vx command.
            /// </summary>
            public Byte[] sendDataBuild(ushort inputData)
            {
                Byte[] payload = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)inputData));
                Byte[] sendData = createSendData(CmdType, payload);
                Log.DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}]",
                        CmdType, Log.LogUtil.outputByteStr(sendData), inputData);
                return sendData;
            }

            /// <summary>
            /// Returns null for a null response and for every result other than success, after
            /// logging it.
            /// </summary>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                ReceiveCmd receiveCmd = null;
                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }
                Log.DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);
                if ((receiveCmd == null) || (receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success))
                {
                    Log.DetailLog.Write("GetStateBroadcastingSoundNw Parser error=[" + receiveCmd + "]");
                    receiveCmd = null;
                }
                return receiveCmd;
            }

            public class ReceiveCmd
            {
                public enum eResponseCode : int
                {
                    success,
                    invalidparameter,
                    other,
                }
                public eResponseCode ResponseCode
                {
                    get;
                    set;
                }

                public OutputSound[] Sound
                {
                    get;
                    set;
                }

                /// <summary>
                /// Same decoding rules as the Vx reply: response 0 plus 2 + 16 × count bytes gives
                /// success, and 0x00000902 gives invalidparameter.
                /// </summary>
                public ReceiveCmd(ResponseData receiveData)
                {
                    ResponseData = receiveData;
                    ResponseCode = eResponseCode.other;
                    if (receiveData.Response == 0)
                    {
                        if (ResponseData.PayloadData.Length >= 2)
                        {
                            byte[] tmp = ResponseData.PayloadData;
                            // Unsigned count from payload bytes 0–1; slots start at offset 2.
                            int num = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(tmp, 0));
                            // Guarantees that the Page and Bgm parses in the loop never return
                            // null.
                            if (2 + (OutputSound.RecordLen * num) <= tmp.Length)
                            {
                                Sound = new OutputSound[num];
                                for (int i = 0, index = 2; i < Sound.Length; i++)
                                {
                                    Sound[i] = new OutputSound();
                                    Sound[i].Page = OutputSound.SoundInfo.Parse(tmp, ref index);
                                    Sound[i].Bgm = OutputSound.SoundInfo.Parse(tmp, ref index);
                                }

                                ResponseCode = eResponseCode.success;
                            }
                        }
                    }
                    else
                    {
                        if (receiveData.Response == 0x00000902)
                        {
                            ResponseCode = eResponseCode.invalidparameter;
                        }
                    }
                }

                public ResponseData ResponseData
                {
                    get;
                    set;
                }

                public override string ToString()
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Ret=" + ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        sb.Append(",ResData=" + ResponseData);
                        sb.Append(",Sound=" + Log.LogUtil.outputObjectStr(Sound));
                    }
                    return sb.ToString();
                }
            }
        }

        /// <summary>
        /// This class and the five below override only CmdType. Building the request and parsing
        /// the reply come from the inherited Input or Output query, so they share its payload
        /// layout.
        /// </summary>
        public class GetStateControlInputVxPm : GetStateControlInputVx
        {
            public override eCmdType CmdType
            { get { return eCmdType.GetStateControlInputVxPm; } }
        }

        public class GetStateControlOutputVxPm : GetStateControlOutputVx
        {
            public override eCmdType CmdType
            { get { return eCmdType.GetStateControlOutputVxPm; } }
        }

        public class GetStateControlInputVxPmRm : GetStateControlInputVx
        {
            public override eCmdType CmdType
            { get { return eCmdType.GetStateControlInputVxPmRm; } }
        }

        public class GetStateControlOutputVxPmRm : GetStateControlOutputVx
        {
            public override eCmdType CmdType
            { get { return eCmdType.GetStateControlOutputVxPmRm; } }
        }

        /// <summary>
        /// Logical input and output variants follow the same pattern, each reusing the matching
        /// base query under its own command code.
        /// </summary>
        public class GetStateControlLogicalInputVxPmRm : GetStateControlInputVx
        {
            public override eCmdType CmdType
            { get { return eCmdType.GetStateControlLogicalInputVxPmRm; } }
        }

        public class GetStateControlLogicalOutputVxPmRm : GetStateControlOutputVx
        {
            public override eCmdType CmdType
            { get { return eCmdType.GetStateControlLogicalOutputVxPmRm; } }
        }

        /// <summary>
        /// Main failure query: the reply is a fixed 7-byte state block with no count or record
        /// structure.
        /// </summary>
        public class GetStateMainFailure : CmdBase, ISendCmd<ushort>, IReceiveCmd<GetStateMainFailure.ReceiveCmd>
        {
            public override eCmdType CmdType
            { get { return eCmdType.GetStateMainFailure; } }

            public Byte[] sendDataBuild(ushort inputData)
            {
                Byte[] payload = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)inputData));
                Byte[] sendData = createSendData(CmdType, payload);
                Log.DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}]",
                        CmdType, Log.LogUtil.outputByteStr(sendData), inputData);
                return sendData;
            }

            /// <summary>
            /// As in the other queries, nodata and invalidparameter are logged here and collapse to
            /// a null return.
            /// </summary>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                ReceiveCmd receiveCmd = null;
                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }
                Log.DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);
                if ((receiveCmd == null) || (receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success))
                {
                    Log.DetailLog.Write("GetStateMainFailure Parser error=[" + receiveCmd + "]");
                    receiveCmd = null;
                }
                return receiveCmd;
            }

            public class ReceiveCmd
            {
                public enum eResponseCode : int
                {
                    success,
                    nodata,
                    invalidparameter,
                    other,
                }
                public eResponseCode ResponseCode
                {
                    get;
                    set;
                }

                public Byte[] State
                {
                    get;
                    set;
                }                

                /// <summary>
                /// Response 0 with at least 7 bytes gives success, 0x00000200 gives nodata,
                /// 0x00000902 gives invalidparameter, and anything else stays other.
                /// </summary>
                public ReceiveCmd(ResponseData receiveData)
                {
                    ResponseData = receiveData;
                    ResponseCode = eResponseCode.other;
                    if (receiveData.Response == 0)
                    {
                        if (ResponseData.PayloadData.Length >= 7)
                        {
                            byte[] tmp = ResponseData.PayloadData;
                            // Copies exactly the first 7 bytes into a new array, so State does not
                            // share storage with PayloadData and any extra bytes are dropped.
                            State = new ArraySegment<byte>(tmp, 0, 7).ToArray();
                            ResponseCode = eResponseCode.success;
                        }
                    }
                    else
                    {
                        if (receiveData.Response == 0x00000200)
                        {
                            ResponseCode = eResponseCode.nodata;
                        }
                        else if (receiveData.Response == 0x00000902)
                        {
                            ResponseCode = eResponseCode.invalidparameter;
                        }
                    }
                }

                public ResponseData ResponseData
                {
                    get;
                    set;
                }

                public override string ToString()
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Ret=" + ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        sb.Append(",ResData=" + ResponseData);
                        sb.Append(",State=" + Log.LogUtil.outputObjectStr(State));
                    }
                    return sb.ToString();
                }
            }
        }

        /// <summary>
        /// One 4-byte record holding two big-endian 16-bit values, Kind then No.
        /// </summary>
        public class EvFailureInfo
        {
            public ushort Kind
            {
                get;
                set;
            }
            public ushort No
            {
                get;
                set;
            }

            /// <summary>
            /// Settable flag. Parse sets it to true, while an instance created directly starts as
            /// false.
            /// </summary>
            public Boolean IsEnable
            {
                get;
                set;
            }

            /// <summary>
            /// Two 16-bit fields make 4 bytes. GetStateDataFailure uses this both for its length
            /// check and for record spacing.
            /// </summary>
            public static int RecordLen
            {
                get
                {
                    return 4;
                }
            }
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("[EvFailureInfo]:");
                sb.Append("Kind=" + Kind);
                sb.Append(",No=" + No);
                return sb.ToString();
            }

            /// <summary>
            /// Same contract as SoundInfo.Parse: returns null with index unchanged if fewer than 4
            /// bytes remain, and otherwise reads a record and advances index by 4.
            /// </summary>
            public static EvFailureInfo Parse(Byte[] data, ref int index)
            {
                if ((index + RecordLen) <= (data.Length))
                {
                    EvFailureInfo ret = new EvFailureInfo();
                    // The ushort casts keep the raw 16-bit values, so FF FF reads as 65535.
                    ret.Kind = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, index));
                    ret.No = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, index + 2));
                    ret.IsEnable = true;
                    index += RecordLen;
                    return ret;
                }
                return null;
            }
        }

        /// <summary>
        /// Data failure query: the reply is a small header followed by a counted list of
        /// EvFailureInfo records.
        /// </summary>
        public class GetStateDataFailure : CmdBase, ISendCmd<ushort>, IReceiveCmd<GetStateDataFailure.ReceiveCmd>
        {
            public override eCmdType CmdType
            { get { return eCmdType.GetStateDataFailure; } }

            public Byte[] sendDataBuild(ushort inputData)
            {
                Byte[] payload = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)inputData));
                Byte[] sendData = createSendData(CmdType, payload);
                Log.DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}]",
                        CmdType, Log.LogUtil.outputByteStr(sendData), inputData);
                return sendData;
            }

            /// <summary>
            /// Any result other than success, including nodata, is logged and returned as null.
            /// </summary>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                ReceiveCmd receiveCmd = null;
                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }
                Log.DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);
                if ((receiveCmd == null) || (receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success))
                {
                    Log.DetailLog.Write("GetStateDataFailure Parser error=[" + receiveCmd + "]");
                    receiveCmd = null;
                }
                return receiveCmd;
            }

            public class ReceiveCmd
            {
                public enum eResponseCode : int
                {
                    success,
                    nodata,
                    invalidparameter,
                    other,
                }
                public eResponseCode ResponseCode
                {
                    get;
                    set;
                }

                public Byte State
                {
                    get;
                    set;
                }
                public EvFailureInfo[] Ev
                {
                    get;
                    set;
                }

                /// <summary>
                /// Payload layout: byte 0 is State, byte 1 is not read, bytes 2–3 hold the record
                /// count, and records follow from offset 4. Response codes map as in the main
                /// failure reply.
                /// </summary>
                public ReceiveCmd(ResponseData receiveData)
                {
                    ResponseData = receiveData;
                    ResponseCode = eResponseCode.other;
                    if (receiveData.Response == 0)
                    {
                        // This minimum covers only the 4-byte header; the record area is checked
                        // after the count is known.
                        if (ResponseData.PayloadData.Length >= 4)
                        {
                            byte[] tmp = ResponseData.PayloadData;
                            this.State = tmp[0];
                            // The count is unsigned, so its range is 0 to 65535; zero gives an
                            // empty Ev array with success.
                            int num = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(tmp, 2));
                            // For example, num = 3 needs 4 + 4 × 3 = 16 bytes. Passing this check
                            // means every Parse call below returns a record.
                            if (4 + (EvFailureInfo.RecordLen * num) <= tmp.Length)
                            {
                                Ev = new EvFailureInfo[num];
                                // index starts after the header and advances by 4 per record:
                                // offsets 4, 8, 12 for three records.
                                for (int i = 0, index = 4; i < Ev.Length; i++)
                                {
                                    Ev[i] = EvFailureInfo.Parse(tmp, ref index);
                                }
                                ResponseCode = eResponseCode.success;
                            }
                        }
                    }
                    else
                    {
                        if (receiveData.Response == 0x00000200)
                        {
                            ResponseCode = eResponseCode.nodata;
                        }
                        else if (receiveData.Response == 0x00000902)
                        {
                            ResponseCode = eResponseCode.invalidparameter;
                        }
                    }
                }

                public ResponseData ResponseData
                {
                    get;
                    set;
                }

                public override string ToString()
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Ret=" + ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        sb.Append(",ResData=" + ResponseData);
                        sb.Append(",State=" + State);
                        sb.Append(",Ev=" + Log.LogUtil.outputObjectStr(Ev));
                    }
                    return sb.ToString();
                }
            }
        }

        /// <summary>
        /// Terminal failure query: the reply is a fixed 18-byte state block.
        /// </summary>
        public class GetStateTermFailure : CmdBase, ISendCmd<ushort>, IReceiveCmd<GetStateTermFailure.ReceiveCmd>
        {
            public override eCmdType CmdType
            { get { return eCmdType.GetStateTermFailure; } }

            public Byte[] sendDataBuild(ushort inputData)
            {
                Byte[] payload = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)inputData));
                Byte[] sendData = createSendData(CmdType, payload);
                Log.DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}]",
                        CmdType, Log.LogUtil.outputByteStr(sendData), inputData);
                return sendData;
            }

            /// <summary>
            /// Non-success replies are logged and returned as null.
            /// </summary>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                ReceiveCmd receiveCmd = null;
                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }
                Log.DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);
                if ((receiveCmd == null) || (receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success))
                {
                    Log.DetailLog.Write("GetStateTermFailure Parser error=[" + receiveCmd + "]");
                    receiveCmd = null;
                }
                return receiveCmd;
            }

            public class ReceiveCmd
            {
                public enum eResponseCode : int
                {
                    success,
                    nodata,
                    invalidparameter,
                    other,
                }
                public eResponseCode ResponseCode
                {
                    get;
                    set;
                }

                public Byte[] State
                {
                    get;
                    set;
                }                

                /// <summary>
                /// Response 0 with at least 18 bytes gives success. Codes 0x00000200 and 0x00000902
                /// map to nodata and invalidparameter; anything else stays other.
                /// </summary>
                public ReceiveCmd(ResponseData receiveData)
                {
                    ResponseData = receiveData;
                    ResponseCode = eResponseCode.other;
                    if (receiveData.Response == 0)
                    {
                        if (ResponseData.PayloadData.Length >= 18)
                        {
                            byte[] tmp = ResponseData.PayloadData;
                            // Copies the first 18 bytes into a new array; any trailing bytes are
                            // ignored.
                            State = new ArraySegment<byte>(tmp, 0, 18).ToArray();
                            ResponseCode = eResponseCode.success;
                        }
                    }
                    else
                    {
                        if (receiveData.Response == 0x00000200)
                        {
                            ResponseCode = eResponseCode.nodata;
                        }
                        else if (receiveData.Response == 0x00000902)
                        {
                            ResponseCode = eResponseCode.invalidparameter;
                        }
                    }
                }

                public ResponseData ResponseData
                {
                    get;
                    set;
                }

                public override string ToString()
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Ret=" + ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        sb.Append(",ResData=" + ResponseData);
                        sb.Append(",State=" + Log.LogUtil.outputObjectStr(State));
                    }
                    return sb.ToString();
                }
            }
        }

        /// <summary>
        /// One 8-byte amplifier record, kept as raw bytes without splitting it into fields.
        /// </summary>
        public class AmpFailureInfo
        {
            public Byte[] State
            {
                get;
                set;
            }

            /// <summary>
            /// Set to true by Parse; false on an instance created directly.
            /// </summary>
            public Boolean IsEnable
            {
                get;
                set;
            }

            public static int RecordLen
            {
                get
                {
                    return 8;
                }
            }
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("[AmpFailureInfo]:");
                sb.Append("State=" + Log.LogUtil.outputObjectStr(State));
                return sb.ToString();
            }

            /// <summary>
            /// Returns null with index unchanged when fewer than 8 bytes remain, and otherwise
            /// copies 8 bytes and advances index by 8.
            /// </summary>
            public static AmpFailureInfo Parse(Byte[] data, ref int index)
            {
                if ((index + RecordLen) <= (data.Length))
                {
                    AmpFailureInfo ret = new AmpFailureInfo();
                    // ArraySegment.ToArray makes a fresh copy, so State is independent of the
                    // source buffer.
                    ret.State = new ArraySegment<byte>(data, index, RecordLen).ToArray();
                    ret.IsEnable = true;
                    index += RecordLen;
                    return ret;
                }
                return null;
            }
        }

        /// <summary>
        /// Amplifier failure query: the reply holds exactly four AmpFailureInfo records and has no
        /// count field.
        /// </summary>
        public class GetStateAmpFailure : CmdBase, ISendCmd<ushort>, IReceiveCmd<GetStateAmpFailure.ReceiveCmd>
        {
            public override eCmdType CmdType
            { get { return eCmdType.GetStateAmpFailure; } }

            public Byte[] sendDataBuild(ushort inputData)
            {
                Byte[] payload = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)inputData));
                Byte[] sendData = createSendData(CmdType, payload);
                Log.DetailLog.WriteA("CmdType=[{0}], sendData=[{1}], inputData=[{2}]",
                        CmdType, Log.LogUtil.outputByteStr(sendData), inputData);
                return sendData;
            }

            /// <summary>
            /// Non-success replies are logged and returned as null.
            /// </summary>
            public ReceiveCmd receiveDataParser(ResponseData response)
            {
                ReceiveCmd receiveCmd = null;
                if (response != null)
                {
                    receiveCmd = new ReceiveCmd(response);
                }
                Log.DetailLog.WriteA("receiveCmd=[{0}]", receiveCmd);
                if ((receiveCmd == null) || (receiveCmd.ResponseCode != ReceiveCmd.eResponseCode.success))
                {
                    Log.DetailLog.Write("GetStateAmpFailure Parser error=[" + receiveCmd + "]");
                    receiveCmd = null;
                }
                return receiveCmd;
            }

            public class ReceiveCmd
            {
                public enum eResponseCode : int
                {
                    success,
                    nodata,
                    invalidparameter,
                    other,
                }
                public eResponseCode ResponseCode
                {
                    get;
                    set;
                }
                public AmpFailureInfo[] Amp
                {
                    get;
                    set;
                }

                /// <summary>
                /// Response codes map as in the other failure replies. On response 0 the payload
                /// must hold all four records, or the code stays other.
                /// </summary>
                public ReceiveCmd(ResponseData receiveData)
                {
                    // 8 × 4 = 32 bytes. The record count is fixed at 4 here and in the array
                    // below, so both must change together.
                    int payloadNum = AmpFailureInfo.RecordLen * 4;
                    ResponseData = receiveData;
                    ResponseCode = eResponseCode.other;
                    if (receiveData.Response == 0)
                    {
                        if (ResponseData.PayloadData.Length >= payloadNum)
                        {
                            byte[] tmp = ResponseData.PayloadData;
                            Amp = new AmpFailureInfo[4];
                            // Records are read from offset 0 at 0, 8, 16, 24. The 32-byte check
                            // guarantees each Parse returns a record.
                            for (int i = 0, index = 0; i < Amp.Length; i++)
                            {
                                Amp[i] = AmpFailureInfo.Parse(tmp, ref index);
                            }
                            ResponseCode = eResponseCode.success;
                        }
                    }
                    else
                    {
                        if (receiveData.Response == 0x00000200)
                        {
                            ResponseCode = eResponseCode.nodata;
                        }
                        else if (receiveData.Response == 0x00000902)
                        {
                            ResponseCode = eResponseCode.invalidparameter;
                        }
                    }
                }

                public ResponseData ResponseData
                {
                    get;
                    set;
                }

                /// <summary>
                /// Detail, meaning the raw response and the four records, is appended only when
                /// DetailLogOutput is set.
                /// </summary>
                public override string ToString()
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Ret=" + ResponseCode);
                    if (PcDataSetting.Instance.DetailLogOutput)
                    {
                        sb.Append(",ResData=" + ResponseData);
                        sb.Append(",Amp=" + Log.LogUtil.outputObjectStr(Amp));
                    }
                    return sb.ToString();
                }
            }
        }
    }
}
