/*
 * Models one analog audio input of a PM unit under a VX device, identified by the VxID/PmID/ID
 * triple that also forms its dictionary key. It owns an optional df008B_AnalogInput child that
 * holds the input's settings, while its own payload is only the name. It is built from a binary
 * frame through Create/Deserialize, from XML through Create/FromXml, or fresh through the public
 * constructor with init. FrameCooperation then registers it in its parent df0089_VX3000PM's
 * AudioInput table. Frames, ToXml and Copy carry the child along, so the pair is saved and copied
 * as one unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ResourceServiceLib.Properties;

namespace DataClass.vxd
{
    public class df008A_AudioInputForPM : DataFrame
    {
        #region -------- Constructor --------

        /// <summary>
        /// Deserialize writes this field directly, so a name read from a frame raises no
        /// property-changed notification.
        /// </summary>
        protected string Name_;

        /// <summary>デフォルトコンストラクタ</summary>
        protected df008A_AudioInputForPM(SettingsBase owner) : base(owner) { }

        /// <summary>
        /// Initialize must run after the IDs are set, because DefName and the child's key come from
        /// them; without init, Name stays null and no child exists.
        /// </summary>
        public df008A_AudioInputForPM(SettingsBase owner, ushort vxId, ushort pmId, ushort id, bool init = false) : base(owner)
        {
            VxID = vxId;
            PmID = pmId;
            ID = id;

            if (init)
                Initialize();
        }

        #endregion

        #region -------- Property --------

        /// <summary>デフォルト名称</summary>
        public string DefName { get { return GetDefName(VxID, ID); } }

        /// <summary>Dataframe's tag</summary>
        public VxdTag Tag { get { return VxdTag.t008A_AudioInputForPM; } } //32bit

        /// <summary>VxID</summary>
        public ushort VxID { get; private set; }
        /// <summary>PmID</summary>
        public ushort PmID { get; private set; }
        /// <summary>ID</summary>
        public ushort ID { get; private set; }
        /// <summary>名称</summary>
        public string Name
        {
            get { return Name_; }
            set
            {
                if (value != Name_)
                {
                    Name_ = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion

        /// <summary>子要素：AnalogInput(オンデマンド生成)</summary>
        public df008B_AnalogInput AnalogInput { get; internal set; }
        /// <summary>AIN割当可能番号</summary>
        public ushort AinID { get { return ToAinID(ID); } }
        /// <summary>AIN結線されたか</summary>
        public bool IsBinded { get { return AnalogInput?.IsBinded ?? false; } }
        /// <summary>アナログ間ミックス("0":未使用、"1":使用)。フレームにもXMLにも無く、設定されない限りnull</summary>
        public string AngalToAngalMix { get; set; }

        /// <summary>子要素：AnalogInput(オンデマンド生成)</summary>
        public df008B_AnalogInput aAnalogInput()
        {
            // Creates the child with init true, so the first call yields a child holding default
            // settings; later calls return the same instance.
            if (AnalogInput == null)
                AnalogInput = new df008B_AnalogInput(Owner_, VxID, PmID, ID, true);
            return AnalogInput;
        }

        #region -------- Utility --------

        public static string GetDefName(ushort vxId, ushort id)
        {
            // For vxId 1 and id 0, the numbers placed after the two resource labels are "1" and
            // "1", because the input number is shown one-based.
            return $"{Resources.UiName_VX}{vxId}-{Resources.UiName_PM_Analog} {1 + id}";
        }

        /// <summary>
        /// This is the inverse of ToAinID: an AIN number in the half-open range BeginPmAin to
        /// BeginPmAin + MaxPmAin maps to a zero-based ID, so BeginPmAin + 2 gives 2. Any number
        /// outside that range returns ushort.MaxValue.
        /// </summary>
        public static ushort FromAinID(ushort ainid)
        {
            return (ainid < DataConst.BeginPmAin || ainid >= DataConst.BeginPmAin + DataConst.MaxPmAin) ? ushort.MaxValue : (ushort)(ainid - DataConst.BeginPmAin);
        }

        public static ushort ToAinID(ushort id) { return (ushort)(DataConst.BeginPmAin + id); }

        #endregion

        #region -------- Implementation --------

        /// <summary>Createメソッド(byte配列からの生成用)</summary>
        public static df008A_AudioInputForPM Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            var obj = new df008A_AudioInputForPM(owner);
            // Deserialize here either returns true or throws DataClassException on a short
            // payload, so this path gives the object or propagates the exception.
            if (!obj.Deserialize(tag, p))
                return null;
            return obj;
        }

        /// <summary>Createメソッド(XMLからの生成用)</summary>
        public static df008A_AudioInputForPM Create(SettingsBase owner, XElement element)
        {
            var obj = new df008A_AudioInputForPM(owner);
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
        public override ushort PayloadSize { get { return 128; } }

        /// <summary>自身を含む子DataFrameの列挙子</summary>
        public override IEnumerable<DataFrame> Frames
        {
            get
            {
                var frames = base.Frames;
                // The child's frames follow this frame's own, so the parent comes before the child
                // in the sequence.
                if (AnalogInput != null)
                    frames = frames.Concat(AnalogInput.Frames);
                return frames;
            }
        }

        /// <summary>初期化処理</summary>
        public override void Initialize()
        {
            base.Initialize();

            Name = DefName;

            // Going through aAnalogInput gives an instance without a child a default child as
            // well.
            aAnalogInput().Initialize();
        }

        public override string ToKeyString() { return $"Tag={Tag}, VxID={VxID}, PmID={PmID}, ID={ID}"; }

        public override string ToAttrString() { return $"Name={Name}"; }

        /// <summary>情報のコピー</summary>
        public override bool Copy(DataFrame src, bool init)
        {
            // When base.Copy reports true, the method returns at once and copies neither the name
            // nor the child.
            if (base.Copy(src, init))
                return true;

            var obj = src as df008A_AudioInputForPM;
            if (obj == null)
                return false;

            Name = obj.Name;

            // Creates this side's child first if it is missing, so a successful copy always leaves
            // this object with a child.
            aAnalogInput().Copy(obj.AnalogInput, true);

            return true;
        }
        #endregion

        #region -------- Serialize/Deserialize --------

        public override byte[] Serialize(AdditionalInfo p)
        {
            var sendData = MakeFrame(FrameId, PayloadSize, VxID, PmID, ID);

            var offset = 12;

            // Payload starts at offset 12 of the frame. The name fills a 128-byte UTF-32 field,
            // room for 32 four-byte characters, and must match the 128 used in Deserialize and
            // PayloadSize.
            offset = DFHelper.CopyString(sendData, offset, Name, Encoding.UTF32, 128);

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

            Name_ = DFHelper.GetString(payload, ref offset, 128, Encoding.UTF32);

            return true;
        }

        public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if (!base.FrameCooperation(frames))
                return false;

            // If the PM tag bucket is absent, the null-conditional makes the pattern fail and no
            // link is made.
            if (frames[(ushort)VxdTag.t0089_VX3000PM]?[df0089_VX3000PM.GetKey(VxID, PmID)] is df0089_VX3000PM pm)
                pm.AudioInput[ID] = this;

            return true;
        }

        /// <summary>NG情報検証</summary>
        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // Reports at most one problem; the parent check runs only when the ID is in range.
            if (ID >= DataConst.MaxPmAin)
                yield return $"ID:[{ID}]";
            else if (frames[(ushort)VxdTag.t0089_VX3000PM]?[df0089_VX3000PM.GetKey(VxID, PmID)] == null)
                yield return $"No parent.";
            yield break;
        }

        /// <summary>XML変換処理</summary>
        public override IEnumerable<XElement> ToXml(bool child)
        {
            var element = new XElement("AudioInputForPM",
                new XAttribute("ID", ID),
                new XAttribute("Name", Name)
                );

            // 子要素の出力が求められた場合
            if (child)
            {
                // 子要素が保存対象の場合
                if (AnalogInput?.IsSave ?? false)
                    // 子要素登録
                    element.Add(AnalogInput.ToXml(child));
            }
            yield return element;
        }
        /// <summary>XML変換処理</summary>
        public override bool FromXml(bool child, params XElement[] elements)
        {
            var element = elements.FirstOrDefault();
            if (element == null || element.Name != "AudioInputForPM" || element.Parent?.Name != "VX-3000PM")
                return false;

            // VxID comes from the grandparent element and PmID from the parent element. A missing
            // ID attribute or non-numeric text throws instead of returning false.
            VxID = ushort.Parse(element.Parent.Parent.Attribute("ID").Value);
            PmID = ushort.Parse(element.Parent.Attribute("ID").Value);
            ID = ushort.Parse(element.Attribute("ID").Value);

            Name = element.Attribute("Name")?.Value ?? DefName;

            if (child)
            {
                // 子要素の登録
                AnalogInput = df008B_AnalogInput.Create(Owner_, element.Element("AnalogInput"));
                OnPropertyChanged("AnalogInput");
            }
            return true;
        }
        #endregion
    }
}
