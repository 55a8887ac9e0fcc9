/*
 * Represents one key belonging to a df0086_VX3000CT frame as a data frame identified by a VX ID, a
 * CT ID and a key ID, plus an editable name. Instances come from the public constructor, from a
 * binary tag through Deserialize, or from a Key XML element through FromXml. Both Create methods
 * return null when parsing reports failure. After loading, FrameCooperation registers the key in
 * the parent df0086_VX3000CT frame's EvKey at the key's ID, and ValidateNG checks the ID range and
 * that the parent exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using ResourceServiceLib;

namespace DataClass.vxd
{
    public class df0088_Key : DataFrame
    {
        public VxdTag Tag { get { return VxdTag.t0088_Key; } }

        public UInt16 VxID { get; private set; }

        public UInt16 CtID { get; private set; }
        
        /// <summary>CTコンタクトID</summary>
        public UInt16 ID { get; private set; }

        /// <summary>キー名</summary>
        public string Name { get { return Name_; } set { if(value != Name_) { Name_ = value; OnPropertyChanged("Name"); } } }
        protected string Name_;

        /// <summary>
        /// DefName is computed from the current ID on each read rather than stored.
        /// </summary>
        public string DefName { get { return GetDefName(ID); } }

        #region コンストラクタ関連
        /// <summary>
        /// Leaves VxID, CtID and ID at zero and Name null; the Create methods use it and then fill
        /// these from a tag or XML.
        /// </summary>
        protected df0088_Key(SettingsBase owner)
            : base(owner)
        {
        }

        public df0088_Key(SettingsBase owner, UInt16 vxId, UInt16 ctId, UInt16 id, bool init = false)
            : base(owner)
        {
            VxID = vxId;
            CtID = ctId;
            ID = id;

            // With init set, Initialize gives Name its default from the ID: ID 2 gives the Key
            // resource text followed by 3.
            if(init) Initialize();
        }
        #endregion

        #region 生成/解析関連
        public static string GetDefName(UInt16 id)
        {
            // Numbering shown to users is one-based, so ID 0 becomes the resource text followed by
            // 1.
            return string.Format("{0} {1}", ResourceServiceLib.Properties.Resources.UiName_CT_Key, 1 + id);
        }

        public static df0088_Key Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            var frame = new df0088_Key(owner);
            if(!frame.Deserialize(tag, p)) return null;
            return frame;
        }

        public static df0088_Key Create(SettingsBase owner, XElement element)
        {
            var frame = new df0088_Key(owner);
            if(!frame.FromXml(true, new[] { element } )) return null;
            return frame;
        }
        #endregion

        #region データフレーム ハンドラー

        /// <summary>
        /// Packs the three IDs into one lookup key, with id in the low 16 bits, ctId shifted to bit
        /// 16 and vxId to bit 24: vxId 1, ctId 2, id 3 give 0x01020003.
        /// </summary>
        public static UInt32 GetKey(UInt16 vxId, UInt16 ctId, UInt16 id)
        {
            return (UInt32)(vxId << 24 | ctId << 16 | id);
        }

        public override UInt16 FrameId { get { return (UInt16)Tag; } }
        
        public override UInt32 Key { get { return GetKey(VxID, CtID, ID); } }
        
        /// <summary>保存サイズを取得する</summary>
        public override UInt16 PayloadSize { get { return 128; } }

        public override void Initialize()
        {
            base.Initialize();

            // Name is set through the property, so a change raises PropertyChanged.
            Name = DefName;
        }

        public override string ToKeyString()
        {
            return (new StringBuilder())
                .Append("Tag=").Append(Tag)
                .Append(", VxID=").Append(VxID)
                .Append(", CtID=").Append(CtID)
                .Append(", ID=").Append(ID)
                .ToString();
        }

        public override string ToAttrString()
        {
            return new StringBuilder()
                .Append("Name=").Append(Name)
                .ToString();
        }

        public override bool Copy(DataFrame src, bool init)
        {
            // When the base copy returns true, this returns at once without copying Name;
            // otherwise the source must be a df0088_Key, or the copy fails with false.
            if(base.Copy(src, init)) return true;

            df0088_Key data = src as df0088_Key;
            if(data == null) return false;

            Name = data.Name;
            
            return true;
        }

        public override byte[] Serialize(AdditionalInfo p)
        {
            byte[] pData = MakeFrame(FrameId, PayloadSize, (ushort)VxID, (ushort)CtID, (ushort)ID );

            // The payload is written from offset 12 of the buffer MakeFrame returns, while
            // Deserialize reads it from offset 0 of tag.Payload.
            int pos = 12;

            // The name fills the whole 128-byte payload as UTF-32, four bytes per character.
            pos = DFHelper.CopyString(pData, pos, Name, Encoding.UTF32, 128);

            return pData;
        }

        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            // A payload shorter than MinPayloadSize throws instead of returning false.
            if(tag.Payload.Length < MinPayloadSize) throw new DataClassException(DMECode.PayloadLength);

            VxID = tag.Signature1;
            CtID = tag.Signature2;
            ID = tag.Signature3;

            byte[] pData = tag.Payload;

            int pos = 0;
            // Writes the backing field directly, so loading raises no PropertyChanged for Name.
            Name_ = DFHelper.GetString(pData, ref pos, 128, Encoding.UTF32);
            return true;
        }

        public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if(!base.FrameCooperation(frames)) return false;

            // The parent is found by the two-part df0086 key built from VxID and CtID; a missing
            // parent leaves the key unregistered, but the method still returns true.
            var vx = frames[df0086_VX3000CT.FrameIndex]?[df0086_VX3000CT.GetKey(VxID, CtID)] as df0086_VX3000CT;
            if(vx != null)
            {
                vx.EvKey[ID] = this;
            }

            return true;
        }

        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // At most one message is produced: an out-of-range ID is reported alone, and the
            // parent check runs only for a valid ID.
            if(ID >= DataConst.MaxCtKey)
            {
                yield return $"ID:[{ID}]";
            }
            else
            {
                if(frames[df0086_VX3000CT.FrameIndex]?[df0086_VX3000CT.GetKey(VxID, CtID)] == null) yield return "No parent.";
            }
        }

        #region XML入出力処理

        public override IEnumerable<XElement> ToXml(bool child)
        {
            // Only ID and Name are written; FromXml recovers VxID and CtID from the enclosing
            // elements.
            yield return new XElement("Key",
                    new XAttribute("ID", ID ),
                    new XAttribute("Name", Name )
                );
        }

        public override bool FromXml(bool child, params XElement[] elements)
        {
            XElement element = elements.FirstOrDefault();
            // A rejected element returns false with nothing changed, but once it is accepted, a
            // missing or non-numeric ID attribute on this element, its parent or its grandparent
            // throws.
            if(element == null || element.Name != "Key" || element.Parent?.Name != "VX-3000CT") return false;

            VxID = UInt16.Parse(element.Parent.Parent.Attribute("ID").Value);
            CtID = UInt16.Parse(element.Parent.Attribute("ID").Value);
            ID = UInt16.Parse(element.Attribute("ID").Value);
            // A missing Name attribute falls back to the default name for the parsed ID.
            Name = element.Attribute("Name")?.Value ?? DefName;

            return true;
        }
        #endregion
        #endregion
    }
}
