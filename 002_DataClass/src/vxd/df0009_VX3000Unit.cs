/*
 * Holds the network settings and model of one VX3000 unit, read from a binary frame and never
 * written back. Create builds an empty instance through the protected constructor and fills it
 * with Deserialize, which takes the ID from the tag signature and the addresses and model from
 * fixed payload offsets. Initialize derives a default control IP from the ID, so the ID must be
 * set first. Property setters raise change notifications only on a real change, but Deserialize
 * writes most backing fields directly, so loading raises at most one notification, for Model.
 * ValidateNG reports an out-of-range ID or an undefined model without changing anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RM = ResourceServiceLib.Properties.Resources;

namespace DataClass.vxd
{
    /// <summary>
    /// 表示バイナリ伝文 0009:VX3000ユニットの表すクラス。
    /// </summary>
    public class df0009_VX3000Unit : DataFrame
    {
        /// <summary>制御IPアドレスの初期値。</summary>
        public static readonly uint DefControlIp = 0xC0A80000;
        /// <summary>サブネットマスクの初期値。</summary>
        public static readonly uint DefSubnet = 0xFFFFFF00;
        /// <summary>デフォルトゲートウェイの初期値。</summary>
        public static readonly uint DefDefaultGateWay = 0x00000000;
        /// <summary>マルチキャストアドレスの初期値。</summary>
        public static readonly uint DefMulticastIp = df0004_SystemPreset.DefMulticastIp;
        /// <summary>ユニットの機種の初期値。</summary>
        public static readonly VXModel DefModel = VXModel.VX3004F;
        /// <summary>ネットワークエリアIDの初期値(変更不可能)。</summary>
        public static readonly byte DefNetworkAreaID = 0x00;

        /// <summary>
        /// 制御IPアドレスの初期値を取得または設定する値。
        /// 受け取った値が初期値と異なる場合は、プロパティ変更通知を発火する。
        /// </summary>
        protected uint ControlIp_;
        /// <summary>
        /// サブネットマスクの初期値を取得または設定する値。
        /// 受け取った値が初期値と異なる場合は、プロパティ変更通知を発火する。
        /// </summary>
        protected uint Subnet_;
        /// <summary>
        /// デフォルトゲートウェイの初期値を取得または設定する値。
        /// 受け取った値が初期値と異なる場合は、プロパティ変更通知を発火する。
        /// </summary>
        protected uint DefaultGateWay_;
        /// <summary>
        /// ユニットの機種の初期値を取得または設定する値。
        /// 受け取った値が初期値と異なる場合は、プロパティ変更通知を発火する。
        /// </summary>
        protected VXModel Model_;

        /// <summary>
        /// VX3000状態の一覧を取得する値。       
        /// </summary>
        public Map<ushort, df0086_VX3000CT> Ct { get; protected set; }
            = new Map<ushort, df0086_VX3000CT>();

        /// <summary>
        /// バイナリ伝文 0009:VX3000ユニットを表すクラスの新しいインスタンスを初期化する空のコンストラクタ。
        /// </summary>
        /// <param name="owner">親パラメータファイルクラスのインスタンス。</param>
        protected df0009_VX3000Unit(SettingsBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// バイナリ伝文 0009:VX3000ユニットを表すクラスの新しいインスタンスを初期化するコンストラクタ。
        /// </summary>
        /// <param name="owner">親パラメータクラスの</param>
        /// <param name="id">ID。</param>
        /// <param name="init"></param>
        public df0009_VX3000Unit(SettingsBase owner, ushort id, bool init = false)
            : base(owner)
        {
            // The ID is stored before Initialize runs because Initialize builds the default
            // control IP from it.
            ID = id;
            if (init) Initialize();
        }

        /// <summary>
        /// タグ。
        /// </summary>
        public VxdTag Tag { get { return VxdTag.t0009_VX3000Unit; } }

        /// <summary>
        /// IDを取得する値。製造者が自由に設定できる値。
        /// </summary>
        public ushort ID { get; private set; }
        /// <summary>
        ///　制御IPアドレスを取得または設定する値。
        /// 値が更新された場合はプロパティ変更通知を発火する。
        /// </summary>
        public uint ControlIp
        {
            get { return ControlIp_; }
            // Equal values are ignored, so assigning the current value raises no notification; the
            // same pattern holds for the setters below.
            set { if (value != ControlIp_) { ControlIp_ = value; OnPropertyChanged(); } }
        }
        /// <summary>
        /// サブネットマスクを取得または設定する値。
        /// 値が更新された場合はプロパティ変更通知を発火する。
        /// </summary>
        public uint Subnet
        {
            get { return Subnet_; }
            set { if (value != Subnet_) { Subnet_ = value; OnPropertyChanged(); } }
        }
        /// <summary>
        /// デフォルトゲートウェイを取得または設定する値。
        /// 値が更新された場合はプロパティ変更通知を発火する。
        /// </summary>
        public uint DefaultGateWay
        {
            get { return DefaultGateWay_; }
            set { if (value != DefaultGateWay_) { DefaultGateWay_ = value; OnPropertyChanged(); } }
        }
        /// <summary>
        ///　ユニットの機種を取得または設定する値。
        /// 値が更新された場合はプロパティ変更通知を発火する。
        /// </summary>
        public VXModel Model
        {
            get { return Model_; }
            set { if (value != Model_) { Model_ = value; OnPropertyChanged(); } }
        }
        /// <summary>
        /// PM状態を取得する値。
        /// </summary>
        public df0089_VX3000PM Pm { get; internal set; }
        /// <summary>
        /// 表示用文字列を取得する値。
        /// </summary>
        public string DisplayName
        {
            // Combines the model name, a localized ID label and the numeric ID; for an unknown
            // model ModelName is empty, so the text starts with the parenthesis.
            get { return $"{ModelName}({RM.UiCommon_ID}:{ID})"; }
        }
        /// <summary>
        /// ユニットの機種名を取得する値。
        /// </summary>
        public string ModelName 
        {
            get
            {
                // Only the three listed models have a name; any other value, including a byte from
                // Deserialize that is not a defined VXModel, gives an empty string.
                switch (Model)
                {
                    case VXModel.VX3004F:
                        return RM.UiAddUnit_VX_3004F;
                    case VXModel.VX3008F:
                        return RM.UiAddUnit_VX_3008F;
                    case VXModel.VX3016F:
                        return RM.UiAddUnit_VX_3016F;
                    default:
                        return string.Empty;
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
        public static df0009_VX3000Unit Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            // The protected constructor leaves every field at its default until Deserialize fills
            // it; this Deserialize either returns true or throws on a short payload, so a short
            // payload surfaces as an exception rather than a null result.
            df0009_VX3000Unit frame = new df0009_VX3000Unit(owner);
            if (!frame.Deserialize(tag, p))
            {
                return null;
            }
            return frame;
        }

        /// <summary>
        /// IDを指定してキーを取得する静的メソッド。
        /// </summary>
        /// <param name="id">ユニットID。</param>
        /// <returns>キー情報。</returns>
        public static uint GetKey(ushort id)
        {
            // The key is the unit ID widened to uint; the zone and control output frames call this
            // same method to find the unit they refer to.
            return id;
        }

        /// <summary>
        /// フレームID。
        /// </summary>
        public override ushort FrameId { get { return (ushort)Tag; } }
        /// <summary>
        /// フレーム参照辞書のキー(フレームID)。
        /// </summary>
        public static ushort FrameIndex { get { return (ushort)VxdTag.t0009_VX3000Unit; } }
        /// <summary>
        /// キー情報。
        /// </summary>
        public override uint Key { get { return GetKey(ID); } }
        /// <summary>
        /// ペイロードサイズ。
        /// </summary>
        public override ushort PayloadSize { get { return 0x0097; } }
        /// <summary>
        /// 最小ペイロードサイズ。
        /// </summary>
        public override ushort MinPayloadSize { get { return 0x0095; } }

        /// <summary>
        /// 初期化する。
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Shift binds tighter than OR, so this is DefControlIp | (14 << 8) | (byte)(1 + ID);
            // ID 0 gives 0xC0A80E01 and ID 9 gives 0xC0A80E0A, while ID 255 wraps the last byte to
            // 0 and gives 0xC0A80E00.
            ControlIp = DefControlIp | ((14U + DefNetworkAreaID) << 8 | (byte)(1 + ID));
            Subnet = DefSubnet;
            DefaultGateWay = DefDefaultGateWay;
            Model = DefModel;
        }

        /// <summary>
        /// キー文字列を取得する。
        /// </summary>
        /// <returns></returns>
        public override string ToKeyString()
        {
            return string.Format("Tag={0}, ID={1}", Tag, ID);
        }

        /// <summary>
        /// 属性文字列を取得する。
        /// </summary>
        /// <returns></returns>
        public override string ToAttrString()
        {
            // Each address is shown as eight uppercase hex digits, for example a subnet of
            // 0xFFFFFF00 prints as FFFFFF00.
            return string.Format("ControlIp={0}, Subnet={1}, DefaultGateWay={2}, Model={3}", 
                ControlIp.ToString("X8"), Subnet.ToString("X8"), DefaultGateWay.ToString("X8"), Model);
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
            //送り元:VX3000→パラメータファイル/テストプログラム
            if (tag.Payload.Length < MinPayloadSize) throw new DataClassException(DMECode.PayloadLength);
            // The unit ID comes from the tag signature, not from the payload, so the payload holds
            // only the settings.
            ID = tag.Signature1;
            byte[] pl = tag.Payload;
            int index = 0;
            // Bytes are combined big-endian: payload bytes C0 A8 0E 01 give 0xC0A80E01; writing
            // the backing field skips the change notification during loading.
            ControlIp_ = (uint)(pl[index++] << 0x18 | pl[index++] << 0x10 | pl[index++] << 0x08 | pl[index++]);
            index += 4; //MulticastIp
            // Subnet occupies payload offsets 8 to 11, after the skipped four bytes.
            Subnet_ = (uint)(pl[index++] << 0x18 | pl[index++] << 0x10 | pl[index++] << 0x08 | pl[index++]);
            // Gateway occupies offsets 12 to 15, read in the same big-endian order.
            DefaultGateWay_ = (uint)(pl[index++] << 0x18 | pl[index++] << 0x10 | pl[index++] << 0x08 | pl[index++]);
            index += 128; //Name
            // The model byte sits at offset 144, the last byte read, which the 0x95 minimum length
            // covers; it goes through the property, so a value that differs from the current one
            // raises a notification, and any byte value is accepted here and checked later in
            // ValidateNG.
            Model = (VXModel)pl[index++];
            return true;
        }

        /// <summary>
        /// 入力データの調港性をチェックする。
        /// </summary>
        /// <param name="frames">フレームのリスト</param>
        /// <returns></returns>
        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // Each failed check yields one message and nothing is changed; as an iterator, the
            // checks run only when the result is enumerated.
            if (ID >= DataConst.MaxVxUnit)
                yield return string.Format("ID:[{0}]", ID);
            if (!Enum.IsDefined(typeof(VXModel), Model))
                yield return string.Format("Model:[{0}]", Model);
        }
    }
}
