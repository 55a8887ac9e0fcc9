/*
 * Defines the binary and XML forms of three emergency broadcast setting frames: a phase belonging
 * to an emergency sequence (df0046_Phase), a broadcast pattern (df0047_EmergencyBroadcastPattern),
 * and a phase belonging to a pattern (df0048_Phase). Each frame writes its payload from offset 12
 * of the array MakeFrame returns and reads it back from offset 0 of tag.Payload, with parent and
 * phase IDs carried as the tag signatures. After loading, FrameCooperation links each phase into
 * its parent's Phases map. Phase keys put the parent ID in the high 16 bits and the phase ID in
 * the low 16 bits. ValidateNG reports frames whose IDs are out of range. ValidateFixed resets bad
 * values to their defaults inside its yielded strings, so a repair happens only when the caller
 * enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ResourceServiceLib.Properties;
using System.Xml.Linq;

namespace DataClass.vxd
{
    #region df0046_Phase
    /// <summary>
    /// Phase entry of an emergency sequence: an enable flag, an EV message number, and a transition
    /// time in minutes and seconds. An enabled phase whose transition time is left at the defaults
    /// ends the sequence. Later phases are not played.
    /// </summary>
    public class df0046_Phase : DataFrame
    {
        #region 規定値/基準値

        /// <summary>設定</summary>
        public static readonly short DefMessageID = DataConst.NoItem;

        /// <summary>設定</summary>
        public static readonly byte DefTransitionMinute = DataConst.PhaseTransitionMinute.Default;

        /// <summary>設定</summary>
        public static readonly byte DefTransitionSecond = DataConst.PhaseTransitionSecond.Default;

        #endregion

        #region 内部変数

        /// <summary>
        /// Deserialize writes these backing fields directly, so loading from a binary frame raises
        /// no change notifications. The property setters raise a notification only when the value
        /// actually changes.
        /// </summary>
        protected Use Enable_;

        protected short MessageID_;

        protected byte TransitionMinute_;

        protected byte TransitionSecond_;

        #endregion

        #region 定義に対するプロパティ

        /// <summary>定義値の設定を取得する</summary>
        public Use DefEnable => ID == 0 ? Use.Use : Use.Unuse;

        #endregion

        #region フレーム定義に対するプロパティ

        /// <summary>タグを取得する</summary>
        public VxdTag Tag => VxdTag.t0046_Phase;

        /// <summary>シーケンスIDを取得する</summary>
        public ushort SeqID { get; private set; }

        /// <summary>フェーズIDを取得する</summary>
        public ushort ID { get; private set; }

        /// <summary>非常放送フェーズの設定を取得または設定する</summary>
        public Use Enable
        {
            get => Enable_;
            set
            {
                // The equality guard suppresses notifications for assignments that change nothing,
                // so Initialize or Copy with identical values stays silent.
                if (value != Enable_)
                {
                    Enable_ = value;
                    OnPropertyChanged(nameof(Enable));
                }
            }
        }

        /// <summary>メッセージIDを取得または設定する</summary>
        public short MessageID
        {
            get => MessageID_;
            set
            {
                if (value != MessageID_)
                {
                    MessageID_ = value;
                    OnPropertyChanged(nameof(MessageID));
                }
            }
        }

        /// <summary>移行時間(分)を取得または設定する</summary>
        public byte TransitionMinute
        {
            get => TransitionMinute_;
            set
            {
                if (value != TransitionMinute_)
                {
                    TransitionMinute_ = value;
                    OnPropertyChanged(nameof(TransitionMinute));
                }
            }
        }

        /// <summary>移行時間(秒)を取得または設定する</summary>
        public byte TransitionSecond
        {
            get => TransitionSecond_;
            set
            {
                if (value != TransitionSecond_)
                {
                    TransitionSecond_ = value;
                    OnPropertyChanged(nameof(TransitionSecond));
                }
            }
        }

        /// <summary>最終フェーズを取得する</summary>
        public bool IsLast => Enable == Use.Use
            && TransitionMinute == DefTransitionMinute
            && TransitionSecond == DefTransitionSecond;

        /// <summary>メッセージの種類を取得する(0:EVメッセージ。フレームに種類はなく、常にEVメッセージ)</summary>
        public byte EvType => 0;

        /// <summary>再生順(1から)を取得する。再生されないフェーズ(無効か、シーケンスの最終フェーズより後)は0</summary>
        public int PlayOrder
        {
            get
            {
                // Collects the enabled phases of the same sequence with a lower ID, through the
                // owning VXD. The result is null when the owner is not a VXD or the sequence
                // lookup yields null.
                var before = (Owner_ as VXD)?.EmergencySequence[SeqID]?.Phases.Values.Where(x => x.Enable == Use.Use && x.ID < ID);
                // Example: phases 0, 1 and 2 are enabled and none before 2 is last, so phase 2
                // gets 2 + 1 = 3. If phase 1 had default transition time (IsLast), phase 2 would
                // get 0. A disabled phase always gets 0.
                return Enable != Use.Use || before == null || before.Any(x => x.IsLast) ? 0 : before.Count() + 1;
            }
        }

        #endregion

        /// <summary>
        /// Used only by the Create factories, which fill SeqID and ID afterwards from the tag
        /// signatures or the XML parent.
        /// </summary>
        protected df0046_Phase(SettingsBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// With init set, Initialize applies the defaults, and DefEnable leaves only phase 0 of a
        /// sequence enabled.
        /// </summary>
        public df0046_Phase(SettingsBase owner, ushort seqId, ushort id, bool init = false)
            : base(owner)
        {
            SeqID = seqId;
            ID = id;
            if (init)
            {
                Initialize();
            }
        }

        /// <summary>
        /// This class's Deserialize returns true or throws DataClassException on a short payload.
        /// So this factory yields an instance or lets the exception propagate.
        /// </summary>
        public static df0046_Phase Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            var item = new df0046_Phase(owner);
            if (!item.Deserialize(tag, p))
            {
                return null;
            }
            return item;
        }

        /// <summary>XMLを使用してインスタンスの生成を試みる</summary>
        /// <param name="owner">所有者</param>
        /// <param name="element">XML要素</param>
        /// <returns>成功するとインスタンスを返す</returns>
        public static df0046_Phase Create(SettingsBase owner, XElement element)
        {
            // Returns null when the element is not a Phase directly under an EmergencySequence
            // element. A missing or unparsable ID attribute makes ushort.Parse throw instead.
            var item = new df0046_Phase(owner);
            if (!item.FromXml(true, element))
            {
                return null;
            }
            return item;
        }

        /// <summary>キーを取得する</summary>
        /// <param name="seqId">シーケンスID</param>
        /// <param name="id">フェーズID</param>
        /// <returns>キー</returns>
        public static uint GetKey(ushort seqId, ushort id) => (uint)(seqId << 16 | id);

        /// <inheritdoc/>
        public override ushort FrameId => (ushort)Tag;

        /// <inheritdoc/>
        public override ushort PayloadSize => 5;

        /// <inheritdoc/>
        public override bool IsValid => Enable == Use.Use;

        /// <inheritdoc/>
        public override uint Key => GetKey(SeqID, ID);

        /// <inheritdoc/>
        public override void Initialize()
        {
            // The base is initialized first, and then each field is set through its property so
            // listeners see the defaults.
            base.Initialize();
            Enable = DefEnable;
            MessageID = DefMessageID;
            TransitionMinute = DefTransitionMinute;
            TransitionSecond = DefTransitionSecond;
        }

        /// <inheritdoc/>
        public override string ToKeyString() => $"Tag={Tag}, SeqID={SeqID}, ID={ID}";

        /// <inheritdoc/>
        public override string ToAttrString() => $"Enable={Enable}, Message={MessageID}, TransitionMinute={TransitionMinute}, TransitionSecond={TransitionSecond}";

        /// <inheritdoc/>
        /// <exception cref="DataClassException"></exception>
        public override bool Copy(DataFrame src, bool init)
        {
            // When the base call returns true, this method returns immediately and the fields
            // below are not touched. SeqID and ID are never copied, so the target keeps its own
            // position in its sequence.
            if (base.Copy(src, init))
            {
                return true;
            }
            if (src is df0046_Phase source)
            {
                Enable = source.Enable;
                MessageID = source.MessageID;
                TransitionMinute = source.TransitionMinute;
                TransitionSecond = source.TransitionSecond;
                return true;
            }
            return false;
        }

        /// <summary>インスタンスをシリアライズする</summary>
        /// <param name="p">外部情報</param>
        /// <returns>フレームオブジェクト</returns>
        public override byte[] Serialize(AdditionalInfo p)
        {
            // The payload follows in this order: Enable (1 byte), MessageID (2 bytes), minute,
            // then second. That totals the 5 bytes declared by PayloadSize.
            var Frame = MakeFrame(FrameId, PayloadSize, SeqID, ID);
            int Pos = 12;
            Frame[Pos++] = (byte)Enable;
            Pos = DFHelper.SetValue(Frame, Pos, MessageID, 2);
            Frame[Pos++] = TransitionMinute;
            Frame[Pos++] = TransitionSecond;
            return Frame;
        }

        /// <summary>バイト配列からインスタンスへとデシリアライズする</summary>
        /// <param name="tag">タグ</param>
        /// <param name="p">外部情報</param>
        /// <returns>成功するとtrue</returns>
        /// <exception cref="DataClassException"></exception>
        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            // Rejects payloads shorter than MinPayloadSize before any fixed-offset read, so the
            // byte indexing below stays inside the array.
            if (tag.Payload.Length < MinPayloadSize)
            {
                throw new DataClassException(DMECode.PayloadLength);
            }

            // The sequence and phase IDs travel in the tag signatures, not in the payload,
            // mirroring the MakeFrame call in Serialize.
            SeqID = tag.Signature1;
            ID = tag.Signature2;
            var Frame = tag.Payload;
            int Pos = 0;
            Enable_ = (Use)Frame[Pos++];
            // BitConverter.ToInt16 reads the two bytes at offset 1 in the platform's byte order.
            MessageID_ = BitConverter.ToInt16(Frame, Pos);
            Pos += 2;
            TransitionMinute_ = Frame[Pos++];
            TransitionSecond_ = Frame[Pos++];
            return true;
        }

        /// <inheritdoc/>
        public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // Linking happens only after the base cooperation succeeds; a false from the base is
            // passed on unchanged.
            if (!base.FrameCooperation(frames))
            {
                return false;
            }
            // Registers this phase in its parent sequence under its ID, replacing any earlier
            // entry. If the parent is not found, the phase stays unlinked, but the method still
            // returns true.
            if (frames[(ushort)VxdTag.t0045_EmergencySequence]?[df0045_EmergencySequence.GetKey(SeqID)] is df0045_EmergencySequence parent)
            {
                parent.Phases[ID] = this;
            }
            return true;
        }

        /// <inheritdoc/>
        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // A SeqID at or above MaxEmgSequence, or a parent sequence that is not present, is
            // reported once. The range check is then skipped because there is no phase count to
            // compare against.
            df0045_EmergencySequence parent = null;
            if (SeqID >= DataConst.MaxEmgSequence
                 || (parent = (df0045_EmergencySequence)frames[(ushort)VxdTag.t0045_EmergencySequence]?[df0045_EmergencySequence.GetKey(SeqID)]) == null)
            {
                yield return $"SeqID:[{SeqID}]";
                yield break;
            }
            // The number of usable phases comes from the parent sequence, so the allowed ID range
            // differs per sequence.
            var phaseNum = parent.MaxPhaseCount;
            if (ID >= phaseNum)
            {
                if (Enable == Use.Use)
                {
                    // For an enabled phase beyond the limit, finds the highest-ID enabled phase of
                    // the same sequence that is still inside the limit. Aggregate starts from null
                    // and keeps the larger ID; it ends at null when no such phase exists.
                    var pre = frames[(ushort)VxdTag.t0046_Phase].Values.Cast<df0046_Phase>()
                            .Where(x => x.Enable == Use.Use && x.SeqID == SeqID && x.ID < phaseNum)
                            .Aggregate((df0046_Phase)null, (x, y) => x != null && x.ID > y.ID ? x : y);
                    // If that phase is not already last, its transition time is reset to the
                    // defaults. Because it is enabled, this makes it IsLast, so the sequence ends
                    // at a reachable phase. This modifies another frame during enumeration.
                    if (pre != null && !pre.IsLast)
                    {
                        pre.TransitionMinute = DefTransitionMinute;
                        pre.TransitionSecond = DefTransitionSecond;
                    }
                }
                yield return $"ID:[{ID}]";
            }
        }

        /// <inheritdoc/>
        public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // Each check assigns the default inside the interpolated string, which records the old
            // value before the new one. Example: Enable read as 7 yields "Enable:[7]->[…]" with
            // DefEnable applied.
            if (!Enum.IsDefined(typeof(Use), Enable))
            {
                yield return $"Enable:[{Enable}]->[{Enable = DefEnable}]";
            }
            // NoItem is accepted as "no message"; any other value must lie from 0 to MaxEvMessage
            // - 1.
            if (MessageID != DataConst.NoItem && (MessageID < 0 || MessageID >= DataConst.MaxEvMessage))
            {
                yield return $"StatusOutputTarget:[{MessageID}]->[{MessageID = DefMessageID}]";
            }
            // If either the minute or the second is outside its allowed set, both are reset
            // together and two messages are yielded. A half-reset time is never left behind.
            if (!DataConst.PhaseTransitionMinute.Contains(TransitionMinute)
                || !DataConst.PhaseTransitionSecond.Contains(TransitionSecond))
            {
                yield return $"TransitionMinute:[{TransitionMinute}]->[{TransitionMinute = DefTransitionMinute}]";
                yield return $"TransitionSecond:[{TransitionSecond}]->[{TransitionSecond = DefTransitionSecond}]";
            }
        }

        #region XMLに関する操作

        /// <inheritdoc/>
        public override IEnumerable<XElement> ToXml(bool child)
            => new[] {
                new XElement("Phase",
                    new XAttribute(nameof(ID), ID),
                    new XAttribute(nameof(Enable), (byte)Enable),
                    new XAttribute(nameof(MessageID), MessageID),
                    new XAttribute("TransitionTime", TransitionMinute),
                    new XAttribute("TransitionTime_s", TransitionSecond))
            };

        /// <inheritdoc/>
        public override bool FromXml(bool child, params XElement[] elements)
        {
            // Only the first element is used. It must be a Phase whose parent is
            // EmergencySequence, because the sequence ID is taken from that parent's ID attribute.
            var element = elements.FirstOrDefault();
            if (element == null
                || element.Name != "Phase"
                || element.Parent?.Name != "EmergencySequence")
            {
                return false;
            }
            SeqID = ushort.Parse(element.Parent.Attribute(nameof(ID)).Value);
            ID = ushort.Parse(element.Attribute(nameof(ID)).Value);
            Enable = Utility.ToEnum(element.Attribute(nameof(Enable))?.Value, DefEnable);
            MessageID = Utility.ToValue(element.Attribute(nameof(MessageID))?.Value, DefMessageID);
            // TransitionTime and TransitionTime_s are the attribute names ToXml writes for minute
            // and second. A missing attribute passes null, with the default supplied alongside.
            TransitionMinute = Utility.ToValue(element.Attribute("TransitionTime")?.Value, DefTransitionMinute);
            TransitionSecond = Utility.ToValue(element.Attribute("TransitionTime_s")?.Value, DefTransitionSecond);
            return true;
        }

        #endregion
    }
    #endregion

    #region df0047_EmergencyBroadcastPattern
    /// <summary>
    /// Emergency broadcast pattern: a display name and the emergency sequence it plays. It owns a
    /// map of df0048_Phase entries whose count is bounded by that sequence's phase count.
    /// </summary>
    public class df0047_EmergencyBroadcastPattern : DataFrame
    {
        #region 規定値/基準値

        /// <summary>非常放送パターン設定</summary>
        public static readonly short DefSequence = DataConst.NoItem;

        #endregion

        #region 内部変数
        protected string Name_;
        /// <summary>
        /// The pattern is enabled exactly when this holds a sequence number rather than NoItem;
        /// Enable is derived from it and is never stored.
        /// </summary>
        protected short Sequence_;
        #endregion

        #region フレーム定義以外で保持するデータに対するプロパティ

        /// <summary>フェーズマップを取得する</summary>
        public Map<ushort, df0048_Phase> Phases { get; protected set; } = new Map<ushort, df0048_Phase>();
        #endregion

        #region 定義に対するプロパティ

        /// <summary>規定値の設定を取得する</summary>
        public string DefName => GetDefName(ID);

        #endregion

        #region フレーム定義に対するプロパティ

        /// <summary>タグを取得する</summary>
        public VxdTag Tag => VxdTag.t0047_EmergencyBroadcastPattern;

        /// <summary>物理IDを取得する</summary>
        public ushort ID { get; private set; }

        /// <summary>非常放送パターン名称を取得または設定する</summary>
        public string Name
        {
            get => Name_;
            set
            {
                if (value != Name_)
                {
                    Name_ = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        /// <summary>非常放送パターンの設定を取得する</summary>
        public Use Enable => Sequence == DataConst.NoItem ? Use.Unuse : Use.Use;

        /// <summary>非常放送シーケンスを取得または設定する</summary>
        public short Sequence
        {
            get => Sequence_;
            set
            {
                if (value != Sequence_)
                {
                    Sequence_ = value;
                    OnPropertyChanged(nameof(Sequence));
                    // Enable is computed from Sequence, so its change is announced together with
                    // Sequence.
                    OnPropertyChanged(nameof(Enable));
                }
            }
        }
        #endregion
        /// <summary>
        /// Returns 0 when no sequence is assigned. Otherwise it returns that sequence's
        /// MaxPhaseCount, with 0 as the fallback when the owner is not a VXD or the sequence lookup
        /// yields null.
        /// </summary>
        public byte MaxPhaseCount => Sequence == DataConst.NoItem ? (byte)0 : Vxd?.EmergencySequence[(ushort)Sequence]?.MaxPhaseCount ?? 0;
        /// <summary>
        /// The owner cast used to reach the emergency sequences; it is null when the owner is some
        /// other SettingsBase.
        /// </summary>
        protected VXD Vxd => Owner_ as VXD;


        #region フェーズに対する操作

        /// <summary>フェーズ設定に対し要素アクセスを試みる</summary>
        /// <param name="id">フェーズID</param>
        /// <returns>キーが存在する場合は要素 ない場合はnull</returns>
        public df0048_Phase aPhases(ushort id)
        {
            // IDs at or above MaxPhaseCount return null. For example, with Sequence at NoItem the
            // count is 0, so no phase can be obtained or created.
            if (id >= MaxPhaseCount) { return null; }
            // A missing phase is created on first access with its defaults and stored, so later
            // calls return the same instance.
            if (!Phases.TryGetValue(id, out df0048_Phase item))
            {
                Phases.Add(id, item = new df0048_Phase(Owner_, ID, id, true));
            }
            return item;
        }

        #endregion

        /// <summary>
        /// Used by the Create factories; ID is filled by Deserialize or FromXml.
        /// </summary>
        protected df0047_EmergencyBroadcastPattern(SettingsBase owner)
            : base(owner)
        {

        }

        /// <summary>
        /// With init set, the name becomes the default built from the ID, the sequence becomes
        /// NoItem, and phases are cleared.
        /// </summary>
        public df0047_EmergencyBroadcastPattern(SettingsBase owner, ushort id, bool init = false)
            : base(owner)
        {
            ID = id;
            if (init)
            {
                Initialize();
            }
        }

        /// <summary>規定の名称を取得する</summary>
        /// <param name="patternId">物理ID</param>
        /// <returns>規定の名称</returns>
        public static string GetDefName(ushort patternId)
            => $"{Resources.UiName_Emergencypattern} {patternId + 1}";

        /// <summary>
        /// Deserialize here either returns true or throws DataClassException on a short payload, so
        /// a null result cannot come from this path.
        /// </summary>
        public static df0047_EmergencyBroadcastPattern Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            var item = new df0047_EmergencyBroadcastPattern(owner);
            if (!item.Deserialize(tag, p))
            {
                return null;
            }
            return item;
        }

        /// <summary>XMLを使用してインスタンスの生成を試みる</summary>
        /// <param name="owner">所有者</param>
        /// <param name="element">XML要素</param>
        /// <returns>成功するとインスタンスを返す</returns>
        public static df0047_EmergencyBroadcastPattern Create(SettingsBase owner, XElement element)
        {
            var item = new df0047_EmergencyBroadcastPattern(owner);
            if (!item.FromXml(true, element))
            {
                return null;
            }
            return item;
        }

        /// <summary>キーを取得する</summary>
        /// <param name="id">物理ID</param>
        /// <returns>キー</returns>
        public static uint GetKey(ushort id) => id;

        ///<inheritdoc/>
        public override ushort FrameId => (ushort)Tag;

        ///<inheritdoc/>
        public override ushort PayloadSize => 131;

        ///<inheritdoc/>
        public override bool IsValid => Enable == Use.Use;

        ///<inheritdoc/>
        public override bool IsSave => IsValid || Name != DefName ? true : Phases.Any(x => x.Value.IsSave);

        /// <inheritdoc/>
        public override uint Key => GetKey(ID);

        /// <summary>
        /// Emits this pattern's own frames first, then each phase's frames in ascending key order,
        /// so the output order does not depend on map insertion order.
        /// </summary>
        public override IEnumerable<DataFrame> Frames => base.Frames.Concat(Phases.Values.OrderBy(x => x.Key).SelectMany(x => x.Frames));

        ///<inheritdoc/>
        public override void Initialize()
        {
            // DefName depends on ID, so the ID must already be set. Phases is notified explicitly
            // after being emptied.
            base.Initialize();
            Name = DefName;
            Sequence = DefSequence;
            Phases.Clear();
            OnPropertyChanged(nameof(Phases));
        }

        public override string ToKeyString() => $"Tag={Tag}, ID={ID}";
        public override string ToAttrString() => $"Name={Name}, Enable={Enable}, Sequence={Sequence}";

        /// <inheritdoc/>
        /// <exception cref="DataClassException"></exception>
        public override bool Copy(DataFrame src, bool init)
        {
            if (base.Copy(src, init)) { return true; }
            if (src is df0047_EmergencyBroadcastPattern source)
            {
                Name = source.Name;
                Sequence = source.Sequence;
                // Sequence is copied before the phases on purpose, because aPhases bounds IDs by
                // the new sequence's MaxPhaseCount. Source phases beyond that count are dropped
                // rather than copied.
                Phases.Clear();
                foreach (var phase in source.Phases)
                {
                    aPhases(phase.Key)?.Copy(phase.Value, true);
                }
                OnPropertyChanged(nameof(Phases));
                return true;
            }
            return false;
        }

        public override byte[] Serialize(AdditionalInfo p)
        {
            // Only the pattern ID goes into the header signature. The payload is Name (128 bytes,
            // UTF-32, room for 32 code units), Enable (1 byte), then Sequence (2 bytes), totaling
            // the 131 declared in PayloadSize.
            var Frame = MakeFrame(FrameId, PayloadSize, ID);
            int Pos = 12;
            Pos = DFHelper.CopyString(Frame, Pos, Name, Encoding.UTF32, 128);
            Frame[Pos++] = (byte)Enable;
            Pos = DFHelper.SetValue(Frame, Pos, Sequence, 2);
            return Frame;
        }

        /// <summary>バイト配列からインスタンスへとデシリアライズする</summary>
        /// <param name="tag">タグ</param>
        /// <param name="p">外部情報</param>
        /// <returns>成功するとtrue</returns>
        /// <exception cref="DataClassException"></exception>
        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            // The length check guards the fixed 128-byte name read and the Sequence read at offset
            // 129.
            if (tag.Payload.Length < MinPayloadSize)
            {
                throw new DataClassException(DMECode.PayloadLength);
            }

            ID = tag.Signature1;
            var Frame = tag.Payload;
            int Pos = 0;
            // GetString advances Pos by reference past the 128-byte name field.
            Name_ = DFHelper.GetString(Frame, ref Pos, 128, Encoding.UTF32);
            // The Enable byte is skipped on read because Enable is recomputed from Sequence.
            Pos++;
            Sequence_ = BitConverter.ToInt16(Frame, Pos);
            Pos += 2;
            return true;
        }

        /// <inheritdoc/>
        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // Pattern IDs must be below MaxEmgPattern; the name and sequence are not judged here.
            if (ID >= DataConst.MaxEmgPattern)
            {
                yield return $"ID:[{ID}]";
            }
        }

        ///<inheritdoc/>
        public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // NoItem is accepted as "unused"; other values must be from 0 to MaxEmgSequence - 1,
            // or they are reset to NoItem, which also disables the pattern.
            if (Sequence != DataConst.NoItem && (Sequence < 0 || Sequence >= DataConst.MaxEmgSequence))
            {
                yield return $"Sequence:[{Sequence}]->[{Sequence = DefSequence}]";
            }
        }

        #region XMLに関する操作

        ///<inheritdoc/>
        public override IEnumerable<XElement> ToXml(bool child)
        {
            // Enable is written as a byte for readers, although FromXml rebuilds the pattern from
            // Sequence alone.
            var list = new XElement("EmergencyBroadcastPattern",
                             new XAttribute(nameof(ID), ID),
                             new XAttribute(nameof(Name), Name),
                             new XAttribute(nameof(Enable), (byte)Enable),
                             new XAttribute(nameof(Sequence), Sequence));
            if (child)
            {
                    // Only phases that report IsSave are written, in ascending key order, so
                    // untouched default phases leave no XML.
                    foreach (var item in Phases.Where(x => x.Value.IsSave).OrderBy(x => x.Key))
                    {
                        list.Add(item.Value.ToXml(child));
                    }
            }
            yield return list;
        }

        /// <inheritdoc/>
        public override bool FromXml(bool child, params XElement[] elements)
        {
            // Accepts only an EmergencyBroadcastPattern element directly under a Pattern element.
            var element = elements.FirstOrDefault();
            if (element == null
                || element.Name != "EmergencyBroadcastPattern"
                || element.Parent?.Name != "Pattern")
            {
                return false;
            }
            ID = ushort.Parse(element.Attribute(nameof(ID)).Value);
            // Name falls back to DefName when the attribute is absent. DefName uses the ID parsed
            // on the line above, so the two assignments must stay in this order.
            Name = element.Attribute(nameof(Name))?.Value ?? DefName;
            Sequence = Utility.ToValue(element.Attribute(nameof(Sequence))?.Value, DefSequence);
            if (child)
            {
                // Unlike Copy, phases loaded here are not bounded by MaxPhaseCount. Elements that
                // Create rejects are skipped, and a repeated ID keeps the last one read.
                Phases.Clear();
                foreach (var item in element.Elements("Phase").Select(x => df0048_Phase.Create(Owner_, x)).Where(x => x != null))
                {
                    Phases[item.ID] = item;
                }
                OnPropertyChanged(nameof(Phases));
            }
            return true;
        }

        #endregion
    }
    #endregion

    #region df0048_Phase
    /// <summary>
    /// Phase entry of a broadcast pattern: a control output bitfield plus an optional sound output
    /// frame created on demand.
    /// </summary>
    public class df0048_Phase : DataFrame
    {
        #region 規定値/基準値

        /// <summary>設定</summary>
        public static readonly short DefControlOutput = DataConst.NoItem;
        #endregion

        #region 内部変数
        /// <summary>
        /// Deserialize assigns this field directly, so a binary load raises no change notification.
        /// </summary>
        protected short ControlOutput_;

        #endregion

        #region フレーム定義以外で保持するデータに対するプロパティ

        /// <summary>放送音プロパティにアクセスする</summary>
        public df0049_SoundOutput Output { get; internal set; }

        #endregion

        #region フレーム定義に対するプロパティ
        /// <summary>タグを取得する</summary>
        public VxdTag Tag => VxdTag.t0048_Phase;

        /// <summary>所属パターンIDを取得する</summary>
        public ushort PatternID { get; private set; }

        /// <summary>フェーズIDを取得する</summary>
        public ushort ID { get; private set; }

        /// <summary>周辺装置制御用出力 ビット15から順に1~16</summary>
        public short ControlOutput
        {
            get => ControlOutput_;
            set
            {
                if (value != ControlOutput_)
                {
                    ControlOutput_ = value;
                    OnPropertyChanged(nameof(ControlOutput));
                }
            }
        }
        #endregion

        #region フレーム定義以外で保持するデータに対するプロパティ

        /// <summary>放送音プロパティにアクセスする</summary>
        public df0049_SoundOutput aOutput()
        {
            // Creates and initializes the sound output on first use with this phase's pattern and
            // phase IDs, then returns the same instance on later calls.
            if (Output == null) { Output = new df0049_SoundOutput(Owner_, PatternID, ID, true); }
            return Output;
        }

        #endregion

        /// <summary>
        /// Used by the Create factories; PatternID and ID are filled from the tag signatures or the
        /// XML parent.
        /// </summary>
        protected df0048_Phase(SettingsBase owner)
            : base(owner)
        {

        }

        /// <summary>
        /// With init set, ControlOutput starts at NoItem; Output is left unset until aOutput or
        /// FromXml supplies it.
        /// </summary>
        public df0048_Phase(SettingsBase owner, ushort patternId, ushort id, bool init = false)
            : base(owner)
        {
            PatternID = patternId;
            ID = id;
            if (init)
            {
                Initialize();
            }
        }

        /// <summary>
        /// This class's Deserialize either returns true or throws DataClassException on a short
        /// payload.
        /// </summary>
        public static df0048_Phase Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            var item = new df0048_Phase(owner);
            if (!item.Deserialize(tag, p))
            {
                return null;
            }
            return item;
        }

        /// <summary>XMLを使用してインスタンスの生成を試みる</summary>
        /// <param name="owner">所有者</param>
        /// <param name="element">XML要素</param>
        /// <returns>成功するとインスタンスを返す</returns>
        public static df0048_Phase Create(SettingsBase owner, XElement element)
        {
            // Returns null unless the element is a Phase directly under an
            // EmergencyBroadcastPattern element.
            var item = new df0048_Phase(owner);
            if (!item.FromXml(true, element))
            {
                return null;
            }
            return item;
        }

        /// <summary>キーを取得する</summary>
        /// <param name="patternId">パターンID</param>
        /// <param name="pahseId">フェーズID</param>
        /// <returns>キー</returns>
        public static uint GetKey(ushort patternId, ushort pahseId) => (uint)(patternId << 16 | pahseId);

        ///<inheritdoc/>
        public override ushort FrameId => (ushort)Tag;

        ///<inheritdoc/>
        public override ushort PayloadSize => 2;

        ///<inheritdoc/>
        public override bool IsValid => true;

        /// <inheritdoc/>
        public override uint Key => GetKey(PatternID, ID);

        /// <summary>
        /// The sound output's frames are appended only once Output exists, so a phase never touched
        /// through aOutput emits only its own frames.
        /// </summary>
        public override IEnumerable<DataFrame> Frames
        {
            get
            {
                var ret = base.Frames;
                if (Output != null)
                {
                    ret = ret.Concat(Output.Frames);

                }
                return ret;
            }
        }

        ///<inheritdoc/>
        public override void Initialize()
        {
            // An existing Output is reset, but a missing one is not created here.
            base.Initialize();
            ControlOutput = DefControlOutput;
            Output?.Initialize();
        }

        public override string ToKeyString() => $"Tag={Tag}, PatternID={PatternID}, ID={ID}";

        /// <inheritdoc/>
        public override string ToAttrString() => $"ControlOutput={ControlOutput}";

        /// <inheritdoc/>
        /// <exception cref="DataClassException"></exception>
        public override bool Copy(DataFrame src, bool init)
        {
            // When the base call returns true, nothing below runs. Otherwise, aOutput() guarantees
            // a target before the source's sound output is copied into it.
            if (base.Copy(src, init)) { return true; }
            if (src is df0048_Phase source)
            {
                ControlOutput = source.ControlOutput;
                aOutput().Copy(source.Output, true);
                return true;
            }
            return false;
        }
        public override byte[] Serialize(AdditionalInfo p)
        {
            // The payload holds only the 2-byte ControlOutput, which matches PayloadSize.
            var Frame = MakeFrame(FrameId, PayloadSize, PatternID, ID);
            int Pos = 12;
            Pos = DFHelper.SetValue(Frame, Pos, ControlOutput, 2);
            return Frame;
        }

        /// <summary>バイト配列からインスタンスへとデシリアライズする</summary>
        /// <param name="tag">タグ</param>
        /// <param name="p">外部情報</param>
        /// <returns>成功するとtrue</returns>
        /// <exception cref="DataClassException"></exception>
        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            if (tag.Payload.Length < MinPayloadSize)
            {
                throw new DataClassException(DMECode.PayloadLength);
            }

            // Pattern and phase IDs come from the tag signatures, mirroring the MakeFrame call in
            // Serialize.
            PatternID = tag.Signature1;
            ID = tag.Signature2;
            var Frame = tag.Payload;
            int Pos = 0;
            ControlOutput_ = BitConverter.ToInt16(Frame, Pos);
            Pos += 2;
            return true;
        }

        /// <inheritdoc/>
        public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if (!base.FrameCooperation(frames))
            {
                return false;
            }
            // Registers this phase in its parent pattern's Phases map under its ID, replacing any
            // earlier entry. A missing parent leaves it unlinked, but the method still returns
            // true.
            if (frames[(ushort)VxdTag.t0047_EmergencyBroadcastPattern]?[df0047_EmergencyBroadcastPattern.GetKey(PatternID)] is df0047_EmergencyBroadcastPattern parent)
            {
                parent.Phases[ID] = this;
            }
            return true;
        }

        /// <inheritdoc/>
        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // A PatternID at or above MaxEmgPattern, or a pattern not present in the frames, is
            // reported as a bad PatternID.
            df0047_EmergencyBroadcastPattern parent = PatternID >= DataConst.MaxEmgPattern ? null :
                (df0047_EmergencyBroadcastPattern)frames[(ushort)VxdTag.t0047_EmergencyBroadcastPattern]?[df0047_EmergencyBroadcastPattern.GetKey(PatternID)];
            if (parent == null)
            {
                yield return $"PatternID:[{PatternID}]";
            }
            else
            {
                // The limit is the phase count of the sequence the parent pattern refers to. When
                // that sequence frame is not found, the count implied by the default advanced
                // setting is used instead.
                var maxPhase = ((df0045_EmergencySequence)frames[(ushort)VxdTag.t0045_EmergencySequence]?[df0045_EmergencySequence.GetKey((ushort)parent.Sequence)])?
                                .MaxPhaseCount ?? df0045_EmergencySequence.GetMaxPhaseCount(df0045_EmergencySequence.DefAdvancedSetting);
                // A phase ID at or beyond that count is reported, so phase IDs start at 0.
                if (ID >= maxPhase)
                {
                    yield return $"ID:[{ID}]";
                }
            }
        }

        ///<inheritdoc/>
        public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // NoItem means no control output; any other value must be from 0 to MaxCoutPattern -
            // 1, or it is reset to NoItem.
            if (ControlOutput != DataConst.NoItem && (ControlOutput < 0 || ControlOutput >= DataConst.MaxCoutPattern))
            {
                yield return $"ControlOutput:[{ControlOutput}]->[{ControlOutput = DefControlOutput}]";
            }
        }

        #region XMLに関する操作

        ///<inheritdoc/>
        public override IEnumerable<XElement> ToXml(bool child)
        {
            var list = new XElement("Phase",
                             new XAttribute(nameof(ID), ID),
                             new XAttribute(nameof(ControlOutput), ControlOutput));
            if (child)
            {
                // The sound output is nested only when it exists and reports IsSave.
                if (Output?.IsSave ?? false)
                {
                    list.Add(Output.ToXml(child));
                }
            }
            yield return list;
        }

        /// <inheritdoc/>
        public override bool FromXml(bool child, params XElement[] elements)
        {
            var element = elements.FirstOrDefault();
            if (element == null
                || element.Name != "Phase"
                || element.Parent?.Name != "EmergencyBroadcastPattern")
            {
                return false;
            }
            // PatternID is read from the enclosing pattern element's ID attribute, which the
            // parent-name check above guarantees is the pattern.
            PatternID = ushort.Parse(element.Parent.Attribute(nameof(ID)).Value);
            ID = ushort.Parse(element.Attribute(nameof(ID)).Value);
            ControlOutput = Utility.ToValue(element.Attribute(nameof(ControlOutput))?.Value, DefControlOutput);
            if (child)
            {
                // With child set, Output is replaced by whatever df0049_SoundOutput.Create returns
                // for the SoundOutput child element, and then the change is announced.
                Output = df0049_SoundOutput.Create(Owner_, element.Element("SoundOutput"));
                OnPropertyChanged(nameof(Output));
            }
            return true;
        }

        #endregion
    }
    #endregion
}
