/*
 * Holds, for one control output pattern and one VX unit, three output masks: 32 bits for VX
 * outputs, 16 for PM outputs and 8 for RM outputs. The two-part indexer picks a mask by device
 * type and a bit by ID, and all writes go through the properties so that changes raise
 * notifications. Deserialize accepts payloads of four to seven bytes and fills any missing PM or
 * RM mask with its default. FrameCooperation attaches the frame to its control output pattern,
 * ValidateNG reports a pattern or unit that is out of range or absent, and ValidateFixed clears
 * the PM mask when the unit's PM frame is missing. The frame is read-only: Serialize throws.
 */
using System;
using System.Collections.Generic;
using RM = ResourceServiceLib.Properties.Resources;

namespace DataClass.vxd
{
    /// <summary>
    /// 表示バイナリ伝文 0039:制御出力パターン割付VXを表すクラス。
    /// </summary>
    public class df0039_VX : DataFrame
    {
        /// <summary>
        /// 本フレームに設定されているデバイスで操作を行う場合のデバイス種別。
        /// </summary>
        public enum Type { VX, PM, RM }

        /// <summary>VXの初期値。</summary>
        public static readonly uint DefVxCout = 0x00000000;
        /// <summary>PMの初期値。</summary>
        public static readonly ushort DefPmCout = 0x0000;
        /// <summary>RMの初期値。</summary>
        public static readonly byte DefRmCout = 0x00;

        /// <summary>
        /// VXの初期値を取得または設定する値。
        /// 受け取った値が初期値と異なる場合は、プロパティ変更通知を発火する。
        /// </summary>
        protected uint VxCout_;
        /// <summary>
        /// PMの初期値を取得または設定する値。
        /// 受け取った値が初期値と異なる場合は、プロパティ変更通知を発火する。
        /// </summary>
        protected ushort PmCout_;
        /// <summary>
        /// RMの初期値を取得または設定する値。
        /// 受け取った値が初期値と異なる場合は、プロパティ変更通知を発火する。
        /// </summary>
        protected byte RmCout_;


