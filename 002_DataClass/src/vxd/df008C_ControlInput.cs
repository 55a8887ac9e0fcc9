/*
 * Models one control input of a PM unit, keyed by the VxID/PmID/ID triple. Its only setting is a
 * name, carried as a 128-byte UTF-32 payload and as an XML attribute. Unlike the audio input it
 * has no child frame. Instances come from a frame or XML through Create, or from the public
 * constructor. FrameCooperation registers each instance in the parent df0089_VX3000PM's
 * ControlInput table, and ValidateNG reports an out-of-range ID or a missing parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ResourceServiceLib.Properties;

namespace DataClass.vxd
{
    public class df008C_ControlInput : DataFrame
    {
        #region -------- Constructor --------

        /// <summary>
        /// Deserialize writes this field directly, bypassing the notification in the Name setter.
        /// </summary>
        protected string Name_;

        /// <summary>デフォルトコンストラクタ</summary>
        protected df008C_ControlInput(SettingsBase owner) : base(owner) { }

        /// <summary>
        /// The IDs must be set before Initialize, because the default name is built from VxID and
        /// ID.
        /// </summary>
        public df008C_ControlInput(SettingsBase owner, ushort vxId, ushort pmId, ushort id, bool init = false) : base(owner)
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
        public VxdTag Tag { get { return VxdTag.t008C_ControlInput; } } //32bit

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

        /// <summary>CIN割当可能番号</summary>
        public ushort CinID { get { return ToCinID(ID); } }

        #region -------- Utility --------

        public static string GetDefName(ushort vxId, ushort id)
        {
            // For vxId 2 and id 4, the numbers placed after the two resource labels are "2" and
            // "5", because the input number is shown one-based.
            return $"{Resources.UiName_VX}{vxId}-{Resources.UiName_PM_CIN} {1 + id}";
        }

        public static ushort FromCinID(ushort id)
        {
            // This is the inverse of ToCinID: a CIN number from BeginPmCin up to, but not
            // including, BeginPmCin + MaxPmCin maps to a zero-based ID. Any other number returns
            // ushort.MaxValue.
            return (id < DataConst.BeginPmCin || id >= DataConst.BeginPmCin + DataConst.MaxPmCin) ? ushort.MaxValue : (ushort)(id - DataConst.BeginPmCin);
        }

        public static ushort ToCinID(ushort id) { return (ushort)(DataConst.BeginPmCin + id); }

        #endregion

        #region -------- Implementation --------

        /// <summary>Createメソッド(byte配列からの生成用)</summary>
        public static df008C_ControlInput Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            var obj = new df008C_ControlInput(owner);
            // Deserialize returns true or throws on a short payload, so this yields the object or
            // an exception, not null.
            if (!obj.Deserialize(tag, p))
                return null;
            return obj;
        }

        /// <summary>Createメソッド(XMLからの生成用)</summary>
        public static df008C_ControlInput Create(SettingsBase owner, XElement element)
        {
            var obj = new df008C_ControlInput(owner);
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

        /// <summary>初期化処理</summary>
        public override void Initialize()
        {
            base.Initialize();

            Name = DefName;
        }

        public override string ToKeyString() { return $"Tag={Tag}, VxID={VxID}, PmID={PmID}, ID={ID}"; }

        public override string ToAttrString() { return $"Name={Name}"; }

        /// <summary>情報のコピー</summary>
        public override bool Copy(DataFrame src, bool init)
        {
            // When base.Copy reports true, the method returns without copying the name.
            if (base.Copy(src, init))
                return true;

            var obj = src as df008C_ControlInput;
            if (obj == null)
                return false;

            Name = obj.Name;

            return true;
        }
        #endregion

        #region -------- Serialize/Deserialize --------

        public override byte[] Serialize(AdditionalInfo p)
        {
            var sendData = MakeFrame(FrameId, PayloadSize, VxID, PmID, ID);

            var offset = 12;

            // The name fills the 128-byte UTF-32 field that starts at offset 12, room for 32
            // four-byte characters, matching PayloadSize and Deserialize.
            offset = DFHelper.CopyString(sendData, offset, Name, Encoding.UTF32, 128);

            return sendData;
        }

        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            if (tag.Payload.Length < MinPayloadSize)
                throw new DataClassException(DMECode.PayloadLength);

            // The tag signatures carry the key triple in the order Serialize passed it to
            // MakeFrame.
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

            // With no matching PM, or no PM tag bucket, the input is left unregistered.
            if (frames[(ushort)VxdTag.t0089_VX3000PM]?[df0089_VX3000PM.GetKey(VxID, PmID)] is df0089_VX3000PM pm)
                pm.ControlInput[ID] = this;

            return true;
        }

        /// <summary>NG情報検証</summary>
        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // An out-of-range ID is reported alone; the parent lookup runs only for a valid ID.
            if (ID >= DataConst.MaxPmCin)
                yield return $"ID:[{ID}]";
            else if (frames[(ushort)VxdTag.t0089_VX3000PM]?[df0089_VX3000PM.GetKey(VxID, PmID)] == null)
                yield return $"No parent.";
            yield break;
        }

        /// <summary>XML変換処理</summary>
        public override IEnumerable<XElement> ToXml(bool child)
        {
            // The child flag has no effect here, because a control input has no child element.
            yield return new XElement("ControlInput",
                new XAttribute("ID", ID),
                new XAttribute("Name", Name)
                );
        }
        /// <summary>XML変換処理</summary>
        public override bool FromXml(bool child, params XElement[] elements)
        {
            var element = elements.FirstOrDefault();
            // The element must be a ControlInput directly under a VX-3000PM element, or the method
            // returns false and Create returns null.
            if (element == null || element.Name != "ControlInput" || element.Parent?.Name != "VX-3000PM")
                return false;

            // VxID and PmID are read from the grandparent and parent elements. A missing ID
            // attribute or non-numeric text throws rather than returning false.
            VxID = ushort.Parse(element.Parent.Parent.Attribute("ID").Value);
            PmID = ushort.Parse(element.Parent.Attribute("ID").Value);
            ID = ushort.Parse(element.Attribute("ID").Value);

            // A missing Name attribute falls back to the default name built from the IDs just
            // parsed.
            Name = element.Attribute("Name")?.Value ?? DefName;

            return true;
        }
        #endregion
    }
}
