/*
 * Holds the settings of one PM analog input: binding, event type, mixing, fade times, reduction
 * level and a bit mask of unicast broadcast areas. These are stored as an 8-byte payload. It uses
 * the same VxID/PmID/ID key as its df008A_AudioInputForPM parent, and FrameCooperation uses that
 * key to attach itself as the parent's AnalogInput. Each setter raises a change notification only
 * on a real change, and ForUnicast also clears the area mask when unicast is turned off.
 * ValidateNG reports only a missing parent, while ValidateFixed both reports out-of-range values
 * and repairs them while it is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DataClass.vxd
{
    public class df008B_AnalogInput : DataFrame
    {
        #region -------- Constructor --------

        protected byte Bind_;
        protected EvType Type_;
        protected Mixing Mixing_;
        protected FadeTime FadeOut_;
        protected FadeTime FadeIn_;
        protected sbyte Reduction_;
        protected Use ForUnicast_;
        protected byte UnicastArea_;

        /// <summary>デフォルトコンストラクタ</summary>
        protected df008B_AnalogInput(SettingsBase owner) : base(owner) { }

        public df008B_AnalogInput(SettingsBase owner, ushort vxId, ushort pmId, ushort id, bool init = false) : base(owner)
        {
            VxID = vxId;
            PmID = pmId;
            ID = id;
            
            if (init)
                Initialize();
        }

        #endregion

        #region -------- Default --------

        /// <summary>接続先初期値</summary>
        public byte DefBind { get { return (byte)ID; } }
        /// <summary>イベント種初期値</summary>
        public static readonly EvType DefType = EvType.General;
        /// <summary>外部制御初期値</summary>
        public static readonly Mixing DefMixing = Mixing.Mixing;
        /// <summary>出力フェードアウト時間初期値</summary>
        public static readonly FadeTime DefFadeOut = FadeTime.ms_1000;
        /// <summary>出力フェードイン時間初期値</summary>
        public static readonly FadeTime DefFadeIn = FadeTime.ms_4000;
        /// <summary>Reduction値初期値</summary>
        public static sbyte DefReduction { get { return DataConst.ReductionVolume.Default; } }
        /// <summary>放送出力初期値</summary>
        public static readonly Use DefForUnicast = Use.Unuse;
        /// <summary>放送区域指定初期値</summary>
        public static readonly byte DefUnicastArea = 0;

        #endregion

        #region -------- Property --------

        /// <summary>Dataframe's tag</summary>
        public VxdTag Tag { get { return VxdTag.t008B_AnalogInput; } } //32bit

        /// <summary>VxID</summary>
        public ushort VxID { get; private set; }
        /// <summary>PmID</summary>
        public ushort PmID { get; private set; }
        /// <summary>ID</summary>
        public ushort ID { get; private set; }
        /// <summary>接続先</summary>
        public byte Bind
        {
            get { return Bind_; }
            set
            {
                if (value != Bind_)
                {
                    Bind_ = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>イベント種類</summary>
        public EvType Type
        {
            get { return Type_; }
            set
            {
                if (value != Type_)
                {
                    Type_ = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>外部制御</summary>
        public Mixing Mixing
        {
            get { return Mixing_; }
            set
            {
                if (value != Mixing_)
                {
                    Mixing_ = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>出力Fade-out時間</summary>
        public FadeTime FadeOut
        {
            get { return FadeOut_; }
            set
            {
                if (value != FadeOut_)
                {
                    FadeOut_ = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>出力Fade-in時間</summary>
        public FadeTime FadeIn
        {
            get { return FadeIn_; }
            set
            {
                if (value != FadeIn_)
                {
                    FadeIn_ = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>軽減音量値</summary>
        public sbyte Reduction
        {
            get { return Reduction_; }
            set
            {
                if (value != Reduction_)
                {
                    Reduction_ = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>放送専用機器による放送指定</summary>
        public Use ForUnicast
        {
            get { return ForUnicast_; }
            set
            {
                if (value != ForUnicast_)
                {
                    ForUnicast_ = value;
                    OnPropertyChanged();

                    // Turning unicast off resets the area mask to zero, while turning it on keeps
                    // the current mask. Initialize and Copy assign ForUnicast before UnicastArea,
                    // so the later assignment sets the intended mask after any reset.
                    if (ForUnicast_ == Use.Unuse)
                        UnicastArea = DefUnicastArea;
                }
            }
        }
        /// <summary>放送区域指定値(部分放送)</summary>
        public byte UnicastArea
        {
            get { return UnicastArea_; }
            set
            {
                if (value != UnicastArea_)
                {
                    UnicastArea_ = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>入力有効判定</summary>
        public bool IsBinded { get { return ID != Bind; } }

        /// <summary>放送区域有効判定</summary>
        public bool this[byte id]
        {
            // Tests bit id of the area mask, and any id at or above MaxNetworkArea reads as false.
            // With UnicastArea 0b101, indexes 0 and 2 are true and index 1 is false.
            get { return id < DataConst.MaxNetworkArea && (UnicastArea >> id & 1) != 0; }
            set
            {
                // Out-of-range ids are ignored; otherwise only bit id changes. Setting index 1
                // true on 0b101 gives 0b111, and then setting index 0 false gives 0b110; the write
                // goes through UnicastArea, so a notification fires.
                if (id < DataConst.MaxNetworkArea)
                {
                    var bit = 1 << id;
                    UnicastArea = (byte)((UnicastArea & ~bit) | (value ? bit : 0));
                }
            }
        }

        #endregion

        #region -------- Implementation --------

        /// <summary>Createメソッド(byte配列からの生成用)</summary>
        public static df008B_AnalogInput Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            var obj = new df008B_AnalogInput(owner);
            if (!obj.Deserialize(tag, p))
                return null;
            return obj;
        }

        /// <summary>Createメソッド(XMLからの生成用)</summary>
        public static df008B_AnalogInput Create(SettingsBase owner, XElement element)
        {
            var obj = new df008B_AnalogInput(owner);
            if (!obj.FromXml(true, element))
                return null;
            return obj;
        }

        /// <summary>Key取得処理</summary>
        public static uint GetKey(ushort vxId, ushort pmId, ushort id) { return (uint)vxId << 24 | (uint)pmId << 16 | (uint)id; }

        /// <summary>DataFrameのID</summary>
        public override ushort FrameId { get { return (ushort)Tag; } }
        /// <summary>Dictionaryのキー</summary>
        public override uint Key { get { return GetKey(VxID, PmID, ID); } }
        /// <summary>Payloadのサイズ</summary>
        public override ushort PayloadSize { get { return 8; } }

        /// <summary>初期化処理</summary>
        public override void Initialize()
        {
            base.Initialize();

            // Every field is set through its property, so each value that differs raises a
            // notification.
            Bind = DefBind;
            Type = DefType;
            Mixing = DefMixing;
            FadeOut = DefFadeOut;
            FadeIn = DefFadeIn;
            Reduction = DefReduction;
            ForUnicast = DefForUnicast;
            UnicastArea = DefUnicastArea;
        }

        public override string ToKeyString() { return $"Tag={Tag}, VxID={VxID}, PmID={PmID}, ID={ID}"; }

        public override string ToAttrString()
        {
            // The area mask is shown in the same zero-padded binary form that ToXml writes.
            return $"Bind={Bind}, Type={Type}, Mixing={Mixing}, FadeOut={FadeOut}, FadeIn={FadeIn}, Reduction={Reduction}, ForUnicast={ForUnicast}, UnicastArea={Convert.ToString(UnicastArea, 2).PadLeft((int)DataConst.MaxNetworkArea, '0')}";
        }
        /// <summary>情報のコピー</summary>
        public override bool Copy(DataFrame src, bool init)
        {
            // When base.Copy reports true, the method returns before any field is copied.
            if (base.Copy(src, init))
                return true;

            var obj = src as df008B_AnalogInput;
            if (obj == null)
                return false;

            Bind = obj.Bind;
            Type = obj.Type;
            Mixing = obj.Mixing;
            FadeOut = obj.FadeOut;
            FadeIn = obj.FadeIn;
            Reduction = obj.Reduction;
            ForUnicast = obj.ForUnicast;
            UnicastArea = obj.UnicastArea;

            return true;
        }
        #endregion

        #region -------- Serialize/Deserialize --------

        public override byte[] Serialize(AdditionalInfo p)
        {
            var sendData = MakeFrame(FrameId, PayloadSize, VxID, PmID, ID);

            var offset = 12;

            // Eight one-byte fields follow from offset 12, in an order that Deserialize must
            // mirror and that matches the PayloadSize of 8. A Reduction of -10 is written as the
            // two's-complement byte 246.
            sendData[offset++] = Bind;
            sendData[offset++] = (byte)Type;
            sendData[offset++] = (byte)Mixing;
            sendData[offset++] = (byte)FadeOut;
            sendData[offset++] = (byte)FadeIn;
            sendData[offset++] = (byte)Reduction;
            sendData[offset++] = (byte)ForUnicast;
            sendData[offset++] = UnicastArea;

            return sendData;
        }

        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            if (tag.Payload.Length < MinPayloadSize)
                throw new DataClassException(DMECode.PayloadLength);

            VxID = tag.Signature1;
            PmID = tag.Signature2;
            ID = tag.Signature3;

            var payload = tag.Payload;
            var offset = 0;

            // Fields are read in the order Serialize writes them, and the sbyte cast turns 246
            // back into -10. All but UnicastArea go straight to backing fields, which skips
            // notifications and the ForUnicast reset. The enum casts accept any byte, leaving
            // undefined values for ValidateFixed.
            Bind_ = payload[offset++];
            Type_ = (EvType)payload[offset++];
            Mixing_ = (Mixing)payload[offset++];
            FadeOut_ = (FadeTime)payload[offset++];
            FadeIn_ = (FadeTime)payload[offset++];
            Reduction_ = (sbyte)payload[offset++];
            ForUnicast_ = (Use)payload[offset++];
            UnicastArea = payload[offset++];

            return true;
        }

        public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if (!base.FrameCooperation(frames))
                return false;

            // If no parent with this key is present, the frame stays unlinked and ValidateNG later
            // reports it.
            if (frames[(ushort)VxdTag.t008A_AudioInputForPM]?[df008A_AudioInputForPM.GetKey(VxID, PmID, ID)] is df008A_AudioInputForPM input)
                input.AnalogInput = this;

            return true;
        }

        /// <summary>NG情報検証</summary>
        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // The parent is found by the same triple, because the two key functions pack
            // identically.
            if (frames[(ushort)VxdTag.t008A_AudioInputForPM]?[df008A_AudioInputForPM.GetKey(VxID, PmID, ID)] == null)
                yield return $"No parent.";
            yield break;
        }

        /// <summary>不備情報検証</summary>
        public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // 断定可能なNG情報の場合
            if (Bind > ID)
                yield return $"Bind:[{Bind}]->[{Bind = DefBind}]";
            if (!Enum.IsDefined(typeof(EvType), Type))
                yield return $"Type:[{Type}]->[{Type = DefType}]";
            if (!Enum.IsDefined(typeof(Mixing), Mixing))
                yield return $"Mixing:[{Mixing}]->[{Mixing = DefMixing}]";
            if (!Enum.IsDefined(typeof(FadeTime), FadeOut))
                yield return $"FadeOut:[{FadeOut}]->[{FadeOut = DefFadeOut}]";
            if (!Enum.IsDefined(typeof(FadeTime), FadeIn))
                yield return $"FadeIn:[{FadeIn}]->[{FadeIn = DefFadeIn}]";
            // The allowed range comes from ReductionVolume.Contains, and any value outside it is
            // replaced by that range's Default.
            if (!DataConst.ReductionVolume.Contains(Reduction))
                yield return $"Reduction:[{Reduction}]->[{Reduction = DefReduction}]";
            if (!Enum.IsDefined(typeof(Use), ForUnicast))
                yield return $"ForUnicast:[{ForUnicast}]->[{ForUnicast = DefForUnicast}]";
        }

        /// <summary>XML変換処理</summary>
        public override IEnumerable<XElement> ToXml(bool child)
        {
            // Enums are written as their numeric bytes. The area mask is written as binary text,
            // so 5 becomes "101" left-padded with zeros to MaxNetworkArea digits.
            yield return new XElement("AnalogInput",
                new XAttribute("Bind", Bind),
                new XAttribute("Type", (byte)Type),
                new XAttribute("Mixing", (byte)Mixing),
                new XAttribute("FadeoutTime", (byte)FadeOut),
                new XAttribute("FadeinTime", (byte)FadeIn),
                new XAttribute("ReductionValue", Reduction),
                new XAttribute("BrcForUnicast", (byte)ForUnicast),
                new XAttribute("UnicastArea", Convert.ToString(UnicastArea, 2).PadLeft((int)DataConst.MaxNetworkArea, '0'))
                );
        }
        /// <summary>XML変換処理</summary>
        public override bool FromXml(bool child, params XElement[] elements)
        {
            var element = elements.FirstOrDefault();
            // The element must sit directly under AudioInputForPM, because the IDs are taken from
            // its ancestors.
            if (element == null || element.Name != "AnalogInput" || element.Parent?.Name != "AudioInputForPM")
                return false;

            // The IDs come from the great-grandparent VX element, the grandparent PM element and
            // the parent input element. A missing ID attribute or non-numeric text throws.
            VxID = ushort.Parse(element.Parent.Parent.Parent.Attribute("ID").Value);
            PmID = ushort.Parse(element.Parent.Parent.Attribute("ID").Value);
            ID = ushort.Parse(element.Parent.Attribute("ID").Value);

            // Each attribute's text, or null when it is absent, is passed together with the
            // matching Def value.
            Bind = Utility.ToValue(element.Attribute("Bind")?.Value, DefBind);
            Type = Utility.ToEnum(element.Attribute("Type")?.Value, DefType);
            Mixing = Utility.ToEnum(element.Attribute("Mixing")?.Value, DefMixing);
            FadeOut = Utility.ToEnum(element.Attribute("FadeoutTime")?.Value, DefFadeOut);
            FadeIn = Utility.ToEnum(element.Attribute("FadeinTime")?.Value, DefFadeIn);
            Reduction = Utility.ToValue(element.Attribute("ReductionValue")?.Value, DefReduction);
            ForUnicast = Utility.ToEnum(element.Attribute("BrcForUnicast")?.Value, DefForUnicast);
            var s = element.Attribute("UnicastArea")?.Value;
            // A missing attribute gives 0; otherwise the text is parsed as base 2, so "101" gives
            // 5. Text with other digits, or needing more than eight bits, makes Convert.ToByte
            // throw.
            UnicastArea = (s == null) ? DefUnicastArea : Convert.ToByte(s, 2);

            return true;
        }
        #endregion
    }
}