        /// <summary>
        /// バイナリ伝文 0039:制御出力パターン割付VXを表すクラスの新しいインスタンスを
        /// 初期化する空のコンストラクタ。
        /// </summary>
        /// <param name="owner">親パラメータファイルクラスのインスタンス。</param>
        protected df0039_VX(SettingsBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// バイナリ伝文 0039:制御出力パターン割付VXを表すクラスの新しいインスタンスを初期化するコンストラクタ。
        /// </summary>
        /// <param name="owner">親パラメータファイルクラスのインスタンス。</param>
        /// <param name="patternId">制御出力パターン番号。</param>
        /// <param name="unitId">VXユニット番号。</param>
        /// <param name="init"></param>
        public df0039_VX(SettingsBase owner, ushort patternId, ushort unitId, bool init = false)
            : base(owner)
        {
            // Both numbers are stored before Initialize, which clears all three masks.
            PatternID = patternId;
            UnitID = unitId;
            if (init) Initialize();
        }

        /// <summary>
        /// タグ
        /// </summary>
        public VxdTag Tag { get { return VxdTag.t0039_VX; } }
        /// <summary>
        /// 制御出力パターン番号を取得する値。
        /// </summary>
        public ushort PatternID { get; private set; }
        /// <summary>
        /// VXユニット番号を取得する値。
        /// </summary>
        public ushort UnitID { get; private set; }
        /// <summary>
        /// VXの出力対象を取得または設定する値。
        /// 値が更新された場合はプロパティ変更通知を発火する。
        /// </summary>
        public uint VxCout
        {
            get { return VxCout_; }
            set { if (value != VxCout_) { VxCout_ = value; OnPropertyChanged(); } }
        }
        /// <summary>
        /// PMの出力対象を取得または設定する値。
        /// 値が更新された場合はプロパティ変更通知を発火する。
        /// </summary>
        public ushort PmCout
        {
            get { return PmCout_; }
            set { if (value != PmCout_) { PmCout_ = value; OnPropertyChanged(); } }
        }
        /// <summary>
        /// RMの出力対象を取得または設定する値。
        /// 値が更新された場合はプロパティ変更通知を発火する。
        /// </summary>
        public byte RmCout
        {
            get { return RmCout_; }
            set { if (value != RmCout_) { RmCout_ = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// デバイス種別と出力先現示IDを指定して出力有無を取得または設定するインデクサ。
        /// </summary>
        /// <param name="type">デバイス種別（VX、PM、RM）。</param>
        /// <param name="id">出力先現示ID（0～）。</param>
        /// <returns>指定したデバイス種別、出力対象現示IDの出力有無。</returns>
        public bool this[df0039_VX.Type type, byte id]
        {
            get
            {
                // Each mask has its own upper bound, MaxCout, MaxPmCout or MaxRm; an ID past that
                // bound, or a type value outside the enum, reads as false.
                switch (type)
                {
                    case df0039_VX.Type.VX:
                        return (id < DataConst.MaxCout) && ((VxCout >> id & 1) != 0);
                    case df0039_VX.Type.PM:
                        return (id < DataConst.MaxPmCout) && ((PmCout >> id & 1) != 0);
                    case df0039_VX.Type.RM:
                        return (id < DataConst.MaxRm) && ((RmCout >> id & 1) != 0);
                }
                return false;
            }
            set
            {
                // The bit is computed once for every case but applied only when the ID is below
                // the chosen type's bound; out-of-range IDs and unknown types change nothing.
                int bit = 1 << id;
                switch (type)
                {
                    case df0039_VX.Type.VX:
                        if (id < DataConst.MaxCout)
                        {
                            // Clears the bit and sets it again when value is true: with VxCout
                            // 0x00000001, setting VX ID 3 to true gives 0x00000009.
                            VxCout = (uint)((VxCout & ~bit) | (uint)((value) ? bit : 0));
                        }
                        break;
                    case df0039_VX.Type.PM:
                        if (id < DataConst.MaxPmCout)
                        {
                            // Same pattern on the 16-bit mask: with PmCout 0x0006, setting PM ID 1
                            // to false gives 0x0004.
                            PmCout = (ushort)((PmCout & ~bit) | (ushort)((value) ? bit : 0));
                        }
                        break;
                    case df0039_VX.Type.RM:
                        if (id < DataConst.MaxRm)
                        {
                            // Same pattern on the 8-bit mask: with RmCout 0x00, setting RM ID 7 to
                            // true gives 0x80.
                            RmCout = (byte)((RmCout & ~bit) | (byte)((value) ? bit : 0));
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// IDを指定してデータを取得する静的メソッド。
        /// </summary>
        /// <param name="owner">親パラメータファイルクラスのインスタンス。</param>
        /// <param name="tag">タグ情報。</param>
        /// <param name="p">DataFrameの入力時に必要となる追加情報。</param>
        /// <returns>入力に成功した場合はtrue、失敗した場合はfalse。</returns>
        public static df0039_VX Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            df0039_VX frame = new df0039_VX(owner);
            if (!frame.Deserialize(tag, p))
            {
                return null;
            }
            return frame;
        }

        /// <summary>
        /// IDを指定してキーを取得する静的メソッド。
        /// </summary>
        /// <param name="patternId">パターン番号。</param>
        /// <param name="unitId">ユニット番号。</param>
        /// <returns>キー情報。</returns>
        public static uint GetKey(ushort patternId,ushort unitId)
        {
            // Same packing as the zone frame: pattern in the upper 16 bits and unit in the lower,
            // so pattern 2 with unit 1 gives 0x00020001.
            return (uint)patternId << 16 | (uint)unitId;
        }

        /// <summary>
        /// フレームID。
        /// </summary>
        public override ushort FrameId { get { return (ushort)Tag; } }
        /// <summary>
        /// ペイロードサイズ。
        /// </summary>
        public override ushort PayloadSize { get { return 0x0007; } }
        /// <summary>
        /// 最小ペイロードサイズ。
        /// </summary>
        public override ushort MinPayloadSize { get { return 0x0004; } }
        /// <summary>
        /// 有効フラグ。
        /// </summary>
        public override bool IsValid { get { return VxCout != DefVxCout || PmCout != DefPmCout || RmCout != DefRmCout; } }
        /// <summary>
        /// キー情報。
        /// </summary>
        public override uint Key { get { return GetKey(PatternID, UnitID); } }

        /// <summary>
        /// 初期化する。
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            VxCout = DefVxCout;
            PmCout = DefPmCout;
            RmCout = DefRmCout;
        }

        /// <summary>
        /// キー文字列を取得する。
        /// </summary>
        /// <returns>キー文字列。</returns>
        public override string ToKeyString()
        {
            return string.Format("Tag={0}, PatternID={1}, UnitID={2}", Tag, PatternID, UnitID);
        }

        /// <summary>
        /// 属性文字列を取得する。
        /// </summary>
        /// <returns>属性文字列。</returns>
        public override string ToAttrString()
        {
            // Each mask is printed in binary and left-padded with zeros to its bound, so the width
            // matches the number of addressable outputs; PadLeft never shortens a longer string.
            return "VxCout=" + Convert.ToString(VxCout, 2).PadLeft(DataConst.MaxCout, '0') + ", PmCout="
                + Convert.ToString(PmCout, 2).PadLeft(DataConst.MaxPmCout, '0') + ", RmCout=" + Convert.ToString(RmCout, 2).PadLeft(DataConst.MaxRm, '0');
        }

        // Read only: loaded only through VXDsc, which never writes a file.
        public override byte[] Serialize(AdditionalInfo p) => throw new NotSupportedException();
        /// <summary>
        /// バイナリフレームからクラスのインスタンスを生成する。
        /// </summary>
        /// <param name="tag">伝文のタグ情報。</param>
        /// <param name="p">DataFrameの入力時に必要となる追加情報。</param>
        /// <returns>成功した場合はTrue、失敗した場合はFalse。</returns>
        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            // Four bytes are enough to hold the VX mask; the PM and RM masks are optional.
            if (tag.Payload.Length < MinPayloadSize) throw new DataClassException(DMECode.PayloadLength);
            PatternID = tag.Signature1;
            UnitID = tag.Signature2;
            byte[] pl = tag.Payload;
            int index = 0;
            // The VX mask always occupies offsets 0 to 3, read in the machine's byte order;
            // writing the backing fields raises no notifications during loading.
            VxCout_ = BitConverter.ToUInt32(pl, index);
            index += 4;
            // PM is read only when at least six bytes exist: a 4-byte payload gives PM and RM
            // defaults, a 6-byte payload reads PM but defaults RM, and a 7-byte payload reads all
            // three.
            PmCout_ = tag.Payload.Length >= (2 + MinPayloadSize) ? BitConverter.ToUInt16(pl, index) : DefPmCout;
            // The index advances even when PM was defaulted, so RM is always read from offset 6.
            index += 2;
            RmCout_ = tag.Payload.Length >= (3 + MinPayloadSize) ? pl[index] : DefRmCout;
            ++index;
            return true;
        }
        /// <summary>
        /// 他フレームとの関連付けを行う。
        /// </summary>
        /// <param name="frames">フレームのリスト</param>
        /// <returns></returns>
        public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if (!base.FrameCooperation(frames)) return false;

            // Looks up the control output pattern frame by its own key; when the table or the
            // frame is missing, or the type differs, the frame is left unattached and true is
            // still returned.
            df0038_ControlOutputPattern pattern = frames[(ushort)VxdTag.t0038_ControlOutputPattern]?[df0038_ControlOutputPattern.GetKey(PatternID)] as df0038_ControlOutputPattern;
            if (pattern != null)
            {
                // Registers this frame in the pattern's VX collection under its unit number,
                // replacing any frame already stored there.
                pattern.VX[UnitID] = this;
            }
            return true;
        }

        /// <summary>
        /// 入力データの調港性をチエツクする。
        /// </summary>
        /// <param name="frames">フレームのリスト</param>
        /// <returns></returns>
        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // A pattern number that is out of range or has no frame in table 0x38 yields one
            // message; a missing table counts as absent.
            if (PatternID >= DataConst.MaxCoutPattern || frames[0x38]?[df0038_ControlOutputPattern.GetKey(PatternID)] == null)
                yield return string.Format("PatternID:[{0}]", PatternID);
            // The unit is looked up in table 0x09 with the unit frame's GetKey, so a missing or
            // out-of-range unit yields one message.
            if (UnitID >= DataConst.MaxVxUnit || frames[0x09]?[df0009_VX3000Unit.GetKey(UnitID)] == null)
                yield return string.Format("UnitID:[{0}]", UnitID);
        }
    
        /// <summary>
        /// 入力データの補った矛盾値をチエツクする。
        /// </summary>
        /// <param name="frames">フレームのリスト</param>
        /// <returns></returns>
        public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            //参照されるPM状態の伝文が存在しない場合は、PMの出力対象を初期値に戻す。
            if (PmCout != DefPmCout && frames[(ushort)VxdTag.t0089_VX3000PM]?[df0089_VX3000PM.GetKey(UnitID, 0)] == null)
                yield return string.Format("PmCout:[{0}]->[{1}]", PmCout, PmCout = DefPmCout);
        }
    }
}
