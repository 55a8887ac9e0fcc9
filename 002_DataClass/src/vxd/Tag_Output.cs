/*
 * Models the sound-output setting of one phase of a broadcast pattern as three linked frames:
 * df0049_SoundOutput records the output kind and holds one df004A_ZonePattern child (a pattern
 * number) and one df004B_Zone child (a unit and a zone). Output chooses which child is active
 * through Target. All three are keyed by their pattern and phase IDs packed into one uint, so they
 * and df0048_Phase can find each other in the frame map. Frames loaded from binary tags are joined
 * afterwards by FrameCooperation: each child attaches itself to the SoundOutput with the same key,
 * and the SoundOutput attaches itself to the matching phase. Frames loaded from XML build their
 * child directly, and validity, child frames and XML export follow only the child that Output
 * selects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DataClass.vxd
{
    /// <summary>
    /// 放送パターン 放送音出力定義 (放送音出力種別)
    /// </summary>
    public class df0049_SoundOutput : DataFrame
    {
        /// <summary>
        /// Default output kind, used by Initialize, by ValidateFixed when Output holds an undefined
        /// enum value, and as the fallback when FromXml reads the Kind attribute.
        /// </summary>
        public static readonly SpeakerOutput DefOutput = SpeakerOutput.Zone;

        /// <summary>
        /// Backing field for Output; Deserialize writes it directly, so no change notification
        /// fires while a binary tag is loaded.
        /// </summary>
        protected SpeakerOutput Output_;

        /// <summary>
        /// Used only by the Create factories, which fill PatternID, PhaseID and Output afterwards
        /// from the tag or the XML; no defaults are applied here.
        /// </summary>
        protected df0049_SoundOutput(SettingsBase owner) : base(owner) { }

        /// <summary>
        /// With init true, Initialize sets Output to DefOutput; the children are still null at this
        /// point, so their resets do nothing.
        /// </summary>
        public df0049_SoundOutput(SettingsBase owner, ushort patternId, ushort phaseId, bool init = false) : base(owner)
        {
            PatternID = patternId;
            PhaseID = phaseId;
            if (init)
            {
                Initialize();
            }
        }

        public VxdTag Tag => VxdTag.t0049_SoundOutput;

        public ushort PatternID { get; private set; }

        public ushort PhaseID { get; private set; }

        public SpeakerOutput Output
        {
            get { return Output_; }
            // A notification is raised only when the value actually changes, so assigning the same
            // kind again is silent.
            set { if (value != Output_) { Output_ = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// 子要素：放送パターン放送音出力定義（放送パターン）
        /// </summary>
        public df004A_ZonePattern ZonePattern { get; internal set; }

        /// <summary>
        /// 子要素：放送パターン放送音出力定義（ゾーン）
        /// </summary>
        public df004B_Zone Zone { get; internal set; }

        /// <summary>
        /// 要素取得
        /// </summary>
        public DataFrame Target
        {
            get
            {
                // Returns the child matching Output. For any other enum value, or when the
                // matching child was never created, the result is null, which makes IsValid false
                // and leaves child frames and child XML out.
                switch (Output)
                {
                    case SpeakerOutput.ZonePattern:
                        return ZonePattern;
                    case SpeakerOutput.Zone:
                        return Zone;
                }
                return null;
            }
        }

        /// <summary>
        /// 要素生成：放送パターン定義
        /// </summary>
        public df004A_ZonePattern aZonePattern()
        {
            // The child is created lazily with this frame's pattern and phase IDs and initialized
            // values, then reused on later calls, so earlier settings on it are kept.
            if (ZonePattern == null)
            {
                ZonePattern = new df004A_ZonePattern(Owner_, PatternID, PhaseID, true);
            }

            return ZonePattern;
        }

        /// <summary>
        /// 要素生成：ゾーン指定
        /// </summary>
        public df004B_Zone aZone()
        {
            // Same lazy creation as aZonePattern, for the zone child.
            if (Zone == null)
            {
                Zone = new df004B_Zone(Owner_, PatternID, PhaseID, true);
            }

            return Zone;
        }

        /// <summary>
        /// 出力先指定：放送パターン
        /// </summary>
        /// <param name="zp">放送パターンNo。</param>
        public void SetOutput(short zp)
        {
            // Passing NoItem clears the pattern number but keeps the child object. Output selects
            // the pattern child in either branch.
            Output = SpeakerOutput.ZonePattern;
            if (zp == DataConst.NoItem)
            {
                ZonePattern?.Initialize();
            }
            else
            {
                aZonePattern().ZonePattern = zp;
            }
            // The zone child is reset rather than removed; it stays in memory, but Target no
            // longer returns it.
            Zone?.Initialize();
        }

        /// <summary>
        /// 出力先指定：ゾーン指定
        /// </summary>
        /// <param name="unitId">出力ユニットID。</param>
        /// <param name="zone">出力ゾーン。</param>
        public void SetOutput(short unitId, sbyte zone)
        {
            // The pattern child is reset first. The zone child is filled only when both unitId and
            // zone differ from NoItem; otherwise it is reset, so Output is Zone while IsValid
            // stays false.
            ZonePattern?.Initialize();
            Output = SpeakerOutput.Zone;
            if (unitId != DataConst.NoItem && zone != DataConst.NoItem)
            {
                var d = aZone();
                d.UnitID = unitId;
                d.Zone = zone;
            }
            else
            {
                Zone?.Initialize();
            }
        }

        /// <summary>
        /// タグ保有のインスタンスを生成し、逆シリアル化を実行します。
        /// </summary>
        /// <param name="owner">所有者。</param>
        /// <param name="tag">タグ。</param>
        public static df0049_SoundOutput Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            // Deserialize throws DataClassException on a short payload instead of returning false,
            // so callers must handle that exception as well as a null result.
            var data = new df0049_SoundOutput(owner);
            if (!data.Deserialize(tag, p))
            {
                return null;
            }

            return data;
        }

        /// <summary>
        /// XMLES保有のインスタンスを生成し、XMLから値を取込みます。
        /// </summary>
        /// <param name="owner">所有者。</param>
        /// <param name="element">要素。</param>
        public static df0049_SoundOutput Create(SettingsBase owner, XElement element)
        {
            var data = new df0049_SoundOutput(owner);
            // FromXml returns false when the element is missing, has another name or is not
            // directly under a Phase element, and the factory then returns null.
            if (!data.FromXml(true, element))
            {
                return null;
            }

            return data;
        }

        /// <summary>
        /// 辞書検索キーを生成します。
        /// </summary>
        /// <param name="patternId">放送パターンID。</param>
        /// <param name="pahseId">位相パターンID。</param>
        public static uint GetKey(ushort patternId, ushort pahseId) => (uint)patternId << 16 | pahseId;

        /// <summary>
        /// フレーム識別IDを取得します。
        /// </summary>
        public override ushort FrameId => (ushort)Tag;

        /// <summary>
        /// ペイロードサイズを取得します。
        /// </summary>
        public override ushort PayloadSize => 0;

        /// <summary>
        /// 有効性を取得します。
        /// </summary>
        public override bool IsValid => Target?.IsValid ?? false;

        /// <summary>
        /// 辞書検索キーを取得します。
        /// </summary>
        public override uint Key => GetKey(PatternID, PhaseID);

        /// <summary>
        /// Adds the selected child's frames to those from the base class; a child that exists but
        /// is not selected by Output is not included.
        /// </summary>
        public override IEnumerable<DataFrame> Frames
        {
            get
            {
                var frames = base.Frames;
                var target = Target;
                if (target != null)
                {
                    frames = frames.Concat(target.Frames);
                }
                return frames;
            }
        }

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public override void Initialize()
        {
            // Output goes back to its default and both children are reset but kept, so later
            // aZonePattern or aZone calls reuse the same instances.
            base.Initialize();
            Output = DefOutput;
            ZonePattern?.Initialize();
            Zone?.Initialize();
        }

        /// <summary>
        /// 辞書検索キー文字列を取得します。
        /// </summary>
        public override string ToKeyString() => $"Tag={Tag}, PatternID={PatternID}, PhaseID={PhaseID}";

        /// <summary>
        /// 要素固有属性値の文字列を取得します。
        /// </summary>
        public override string ToAttrString() => $"Output={Output}";

        /// <summary>
        /// 値をコピーします。
        /// </summary>
        /// <param name="src">コピー元。</param>
        public override bool Copy(DataFrame src, bool init)
        {
            // When base.Copy returns true, this method returns at once without copying anything in
            // this class; the fields here are copied only when the base returns false.
            if (base.Copy(src, init))
            {
                return true;
            }
            // A source of any other frame type is refused with false, and nothing is changed.
            if (!(src is df0049_SoundOutput d))
            {
                return false;
            }
            Output = d.Output;
            // Only the child chosen by the source's Output is copied, into a child created on
            // demand through aZonePattern or aZone; the other child is reset, and for an undefined
            // kind both are reset.
            switch (Output)
            {
                case SpeakerOutput.ZonePattern:
                    aZonePattern().Copy(d.ZonePattern, true);
                    Zone?.Initialize();
                    break;
                case SpeakerOutput.Zone:
                    ZonePattern?.Initialize();
                    aZone().Copy(d.Zone, true);
                    break;
                default:
                    ZonePattern?.Initialize();
                    Zone?.Initialize();
                    break;
            }
            return true;
        }

        /// <summary>
        /// シリアル化を実行します。
        /// </summary>
        public override byte[] Serialize(AdditionalInfo p)
        {
            // The output kind is sent as one byte in the third signature slot, next to the pattern
            // and phase IDs; PayloadSize is 0, so the frame has no payload bytes.
            var frame = MakeFrame(FrameId, PayloadSize, PatternID, PhaseID, (byte)Output);
            return frame;
        }

        /// <summary>
        /// 逆シリアル化を実行します。
        /// </summary>
        /// <param name="tag">タグ。</param>
        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            // The length is checked against MinPayloadSize from the base class, and a short
            // payload throws instead of returning false.
            if (tag.Payload.Length < MinPayloadSize)
            {
                throw new DataClassException(DMECode.PayloadLength);
            }

            PatternID = tag.Signature1;
            PhaseID = tag.Signature2;
            // The byte is cast to SpeakerOutput without a range check, so an undefined kind can be
            // loaded here and is reset later by ValidateFixed.
            Output_ = (SpeakerOutput)(byte)tag.Signature3;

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
            // Registers this frame as the Output of the df0048_Phase in group 72 with the same
            // key; for pattern 3 and phase 5 the key is (3 << 16) | 5 = 196613. If no phase is
            // found, the frame stays unlinked and the method still returns true.
            if (frames[72]?[df0048_Phase.GetKey(PatternID, PhaseID)] is df0048_Phase d)
            {
                d.Output = this;
            }
            return true;
        }

        /// <summary>
        /// 正当性検証を行います。
        /// </summary>
        /// <param name="frames">フレーム参照辞書。</param>
        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // Reports the pattern and phase IDs when group 72 holds no phase under this key,
            // meaning the output has no owning phase.
            if (frames[72]?[df0048_Phase.GetKey(PatternID, PhaseID)] == null)
            {
                yield return $"PatternID:[{PatternID}]";
                yield return $"PhaseID:[{PhaseID}]";
            }
        }

        /// <summary>
        /// 妥当性検証を行います。
        /// </summary>
        /// <param name="frames">フレーム参照辞書。</param>
        public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // The assignment inside the interpolated string sets Output back to DefOutput; because
            // this is an iterator, the reset happens only when the caller enumerates the result.
            if (!Enum.IsDefined(typeof(SpeakerOutput), Output))
            {
                yield return $"Output:[{Output}]->[{Output = DefOutput}]";
            }
        }

        /// <summary>
        /// XML化を行います。
        /// </summary>
        /// <param name="child">子要素を含める場合はtrue。それ以外はfalse。</param>
        public override IEnumerable<XElement> ToXml(bool child)
        {
            // Kind is written as the numeric byte of Output, and FromXml reads that form back
            // through Utility.ToEnum.
            var xml = new XElement("SoundOutput", new XAttribute("Kind", (byte)Output));

            if (child)
            {
                var target = Target;
                // The selected child is nested only when it exists and its IsSave is true.
                if (target != null && target.IsSave)
                {
                    xml.Add(target.ToXml(child));
                }
            }
            yield return xml;
        }

        /// <summary>
        /// XMLから値を取込みます。
        /// </summary>
        /// <param name="child">子要素を含める場合はtrue。それ以外はfalse。</param>
        /// <param name="element">要素。</param>
        public override bool FromXml(bool child, params XElement[] elements)
        {
            var xml = elements.FirstOrDefault();
            // The expected nesting is a pattern element with an ID attribute, then Phase with an
            // ID attribute, then SoundOutput; the pattern ID comes from the grandparent and the
            // phase ID from the parent.
            if (xml == null || xml.Name != "SoundOutput" || xml.Parent?.Name != "Phase")
            {
                return false;
            }

            PatternID = ushort.Parse(xml.Parent.Parent.Attribute("ID").Value);
            PhaseID = ushort.Parse(xml.Parent.Attribute("ID").Value);

            Output = Utility.ToEnum(xml.Attribute("Kind")?.Value, DefOutput);

            if (child)
            {
                // The selected child is always replaced by a new instance built from the matching
                // child element. If that element is absent, Create gets null, its FromXml returns
                // false and the child becomes null.
                switch (Output)
                {
                    case SpeakerOutput.ZonePattern:
                        ZonePattern = df004A_ZonePattern.Create(Owner_, xml.Element("ZonePattern"));
                        // The child properties use plain auto-setters, so the change notification
                        // is raised here by name.
                        OnPropertyChanged(nameof(ZonePattern));
                        Zone?.Initialize();
                        break;
                    case SpeakerOutput.Zone:
                        Zone = df004B_Zone.Create(Owner_, xml.Element("Zone"));
                        OnPropertyChanged(nameof(Zone));
                        ZonePattern?.Initialize();
                        break;
                    default:
                        ZonePattern?.Initialize();
                        Zone?.Initialize();
                        break;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// 放送パターン 放送音出力定義 (放送パターン)
    /// </summary>
    public class df004A_ZonePattern : DataFrame
    {
        /// <summary>
        /// NoItem means no pattern number is set; IsValid stays false while ZonePattern holds it.
        /// </summary>
        public static readonly short DefZonePattern = DataConst.NoItem;

        protected short ZonePattern_;

        /// <summary>
        /// Used only by the Create factories, which set the IDs and value from the tag or the XML.
        /// </summary>
        protected df004A_ZonePattern(SettingsBase owner) : base(owner) { }

        /// <summary>
        /// With init true, ZonePattern starts as DefZonePattern.
        /// </summary>
        public df004A_ZonePattern(SettingsBase owner, ushort patternId, ushort phaseId, bool init = false) : base(owner)
        {
            PatternID = patternId;
            PhaseID = phaseId;
            if (init)
            {
                Initialize();
            }
        }

        public VxdTag Tag => VxdTag.t004A_ZonePattern;

        public ushort PatternID { get; private set; }

        public ushort PhaseID { get; private set; }

        public short ZonePattern
        {
            get { return ZonePattern_; }
            // A notification is raised only when the value actually changes.
            set { if (value != ZonePattern_) { ZonePattern_ = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// タグ保有のインスタンスを生成し、逆シリアル化を実行します。
        /// </summary>
        /// <param name="owner">所有者。</param>
        /// <param name="tag">タグ。</param>
        public static df004A_ZonePattern Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            var data = new df004A_ZonePattern(owner);
            if (!data.Deserialize(tag, p))
            {
                return null;
            }

            return data;
        }

        /// <summary>
        /// XMLES保有のインスタンスを生成し、XMLから値を取込みます。
        /// </summary>
        /// <param name="owner">所有者。</param>
        /// <param name="element">要素。</param>
        public static df004A_ZonePattern Create(SettingsBase owner, XElement element)
        {
            var data = new df004A_ZonePattern(owner);
            if (!data.FromXml(true, element))
            {
                return null;
            }

            return data;
        }

        /// <summary>
        /// 辞書検索キーを生成します。
        /// </summary>
        /// <param name="patternId">放送パターンID。</param>
        /// <param name="pahseId">位相パターンID。</param>
        public static uint GetKey(ushort patternId, ushort pahseId) => (uint)patternId << 16 | pahseId;

        /// <summary>
        /// フレーム識別IDを取得します。
        /// </summary>
        public override ushort FrameId => (ushort)Tag;

        /// <summary>
        /// ペイロードサイズを取得します。
        /// </summary>
        public override ushort PayloadSize => 0;

        /// <summary>
        /// 有効性を取得します。
        /// </summary>
        public override bool IsValid => ZonePattern != DataConst.NoItem;

        /// <summary>
        /// 辞書検索キーを取得します。
        /// </summary>
        public override uint Key => GetKey(PatternID, PhaseID);

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            ZonePattern = DefZonePattern;
        }

        /// <summary>
        /// 辞書検索キー文字列を取得します。
        /// </summary>
        public override string ToKeyString() => $"Tag={Tag}, PatternID={PatternID}, PhaseID={PhaseID}";

        /// <summary>
        /// 要素固有属性値の文字列を取得します。
        /// </summary>
        public override string ToAttrString() => $"ZonePattern={ZonePattern}";

        /// <summary>
        /// 値をコピーします。
        /// </summary>
        /// <param name="src">コピー元。</param>
        public override bool Copy(DataFrame src, bool init)
        {
            if (base.Copy(src, init))
            {
                return true;
            }
            if (!(src is df004A_ZonePattern d))
            {
                return false;
            }
            ZonePattern = d.ZonePattern;
            return true;
        }

        /// <summary>
        /// シリアル化を実行します。
        /// </summary>
        public override byte[] Serialize(AdditionalInfo p)
        {
            // The pattern number travels in the third signature slot as a ushort, and Deserialize
            // casts it back to short; a value such as -1 goes out as 65535 and comes back as -1.
            var frame = MakeFrame(FrameId, PayloadSize, PatternID, PhaseID, (ushort)ZonePattern);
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

            PatternID = tag.Signature1;
            PhaseID = tag.Signature2;
            // Set through the field, so no notification fires during binary loading.
            ZonePattern_ = (short)tag.Signature3;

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
            // Registers this frame as the ZonePattern child of the df0049_SoundOutput in group 73
            // with the same key; if none is found, the method still returns true.
            if (frames[73]?[df0049_SoundOutput.GetKey(PatternID, PhaseID)] is df0049_SoundOutput d)
            {
                d.ZonePattern = this;
            }
            return true;
        }

        /// <summary>
        /// 正当性検証を行います。
        /// </summary>
        /// <param name="frames">フレーム参照辞書。</param>
        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // The check is made against the owning phase in group 72, not against the SoundOutput
            // parent.
            if (frames[72]?[df0048_Phase.GetKey(PatternID, PhaseID)] == null)
            {
                yield return $"PatternID:[{PatternID}]";
                yield return $"PhaseID:[{PhaseID}]";
            }
        }

        /// <summary>
        /// 妥当性検証を行います。
        /// </summary>
        /// <param name="frames">フレーム参照辞書。</param>
        public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // NoItem is accepted; any other value must lie in 0 to MaxZonePattern - 1, otherwise
            // it is reset to DefZonePattern as the result is enumerated.
            if (ZonePattern != DataConst.NoItem)
            {
                if (ZonePattern < 0 || ZonePattern >= DataConst.MaxZonePattern)
                {
                    yield return $"ZonePattern:[{ZonePattern}]->[{ZonePattern = DefZonePattern}]";
                }
            }
        }

        /// <summary>
        /// XML化を行います。
        /// </summary>
        /// <param name="child">子要素を含める場合はtrue。それ以外はfalse。</param>
        public override IEnumerable<XElement> ToXml(bool child)
        {
            yield return new XElement("ZonePattern", new XAttribute("No", ZonePattern));
        }

        /// <summary>
        /// XMLから値を取込みます。
        /// </summary>
        /// <param name="child">子要素を含める場合はtrue。それ以外はfalse。</param>
        /// <param name="element">要素。</param>
        public override bool FromXml(bool child, params XElement[] elements)
        {
            var xml = elements.FirstOrDefault();
            // The expected nesting is pattern element, then Phase, then SoundOutput, then
            // ZonePattern; the pattern ID comes from the great-grandparent and the phase ID from
            // the grandparent.
            if (xml == null || xml.Name != "ZonePattern" || xml.Parent?.Name != "SoundOutput")
            {
                return false;
            }
            PatternID = ushort.Parse(xml.Parent.Parent.Parent.Attribute("ID").Value);
            PhaseID = ushort.Parse(xml.Parent.Parent.Attribute("ID").Value);

            // A missing No attribute is passed on as null, with DefZonePattern given as the
            // fallback.
            ZonePattern = Utility.ToValue(xml.Attribute("No")?.Value, DefZonePattern);

            return true;
        }
    }

    /// <summary>
    /// 放送パターン 放送音出力定義 (ゾーン)
    /// </summary>
    public class df004B_Zone : DataFrame
    {
        /// <summary>
        /// Both defaults are NoItem; IsValid is true only after both UnitID and Zone have been set
        /// to other values.
        /// </summary>
        public static readonly short DefUnitID = DataConst.NoItem;
        public static readonly sbyte DefZone = DataConst.NoItem;

        protected short UnitID_;
        protected sbyte Zone_;

        protected df004B_Zone(SettingsBase owner) : base(owner) { }

        /// <summary>
        /// With init true, UnitID and Zone start as NoItem.
        /// </summary>
        public df004B_Zone(SettingsBase owner, ushort patternId, ushort phaseId, bool init = false) : base(owner)
        {
            PatternID = patternId;
            PhaseID = phaseId;
            if (init)
            {
                Initialize();
            }
        }

        public VxdTag Tag => VxdTag.t004B_Zone;

        public ushort PatternID { get; private set; }

        public ushort PhaseID { get; private set; }

        public short UnitID
        {
            get { return UnitID_; }
            set { if (value != UnitID_) { UnitID_ = value; OnPropertyChanged(); } }
        }

        public sbyte Zone
        {
            get { return Zone_; }
            set { if (value != Zone_) { Zone_ = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// タグ保有のインスタンスを生成し、逆シリアル化を実行します。
        /// </summary>
        /// <param name="owner">所有者。</param>
        /// <param name="tag">タグ。</param>
        public static df004B_Zone Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            var data = new df004B_Zone(owner);
            if (!data.Deserialize(tag, p))
            {
                return null;
            }

            return data;
        }

        /// <summary>
        /// XMLES保有のインスタンスを生成し、XMLから値を取込みます。
        /// </summary>
        /// <param name="owner">所有者。</param>
        /// <param name="element">要素。</param>
        public static df004B_Zone Create(SettingsBase owner, XElement element)
        {
            var data = new df004B_Zone(owner);
            if (!data.FromXml(true, element))
            {
                return null;
            }

            return data;
        }

        /// <summary>
        /// 辞書検索キーを生成します。
        /// </summary>
        /// <param name="patternId">放送パターンID。</param>
        /// <param name="pahseId">位相パターンID。</param>
        public static uint GetKey(ushort patternId, ushort pahseId) => (uint)patternId << 16 | pahseId;

        /// <summary>
        /// フレーム識別IDを取得します。
        /// </summary>
        public override ushort FrameId => (ushort)Tag;

        /// <summary>
        /// ペイロードサイズを取得します。
        /// </summary>
        public override ushort PayloadSize => 1;

        /// <summary>
        /// 有効性を取得します。
        /// </summary>
        public override bool IsValid => UnitID != DataConst.NoItem && Zone != DataConst.NoItem;

        /// <summary>
        /// 辞書検索キーを取得します。
        /// </summary>
        public override uint Key => GetKey(PatternID, PhaseID);

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            UnitID = DefUnitID;
            Zone = DefZone;
        }

        /// <summary>
        /// 辞書検索キー文字列を取得します。
        /// </summary>
        public override string ToKeyString() => $"Tag={Tag}, PatternID={PatternID}, PhaseID={PhaseID}";

        /// <summary>
        /// 要素固有属性値の文字列を取得します。
        /// </summary>
        public override string ToAttrString() => $"UnitID={UnitID}, Zone={Zone}";

        /// <summary>
        /// 値をコピーします。
        /// </summary>
        /// <param name="src">コピー元。</param>
        public override bool Copy(DataFrame src, bool init)
        {
            if (base.Copy(src, init))
            {
                return true;
            }
            if (!(src is df004B_Zone d))
            {
                return false;
            }
            UnitID = d.UnitID;
            Zone = d.Zone;
            return true;
        }

        /// <summary>
        /// シリアル化を実行します。
        /// </summary>
        public override byte[] Serialize(AdditionalInfo p)
        {
            // UnitID travels in the third signature slot as a ushort, and Zone is the single
            // payload byte at offset 12; Deserialize reads that byte back from payload index 0.
            var frame = MakeFrame(FrameId, PayloadSize, PatternID, PhaseID, (ushort)UnitID);
            var pos = 12;
            frame[pos++] = (byte)Zone;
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

            PatternID = tag.Signature1;
            PhaseID = tag.Signature2;
            // Set through the fields, so no notifications fire while loading.
            UnitID_ = (short)tag.Signature3;

            var payload = tag.Payload;
            var pos = 0;
            // The byte is cast back to sbyte, so a zone of -1 written as 255 reads as -1.
            Zone_ = (sbyte)payload[pos++];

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
            // Registers this frame as the Zone child of the df0049_SoundOutput in group 73 with
            // the same key.
            if (frames[73]?[df0049_SoundOutput.GetKey(PatternID, PhaseID)] is df0049_SoundOutput d)
            {
                d.Zone = this;
            }
            return true;
        }

        /// <summary>
        /// 正当性検証を行います。
        /// </summary>
        /// <param name="frames">フレーム参照辞書。</param>
        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if (frames[72]?[df0048_Phase.GetKey(PatternID, PhaseID)] == null)
            {
                yield return $"PatternID:[{PatternID}]";
                yield return $"PhaseID:[{PhaseID}]";
            }
        }

        /// <summary>
        /// 妥当性検証を行います。
        /// </summary>
        /// <param name="frames">フレーム参照辞書。</param>
        public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // Each field is checked on its own: NoItem is kept, a unit outside 0 to MaxVxUnit - 1
            // or a zone outside 0 to MaxZone - 1 is reset to its default as the result is
            // enumerated. One field can be set while the other is NoItem, which leaves IsValid
            // false.
            if (UnitID != DataConst.NoItem)
            {
                if (UnitID < 0 || UnitID >= DataConst.MaxVxUnit)
                {
                    yield return $"UnitID:[{UnitID}]->[{UnitID = DefUnitID}]";
                }
            }
            if (Zone != DataConst.NoItem)
            {
                if (Zone < 0 || Zone >= DataConst.MaxZone)
                {
                    yield return $"Zone:[{Zone}]->[{Zone = DefZone}]";
                }
            }
        }

        /// <summary>
        /// XML化を行います。
        /// </summary>
        /// <param name="child">子要素を含める場合はtrue。それ以外はfalse。</param>
        public override IEnumerable<XElement> ToXml(bool child)
        {
            // The attribute names come from nameof, so renaming UnitID or Zone changes the XML
            // format and the names FromXml looks up together.
            yield return new XElement("Zone", new XAttribute(nameof(UnitID), UnitID), new XAttribute(nameof(Zone), Zone));
        }

        /// <summary>
        /// XMLから値を取込みます。
        /// </summary>
        /// <param name="child">子要素を含める場合はtrue。それ以外はfalse。</param>
        /// <param name="element">要素。</param>
        public override bool FromXml(bool child, params XElement[] elements)
        {
            var xml = elements.FirstOrDefault();
            // The expected nesting matches df004A_ZonePattern: the IDs come from the
            // great-grandparent and the grandparent of the Zone element.
            if (xml == null || xml.Name != "Zone" || xml.Parent?.Name != "SoundOutput")
            {
                return false;
            }
            PatternID = ushort.Parse(xml.Parent.Parent.Parent.Attribute("ID").Value);
            PhaseID = ushort.Parse(xml.Parent.Parent.Attribute("ID").Value);

            UnitID = Utility.ToValue(xml.Attribute(nameof(UnitID))?.Value, DefZone);
            Zone = Utility.ToValue(xml.Attribute(nameof(Zone))?.Value, DefZone);

            return true;
        }
    }
}
