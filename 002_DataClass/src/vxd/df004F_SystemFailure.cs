/*
 * Models one system-failure setting of a failure pattern: five Use flags, one per monitored
 * mechanism, keyed by the pattern ID. The frame is loaded from a binary tag, with the ID in the
 * first signature slot and the five flags as one payload byte each, or from a SystemFailure
 * element under FailureInput, and it is written back both ways. After loading, FrameCooperation
 * attaches it to the df004D_FailurePattern with the same ID. ValidateNG reports an ID that is out
 * of range or has no matching pattern, and ValidateFixed resets undefined flag values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DataClass.vxd
{
    /// <summary>
    /// システム異常
    /// </summary>
    public class df004F_SystemFailure : DataFrame
    {
        /// <summary>
        /// No initializers are given, so each default is the zero value of Use; Initialize,
        /// ValidateFixed and FromXml all fall back to these.
        /// </summary>
        public static readonly Use DefDCPower;
        public static readonly Use DefVxLink;
        public static readonly Use DefRsLink;
        public static readonly Use DefDsLink;
        public static readonly Use DefDcFuse;

        protected Use DCPower_;
        protected Use VxLink_;
        protected Use RsLink_;
        protected Use DsLink_;
        protected Use DcFuse_;

        /// <summary>
        /// タグ保有のインスタンスを生成し、逆シリアル化を実行します。
        /// </summary>
        /// <param name="owner">所有者。</param>
        /// <param name="tag">タグ。</param>
        public static df004F_SystemFailure Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            var data = new df004F_SystemFailure(owner);
            if (!data.Deserialize(tag, p))
            {
                return null;
            }

            return data;
        }

        /// <summary>
        /// XML記述保有のインスタンスを生成し、XMLから値を取込みます。
        /// </summary>
        /// <param name="owner">所有者。</param>
        /// <param name="element">要素。</param>
        public static df004F_SystemFailure Create(SettingsBase owner, XElement element)
        {
            var data = new df004F_SystemFailure(owner);
            if (!data.FromXml(true, element))
            {
                return null;
            }

            return data;
        }

        /// <summary>
        /// 重複チェック用キーを生成します。
        /// </summary>
        /// <param name="id">システム異常パターンID。</param>
        public static uint GetKey(ushort id) => id;

        /// <summary>
        /// Used only by the Create factories, which set ID and the flags from the tag or the XML.
        /// </summary>
        protected df004F_SystemFailure(SettingsBase owner) : base(owner) { }

        /// <summary>
        /// With init true, all five flags start at their zero-valued defaults.
        /// </summary>
        public df004F_SystemFailure(SettingsBase owner, ushort id, bool init = false) : base(owner)
        {
            ID = id;
            if (init)
            {
                Initialize();
            }
        }

        public VxdTag Tag => VxdTag.t004F_SystemFailure;

        /// <summary>
        /// システム異常パターンIDを。
        /// </summary>
        public ushort ID { get; private set; }

        /// <summary>
        /// DC電源機構異常
        /// </summary>
        public Use DCPower
        {
            get { return DCPower_; }
            set { if (value != DCPower_) { DCPower_ = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// VX-LINK機構異常
        /// </summary>
        public Use VxLink
        {
            get { return VxLink_; }
            set { if (value != VxLink_) { VxLink_ = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// RM-LINK機構異常
        /// </summary>
        public Use RsLink
        {
            get { return RsLink_; }
            set { if (value != RsLink_) { RsLink_ = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// DS-LINK機構異常
        /// </summary>
        public Use DsLink
        {
            get { return DsLink_; }
            set { if (value != DsLink_) { DsLink_ = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// DC-FUSE機構異常
        /// </summary>
        public Use DcFuse
        {
            get { return DcFuse_; }
            set { if (value != DcFuse_) { DcFuse_ = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// フレーム識別IDを取得します。
        /// </summary>
        public override ushort FrameId => (ushort)Tag;

        /// <summary>
        /// ペイロードサイズを取得します。
        /// </summary>
        public override ushort PayloadSize => 5;

        /// <summary>
        /// 有効性を取得します。
        /// </summary>
        public override bool IsValid => DCPower == Use.Use || VxLink == Use.Use || RsLink == Use.Use || DsLink == Use.Use || DcFuse == Use.Use;

        /// <summary>
        /// 辞書検索キーを取得します。
        /// </summary>
        public override uint Key => GetKey(ID);

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public override void Initialize()
        {
            // After this, all flags equal their defaults; IsValid is true only when at least one
            // of the five flags equals Use.Use.
            base.Initialize();

            DCPower = DefDCPower;
            VxLink = DefVxLink;
            RsLink = DefRsLink;
            DsLink = DefDsLink;
            DcFuse = DefDcFuse;
        }

        /// <summary>
        /// 辞書検索キー文字列を取得します。
        /// </summary>
        public override string ToKeyString() => $"Tag={Tag}, ID={ID}";

        /// <summary>
        /// 要素固有属性値の文字列を取得します。
        /// </summary>
        public override string ToAttrString() => $"DCPower={DCPower}, VxLink={VxLink}, RsLink={RsLink}, DsLink={DsLink}, DcFuse={DcFuse}";

        /// <summary>
        /// 値をコピーします。
        /// </summary>
        /// <param name="src">コピー元。</param>
        public override bool Copy(DataFrame src, bool init)
        {
            // When base.Copy returns true, nothing in this class is copied; otherwise a source of
            // any other type gives false, and a matching source has all five flags copied.
            if (base.Copy(src, init))
            {
                return true;
            }
            if (!(src is df004F_SystemFailure d))
            {
                return false;
            }
            DCPower = d.DCPower;
            VxLink = d.VxLink;
            RsLink = d.RsLink;
            DsLink = d.DsLink;
            DcFuse = d.DcFuse;
            return true;
        }

        /// <summary>
        /// シリアル化を実行します。
        /// </summary>
        public override byte[] Serialize(AdditionalInfo p)
        {
            // The ID fills the first signature slot. The flags follow from offset 12 in the fixed
            // order DCPower, VxLink, RsLink, DsLink, DcFuse, which Deserialize reads back from
            // payload indexes 0 to 4 to match PayloadSize 5.
            var frame = MakeFrame(FrameId, PayloadSize, ID);
            var pos = 12;
            frame[pos++] = (byte)DCPower;
            frame[pos++] = (byte)VxLink;
            frame[pos++] = (byte)RsLink;
            frame[pos++] = (byte)DsLink;
            frame[pos++] = (byte)DcFuse;
            return frame;
        }

        /// <summary>
        /// 逆シリアル化を実行します。
        /// </summary>
        /// <param name="tag">タグ。</param>
        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            if (tag.Payload.Length < MinPayloadSize)
            {
                throw new DataClassException(DMECode.PayloadLength);
            }

            ID = tag.Signature1;

            var payload = tag.Payload;
            var pos = 0;
            // The fields are set directly, so no notifications fire. The bytes are cast to Use
            // without a range check, and undefined values are left for ValidateFixed.
            DCPower_ = (Use)payload[pos++];
            VxLink_ = (Use)payload[pos++];
            RsLink_ = (Use)payload[pos++];
            DsLink_ = (Use)payload[pos++];
            DcFuse_ = (Use)payload[pos++];

            return true;
        }

        /// <summary>
        /// フレーム間協調処理を行います。
        /// </summary>
        /// <param name="frames">フレーム参照辞書。</param>
        public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if (!base.FrameCooperation(frames))
            {
                return false;
            }
            // Registers this frame as the SystemFailure of the df004D_FailurePattern in group 77
            // with the same ID; if none is found, the method still returns true.
            if (frames[77]?[df004D_FailurePattern.GetKey(ID)] is df004D_FailurePattern d)
            {
                d.SystemFailure = this;
            }
            return true;
        }

        /// <summary>
        /// 正当性検証を行います。
        /// </summary>
        /// <param name="frames">フレーム参照辞書。</param>
        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // An ID at or above MaxFailurePattern is reported without the lookup being made,
            // through short-circuit evaluation; a lower ID is reported only when group 77 has no
            // pattern for it.
            if (ID >= DataConst.MaxFailurePattern || frames[77]?[df004D_FailurePattern.GetKey(ID)] == null)
            {
                yield return $"ID:[{ID}]";
            }
        }

        /// <summary>
        /// 妥当性検証を行います。
        /// </summary>
        /// <param name="frames">フレーム参照辞書。</param>
        public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // Each flag is checked and reset on its own; the assignments in the messages run only
            // as the caller enumerates the result.
            if (!Enum.IsDefined(typeof(Use), DCPower))
            {
                yield return $"DCPower:[{DCPower}]->[{DCPower = DefDCPower}]";
            }
            if (!Enum.IsDefined(typeof(Use), VxLink))
            {
                yield return $"VxLink:[{VxLink}]->[{VxLink = DefVxLink}]";
            }
            if (!Enum.IsDefined(typeof(Use), RsLink))
            {
                yield return $"RsLink:[{RsLink}]->[{RsLink = DefRsLink}]";
            }
            if (!Enum.IsDefined(typeof(Use), DsLink))
            {
                yield return $"DsLink:[{DsLink}]->[{DsLink = DefDsLink}]";
            }
            if (!Enum.IsDefined(typeof(Use), DcFuse))
            {
                yield return $"DcFuse:[{DcFuse}]->[{DcFuse = DefDcFuse}]";
            }
        }

        /// <summary>
        /// XML記述化を行います。
        /// </summary>
        /// <param name="child">子要素を含める場合はtrue。それ以外はfalse。</param>
        public override IEnumerable<XElement> ToXml(bool child)
        {
            // The XML attribute names differ from the property names (for example VX-LINK for
            // VxLink), so they must stay identical to the names FromXml reads.
            yield return new XElement("SystemFailure", new XAttribute("DCPower", (byte)DCPower), new XAttribute("VX-LINK", (byte)VxLink), new XAttribute("RM-LINK", (byte)RsLink), new XAttribute("DS-LINK", (byte)DsLink), new XAttribute("DC-FUSE", (byte)DcFuse));
        }

        /// <summary>
        /// XMLから値を取込みます。
        /// </summary>
        /// <param name="child">子要素を含める場合はtrue。それ以外はfalse。</param>
        /// <param name="elements">要素。</param>
        public override bool FromXml(bool child, params XElement[] elements)
        {
            var xml = elements.FirstOrDefault();
            // The element must sit directly under FailureInput, and the pattern ID is read from
            // the ID attribute of the grandparent.
            if (xml == null || xml.Name != "SystemFailure" || xml.Parent?.Name != "FailureInput")
            {
                return false;
            }
            ID = ushort.Parse(xml.Parent.Parent.Attribute("ID").Value);

            // Each flag gets its own default as the fallback when its attribute is missing.
            DCPower = Utility.ToEnum(xml.Attribute("DCPower")?.Value, DefDCPower);
            VxLink = Utility.ToEnum(xml.Attribute("VX-LINK")?.Value, DefVxLink);
            RsLink = Utility.ToEnum(xml.Attribute("RM-LINK")?.Value, DefRsLink);
            DsLink = Utility.ToEnum(xml.Attribute("DS-LINK")?.Value, DefDsLink);
            DcFuse = Utility.ToEnum(xml.Attribute("DC-FUSE")?.Value, DefDcFuse);

            return true;
        }
    }
}
