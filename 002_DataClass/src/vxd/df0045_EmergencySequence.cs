/*
 * Describes one emergency sequence pattern: a name, an alternate-request flag, an advanced-setting
 * flag and a map of phase frames keyed by phase number. The advanced-setting flag decides how many
 * phases aPhases will create, and MaxPhaseCount is recalculated on each read. The pattern reads
 * and writes a binary frame whose payload is a 0x80-byte UTF-32 name followed by the two flag
 * bytes, and it also converts to and from an XML element that carries the saved phases as
 * children. IsSave keeps a pattern whenever any field differs from its default or any phase needs
 * saving. Initialize and Copy both finish by making sure phase 0 exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Text;
using RM = ResourceServiceLib.Properties.Resources;

namespace DataClass.vxd
{
    /// <summary>
    /// 表示バイナリ伝文 0045:緊急シーケンスパターンを表すクラス。
    /// </summary>
    public class df0045_EmergencySequence : DataFrame
    {
        /// <summary>代替要求の初期値。</summary>
        public static readonly Use DefUseAlternate = Use.Unuse;
        /// <summary>詳細設定の初期値。</summary>
        public static readonly Use DefAdvancedSetting = Use.Unuse;

        /// <summary>
        /// 名称の初期値を取得または設定する値。
        /// 受け取った値が初期値と異なる場合は、プロパティ変更通知を発火する。
        /// </summary>
        protected string Name_;
        /// <summary>
        /// 代替要求の初期値を取得または設定する値。
        /// 受け取った値が初期値と異なる場合は、プロパティ変更通知を発火する。
        /// </summary>
        protected Use UseAlternate_;
        /// <summary>
        /// 詳細設定の初期値を取得または設定する値。
        /// 受け取った値が初期値と異なる場合は、プロパティ変更通知を発火する。
        /// </summary>
        protected Use AdvancedSetting_;

        /// <summary>
        /// 位相の数だけ位相番号、位相の要素を取得する値。
        /// </summary>
        public Map<ushort, df0046_Phase> Phases { get; protected set; }
            = new Map<ushort, df0046_Phase>();

        /// <summary>
        /// バイナリ伝文 0045:緊急シーケンスパターンを表すクラスの新しいインスタンスを
        /// 初期化する空のコンストラクタ。
        /// </summary>
        /// <param name="owner">親パラメータファイルクラスのインスタンス。</param>
        protected df0045_EmergencySequence(SettingsBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// バイナリ伝文 0045:緊急シーケンスパターンを表すクラスの新しいインスタンスを初期化するコンストラクタ。
        /// </summary>
        /// <param name="owner">親パラメータファイルクラスのインスタンス。</param>
        /// <param name="id">ID。</param>
        /// <param name="init"></param>
        public df0045_EmergencySequence(SettingsBase owner, ushort id, bool init = false)
            : base(owner)
        {
            // The ID is stored before Initialize because the default name and the phases created
            // there are built from it.
            ID = id;
            if (init) Initialize();
        }

        /// <summary>
        /// デフォルトの名称を取得する値。
        /// </summary>
        public string DefName { get { return GetDefName(ID); } }
        /// <summary>
        /// タグ。
        /// </summary>
        public VxdTag Tag { get { return VxdTag.t0045_EmergencySequence; } }

        /// <summary>
        /// IDを取得する値。製造者が自由に設定できる値。
        /// </summary>
        public ushort ID { get; private set; }

        /// <summary>
        /// 名称を取得または設定する値。
        /// 値が更新された場合はプロパティ変更通知を発火する。
        /// </summary>
        public string Name
        {
            get { return Name_; }
            // String comparison is by value, so assigning an equal name raises no notification.
            set { if (value != Name_) { Name_ = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// 代替要求を取得または設定する値。
        /// 値が更新された場合はプロパティ変更通知を発火する。
        /// </summary>
        public Use UseAlternate
        {
            get { return UseAlternate_; }
            set { if (value != UseAlternate_) { UseAlternate_ = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// 詳細設定（緊急シーケンスフェーズ数）を取得または設定する値。
        /// 値が更新された場合はプロパティ変更通知を発火する。
        /// </summary>
        public Use AdvancedSetting
        {
            get { return AdvancedSetting_; }
            // MaxPhaseCount is derived from this flag, so it gets its own notification; phases
            // already stored above the new limit are not removed here.
            set { if (value != AdvancedSetting_) { AdvancedSetting_ = value; OnPropertyChanged(); OnPropertyChanged("MaxPhaseCount"); } }
        }

        /// <summary>
        /// 将来の拡張を行うべく、アクセス毎に算出される最大のフェーズ数を取得する値。
        /// </summary>
        public byte MaxPhaseCount { get { return GetMaxPhaseCount(AdvancedSetting); } }

        /// <summary>
        /// IDを指定して緊急フェーズを取得する。不存在の場合は指定したIDを持つ緊急フェーズを追加して返す。
        /// </summary>
        /// <param name="id">ID。</param>
        /// <returns>指定したIDが示す緊急フェーズ要素。</returns>
        public df0046_Phase aPhases(ushort id)
        {
            // A phase number at or above the current limit returns null and adds nothing.
            if (id >= MaxPhaseCount) return null;
            df0046_Phase phase;
            if (!Phases.TryGetValue(id, out phase))
            {
                // A missing phase is created initialized under this sequence's ID and stored, so
                // later calls return the same instance.
                Phases.Add(id, phase = new df0046_Phase(Owner_, ID, id, true));
            }
            return phase;
        }

        /// <summary>
        /// シーケンスIDを指定してデフォルトの名称を取得する静的メソッド。
        /// </summary>
        /// <param name="seqId">シーケンスID。</param>
        /// <returns>デフォルト名称。</returns>
        public static string GetDefName(ushort seqId)
        {
            // The displayed number is one-based: sequence ID 0 gets the label followed by 1.
            return string.Format("{0} {1}", RM.UiName_Emergencysequence, seqId + 1);
        }

        /// <summary>
        /// 詳細設定値（0:使用しない、1:使用する）を指定して緊急フェーズ数を取得する静的メソッド。
        /// </summary>
        /// <param name="advanced">詳細設定値（0:使用しない、1:使用する）。</param>
        /// <returns>緊急フェーズ数。</returns>
        public static byte GetMaxPhaseCount(Use advanced)
        {
            // Only Use.Use selects the extended limit; every other value, including one that is
            // not a defined Use value, selects the normal limit.
            return advanced == Use.Use ? DataConst.MaxEmgSequencePhaseExt : DataConst.MaxEmgSequencePhase;
        }

        /// <summary>
        /// IDを指定してデータを取得する静的メソッド。
        /// </summary>
        /// <param name="owner">親パラメータファイルクラスのインスタンス。</param>
        /// <param name="tag">タグ情報。</param>
        /// <param name="p">DataFrameの入力時に必要となる追加情報。</param>
        /// <returns>入力に成功した場合はtrue、失敗した場合はfalse。</returns>
        public static df0045_EmergencySequence Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            // The protected constructor leaves fields at defaults until Deserialize fills them;
            // this Deserialize either returns true or throws on a short payload.
            df0045_EmergencySequence frame = new df0045_EmergencySequence(owner);
            if (!frame.Deserialize(tag, p))
            {
                return null;
            }
            return frame;
        }

        /// <summary>
        /// XML要素からデータを取得する静的メソッド。
        /// </summary>
        /// <param name="owner">親パラメータファイルクラスのインスタンス。</param>
        /// <param name="element">XML要素。</param>
        /// <returns>成功した場合は生成したインスタンス、失敗した場合はnull。</returns>
        public static df0045_EmergencySequence Create(SettingsBase owner, XElement element)
        {
            // Reads the element with its child phases; an element with the wrong name or without a
            // parent named Pattern gives null.
            df0045_EmergencySequence frame = new df0045_EmergencySequence(owner);
            if (!frame.FromXml(true, element))
            {
                return null;
            }
            return frame;
        }

        /// <summary>
        /// IDを指定してキーを取得する静的メソッド。
        /// </summary>
        /// <param name="id">緊急シーケンスパターン番号。</param>
        /// <returns>キー情報。</returns>
        public static uint GetKey(ushort id)
        {
            // The key is the sequence ID widened to uint.
            return id;
        }

        /// <summary>
        /// フレームID。
        /// </summary>
        public override ushort FrameId { get { return (ushort)Tag; } }
        /// <summary>
        /// ペイロードサイズ。
        /// </summary>
        public override ushort PayloadSize { get { return 0x0082; } }
        /// <summary>
        /// 最小ペイロードサイズ。
        /// </summary>
        public override ushort MinPayloadSize { get { return 0x0081; } }
        /// <summary>
        /// 有効フラグ。
        /// </summary>
        public override bool IsValid { get { return true; } }

        /// <summary>
        /// True when any phase needs saving or any field differs from its default; a sequence with
        /// the default name for its ID, both flags at their defaults and no phase to save is
        /// skipped.
        /// </summary>
        public override bool IsSave
        {
            get { return Phases.Any(x => x.Value.IsSave) || Name != DefName || UseAlternate != DefUseAlternate || AdvancedSetting != DefAdvancedSetting; }
        }
        /// <summary>
        /// キー情報。
        /// </summary>
        public override uint Key { get { return GetKey(ID); } }

        /// <summary>
        /// フレーム・フレームリストを取得する。
        /// </summary>
        public override IEnumerable<DataFrame> Frames
        {
            get
            {
                // Own frames first, then each phase's frames in ascending phase number.
                return base.Frames
                    .Concat(Phases.Values.OrderBy(x => x.Key).SelectMany(x => x.Frames));
            }
        }

        /// <summary>
        /// 初期化する。
        /// </summary>
        public override void Initialize()
        {
            // The flags are reset before the phases, so aPhases below sees the normal limit when
            // it recreates phase 0.
            base.Initialize();
            Name = DefName;
            UseAlternate = DefUseAlternate;
            AdvancedSetting = DefAdvancedSetting;

            // Clearing and recreating phase 0 leaves an initialized sequence with exactly one
            // default phase.
            Phases.Clear();
            aPhases(0);
            // One notification covers the replaced phase collection.
            OnPropertyChanged("Phases");
        }

        /// <summary>
        /// キー文字列を取得する。
        /// </summary>
        /// <returns></returns>
        public override string ToKeyString()
        {
            return string.Format("Tag ={0}, ID={1}", Tag, ID);
        }

        /// <summary>
        /// 属性文字列を取得する。
        /// </summary>
        /// <returns></returns>
        public override string ToAttrString()
        {
            return string.Format("Name={0}, UseAlternate={1}, AdvancedSetting={2}", Name, UseAlternate, AdvancedSetting);
        }

        /// <summary>
        /// DataFrameクラスのインスタンスのコピーを行う。
        /// </summary>
        /// <param name="src">複製元。</param>
        /// <param name="init">初期化時の値に戻すかどうかを指定する。</param>
        /// <returns></returns>
        public override bool Copy(DataFrame src, bool init)
        {
            // When base.Copy reports true the method returns at once and copies none of the fields
            // or phases.
            if (base.Copy(src, init)) return true;

            df0045_EmergencySequence data = src as df0045_EmergencySequence;
            if (data == null) return false;
            Name = data.Name;
            UseAlternate = data.UseAlternate;
            // AdvancedSetting is copied before the phases, so the limit used by aPhases is the
            // source's limit.
            AdvancedSetting = data.AdvancedSetting;
            Phases.Clear();
            foreach (KeyValuePair<ushort, df0046_Phase> i in data.Phases)
            {
                // A phase number above that limit makes aPhases return null, and the
                // null-conditional skips it instead of copying it.
                aPhases(i.Key)?.Copy(i.Value, true);
            }
            // Ensures phase 0 exists even when the source had no phases.
            aPhases(0);
            OnPropertyChanged("Phases");
            return true;
        }

        /// <summary>
        /// クラスのインスタンスをバイナリ伝文に変換する。
        /// </summary>
        /// <param name="p">DataFrameの入力時に必要となる追加情報。</param>
        /// <returns>フレームのペイロード部を記録したバイト配列。</returns>
        public override byte[] Serialize(AdditionalInfo p)
        {
            // The payload is written starting at offset 12 of the buffer that MakeFrame returns.
            byte[] data = MakeFrame(FrameId, PayloadSize, ID);
            int index = 12;
            // The name takes a 0x80-byte field in UTF-32, four bytes per code unit, so it holds at
            // most 32 characters; the two flag bytes follow, totalling 0x82, the PayloadSize.
            index = DFHelper.CopyString(data, index, Name, Encoding.UTF32, 0x80);
            data[index++] = (byte)UseAlternate;
            data[index++] = (byte)AdvancedSetting;
            return data;
        }
        /// <summary>
        /// バイナリフレームからクラスのインスタンスを生成する。
        /// </summary>
        /// <param name="tag">伝文のタグ情報。</param>
        /// <param name="p">DataFrameの入力時に必要となる追加情報。</param>
        /// <returns>成功した場合はTrue、失敗した場合はFalse。</returns>
        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            if (tag.Payload.Length < MinPayloadSize) throw new DataClassException(DMECode.PayloadLength);
            ID = tag.Signature1;
            byte[] pl = tag.Payload;
            int index = 0;
            // GetString advances index past the 0x80-byte name field, so the flag reads start at
            // offset 0x80.
            Name_ = DFHelper.GetString(pl, ref index, 0x80, Encoding.UTF32);
            UseAlternate_ = (Use)pl[index++];
            // The 0x81-byte minimum covers the name and UseAlternate only; a payload without the
            // last byte gives AdvancedSetting the value 0.
            AdvancedSetting_ = (Use)(index < pl.Length ? pl[index] : 0);
            ++index;
            return true;
        }

        /// <summary>
        /// 入力データの調港性をチエツクする。
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<string> ValidateNG(Map<ushort,Map<uint,DataFrame>> frames)
        {
            // Only the ID range is checked; undefined flag values are corrected in ValidateFixed.
            if (ID >= DataConst.MaxEmgSequence)
                yield return string.Format("ID:[{0}]", ID);
        }
        /// <summary>
        /// 入力データの補った矛盾値をチエツクする。
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<string> ValidateFixed(Map<ushort,Map<uint,DataFrame>> frames)
        {
            // Format arguments are evaluated left to right, so the message shows the undefined
            // value first and the default after the assignment.
            if (!Enum.IsDefined(typeof(Use), UseAlternate))
                yield return string.Format("UseAlternate:[{0}]->[{1}]", UseAlternate, UseAlternate = DefUseAlternate);
            if (!Enum.IsDefined(typeof(Use), AdvancedSetting))
                yield return string.Format("AdvancedSetting:[{0}]->[{1}]", AdvancedSetting, AdvancedSetting = DefAdvancedSetting);
        }

        /// <summary>
        /// XML要素を取得する。
        /// </summary>
        /// <param name="child">子要素を含む場合はTrue。</param>
        /// <returns>XML要素のリスト。</returns>
        public override IEnumerable<XElement> ToXml(bool child)
        {
            // Both flags are stored as numeric byte values, matching their binary encoding.
            XElement el = new XElement((XName)"EmergencySequence",
                    new XAttribute("ID", ID),
                    new XAttribute("Name", Name),
                    new XAttribute("UseAlternate", (byte)UseAlternate),
                    new XAttribute("AdvancedSetting", (byte)AdvancedSetting));
            if (child)
            {
                // Only phases that report IsSave are written, in ascending phase number.
                foreach (KeyValuePair<ushort, df0046_Phase> i in Phases.Where(x => x.Value.IsSave).OrderBy(x => x.Key))
                {
                    el.Add(i.Value.ToXml(child));
                }
            }
            // Always yields a single element.
            yield return el;
        }
        

        /// <summary>
        /// XML文字列からデータを取得する。
        /// </summary>
        /// <param name="child">子要素を含む場合は真。</param>
        /// <param name="elements">XML要素のリスト。</param>
        /// <returns>成功した場合は真。</returns>
        public override bool FromXml(bool child, params XElement[] elements)
        {
            XElement el = elements.FirstOrDefault();
            // The parent check means a detached element, or one under any other parent, is
            // rejected.
            if ((el == null) || (el.Name != (XName)"EmergencySequence") || (el.Parent?.Name != (XName)"Pattern"))
            {
                return false;
            }
            // The ID attribute is required: a missing attribute or a non-numeric value makes this
            // line throw.
            ID = ushort.Parse(el.Attribute((XName)"ID").Value);
            // The ID is parsed first because a missing Name falls back to the default name built
            // from that ID.
            Name = el.Attribute((XName)"Name")?.Value ?? DefName;
            // Both flags fall back to their defaults through the value passed to Utility.ToEnum.
            UseAlternate = Utility.ToEnum(el.Attribute((XName)"UseAlternate")?.Value, DefUseAlternate);
            AdvancedSetting = Utility.ToEnum(el.Attribute((XName)"AdvancedSetting")?.Value, DefAdvancedSetting);
            if (child)
            {
                // Phases are replaced only when child elements are requested; otherwise the
                // existing phases stay as they are.
                Phases.Clear();
                foreach (df0046_Phase i in el.Elements((XName)"Phase")
                    .Select(x => df0046_Phase.Create(Owner_, x))
                    .Where(x => x != null))
                {
                    // Indexer assignment lets a later Phase element with the same ID replace an
                    // earlier one, elements that Create rejects are skipped, and IDs are not
                    // checked against MaxPhaseCount here.
                    Phases[i.ID] = i;
                }
                OnPropertyChanged("Phases");
            }
            return true;
        }
    }
}
