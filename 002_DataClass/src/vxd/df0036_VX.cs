/*
 * Holds, for one zone pattern and one VX unit, a 16-bit mask in which each bit marks whether a
 * zone is included. The pair of pattern number and unit number identifies the frame, is taken from
 * the tag signatures when reading, and is packed into one key. The byte indexer reads and writes
 * single bits through the Zone property, so every change goes through its change notification.
 * After loading, FrameCooperation attaches the frame to its zone pattern frame, and ValidateNG
 * reports a pattern or unit that is out of range or absent. The frame is read-only: Serialize
 * throws.
 */
using System;
using System.Collections.Generic;
using RM = ResourceServiceLib.Properties.Resources;

namespace DataClass.vxd
{
    /// <summary>
    /// 表示バイナリ伝文 0036:ゾーンパターンを表すクラス。
    /// </summary>
    public class df0036_VX : DataFrame
    {

        /// <summary>ゾーンの初期値。</summary>
        public static readonly ushort DefZone = 0x0000;

        /// <summary>
        /// ゾーンの初期値を取得または設定する値。
        /// 受け取った値が初期値と異なる場合は、プロパティ変更通知を発火する。
        /// </summary>
        protected ushort Zone_;


        /// <summary>
        /// バイナリ伝文 0036:ゾーンパターンを表すクラスの新しいインスタンスを
        /// 初期化する空のコンストラクタ。
        /// </summary>
        /// <param name="owner">親パラメータファイルクラスのインスタンス。</param>
        protected df0036_VX(SettingsBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// バイナリ伝文 0036:ゾーンパターンを表すクラスの新しいインスタンスを初期化するコンストラクタ。
        /// </summary>
        /// <param name="owner">親パラメータファイルクラスのインスタンス。</param>
        /// <param name="patternId">ゾーンパターン番号。</param>
        /// <param name="unitId">VXユニット番号。</param>
        /// <param name="init"></param>
        public df0036_VX(SettingsBase owner, ushort patternId, ushort unitId, bool init = false)
            : base(owner)
        {
            // Both numbers are stored before Initialize, which resets only the zone mask.
            PatternID = patternId;
            UnitID = unitId;
            if (init) Initialize();
        }

        /// <summary>
        /// タグ
        /// </summary>
        public VxdTag Tag { get { return VxdTag.t0036_VX; } }

        /// <summary>
        /// パターン番号を取得する値。
        /// </summary>
        public ushort PatternID { get; private set; }
        /// <summary>
        /// VXユニット番号を取得する値。
        /// </summary>
        public ushort UnitID { get; private set; }
        /// <summary>
        /// ゾーンを取得または設定する値。
        /// 値が更新された場合はプロパティ変更通知を発火する。
        /// </summary>
        public ushort Zone
        {
            get { return Zone_; }
            set { if (value != Zone_) { Zone_ = value;  OnPropertyChanged(); } }
        }

        /// <summary>
        /// IDを指定して現示のインデクサ。
        /// </summary>
        /// <param name="id">ID（0～DataConst.MaxZone-1を指定する）。</param>
        /// <returns>指定したIDが示すゾーンの有・無。</returns>
        public bool this[byte id]
        {
            // IDs at or above DataConst.MaxZone read as false; for Zone 0x0005 (binary 101), ID 0
            // and ID 2 are true and ID 1 is false.
            get { return (id < DataConst.MaxZone) && ((Zone >> id & 1) != 0); }
            set
            {
                if (id < DataConst.MaxZone)
                {
                    // Clears the bit and then sets it again when value is true: with Zone 0x0005,
                    // setting ID 1 to true gives 0x0007 and setting ID 0 to false gives 0x0004;
                    // out-of-range IDs are ignored without error.
                    int bit = 1 << id;
                    Zone = (ushort)((Zone & ~bit) | (value ? bit : 0));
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
        public static df0036_VX Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            df0036_VX frame = new df0036_VX(owner);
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
            // Pattern number in the upper 16 bits and unit number in the lower 16, so pattern 3
            // with unit 5 gives key 0x00030005.
            return (uint)patternId << 16 | (uint)unitId;
        }

        /// <summary>
        /// フレームID。
        /// </summary>
        public override ushort FrameId { get { return (ushort)Tag; } }
        /// <summary>
        /// ペイロードサイズ。
        /// </summary>
        public override ushort PayloadSize { get { return 0x0002; } }
        /// <summary>
        /// 有効フラグ。
        /// </summary>
        public override bool IsValid { get { return Zone != DefZone; } }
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
            Zone = DefZone;
        }

        /// <summary>
        /// キー文字列を取得する。
        /// </summary>
        /// <returns></returns>
        public override string ToKeyString()
        {
            return string.Format("Tag={0}, PatternID={1}, UnitID={2}", Tag, PatternID, UnitID);
        }

        /// <summary>
        /// 属性文字列を取得する。
        /// </summary>
        /// <returns></returns>
        public override string ToAttrString()
        {
            // Printed in binary without leading zeros, so Zone 5 shows as 101 and an empty mask as
            // 0.
            return "Zone=" + Convert.ToString(Zone, 2);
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
            // A payload shorter than MinPayloadSize throws instead of returning false.
            if (tag.Payload.Length < MinPayloadSize) throw new DataClassException(DMECode.PayloadLength);
            // Pattern and unit numbers come from the two tag signatures, so the payload carries
            // only the mask.
            PatternID = tag.Signature1;
            UnitID = tag.Signature2;
            byte[] pl = tag.Payload;
            int index = 0;
            // BitConverter uses the machine's byte order, unlike the explicit big-endian reads of
            // the unit frame; writing the backing field raises no notification during loading.
            Zone_ = BitConverter.ToUInt16(pl, index);
            index += 2;
            return true;
        }

        /// <summary>
        /// 他フレームとの関連付けを行う。
        /// </summary>
        /// <param name="frames">フレームのリスト</param>
        /// <returns></returns>
        public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // When the base linking fails, nothing is attached and false is returned.
            if (!base.FrameCooperation(frames)) return false;

            // The null-conditional lookup and the as cast both give null when the pattern table,
            // the pattern frame or its type is missing, and then the frame is left unattached
            // while still returning true.
            df0035_ZonePattern pattern = frames[(ushort)VxdTag.t0035_ZonePattern]?[df0035_ZonePattern.GetKey(PatternID)] as df0035_ZonePattern;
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
        public override IEnumerable<string> ValidateNG(Map<ushort,Map<uint,DataFrame>> frames)
        {
            // A pattern number that is out of range or has no frame under its key in table 53
            // yields one message; a missing table 53 counts as absent through the
            // null-conditional.
            if (PatternID >= DataConst.MaxZonePattern || frames[53]?[df0035_ZonePattern.GetKey(PatternID)] == null)
                yield return string.Format("PatternID:[{0}]", PatternID);
            // The unit is looked up with the unit frame's own GetKey, so an ID that is out of
            // range or has no unit frame in table 9 yields one message.
            if (UnitID >= DataConst.MaxVxUnit || frames[9]?[df0009_VX3000Unit.GetKey(UnitID)] == null)
                yield return string.Format("UnitID:[{0}]", UnitID);
        }

    }
}
