/*
 * Holds, for one failure pattern and one VX unit, a 16-bit mask of failed zones. It converts the
 * mask between a 2-byte payload, an XML element that stores the mask as a binary string, and a
 * text summary. The indexer reads and writes single bits through the Zone property, which raises a
 * change event only when the mask actually changes. Create runs Deserialize or FromXml on a new
 * instance, and FrameCooperation stores the frame in the ZoneFailure slot for its unit on the
 * matching df004D_FailurePattern.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DataClass.vxd
{
    public class df0053_ZoneFailure : DataFrame
    {
        /// <summary>
        /// The empty mask. Initialize resets Zone to it, and IsValid is false while Zone equals it.
        /// </summary>
        public static readonly ushort DefZone = 0;

        /// <summary>
        /// Backing field for Zone. Deserialize writes it directly, so loading from binary raises no
        /// change event.
        /// </summary>
        protected ushort Zone_;

        protected df0053_ZoneFailure(SettingsBase owner) : base(owner)
        {
        }

        public df0053_ZoneFailure(SettingsBase owner, ushort patternId, ushort unitId, bool init = false) : base(owner)
        {
            this.PatternID = patternId;
            this.UnitID = unitId;

            if(init)
            {
                this.Initialize();
            }
        }

        #region Property and Index

        public VxdTag Tag { get { return VxdTag.t0053_ZoneFailure; } }

        public ushort PatternID { get; private set; }

        public ushort UnitID { get; private set; }

        public ushort Zone
        {
            get
            {
                return this.Zone_;
            }
            set
            {
                if(value != this.Zone_)
                {
                    this.Zone_ = value;
                    this.OnPropertyChanged("Zone");
                }
            }
        }

        public bool this[byte id]
        {
            get
            {
                // Bit id of the mask stands for zone id. For example, Zone = 5 (binary 101) reads
                // true for ids 0 and 2, and ids at or above DataConst.MaxZone read false.
                return id < DataClass.DataConst.MaxZone && (this.Zone >> id & 1) != 0;
            }
            set
            {
                if(id < DataClass.DataConst.MaxZone)
                {
                    // Clears the bit, then sets it again when value is true. For example, Zone = 5
                    // with [1] = true gives 7, and a following [0] = false gives 6; out-of-range
                    // ids leave the mask unchanged.
                    int flag = 1 << id;
                    this.Zone = (ushort)((this.Zone & ~flag) | (value ? flag : 0));
                }
            }
        }

        #endregion

        #region Method

        #region Public

        public static df0053_ZoneFailure Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            df0053_ZoneFailure frame = new df0053_ZoneFailure(owner);
            if(!frame.Deserialize(tag, p)) { return null; }

            return frame;
        }

        public static df0053_ZoneFailure Create(SettingsBase owner, XElement[] elements)
        {
            df0053_ZoneFailure frame = new df0053_ZoneFailure(owner);
            if(!frame.FromXml(true, elements)) { return null; }

            return frame;
        }

        /// <summary>
        /// PatternID fills the high 16 bits and UnitID the low 16; for example, pattern 1 with unit
        /// 4 gives 0x00010004.
        /// </summary>
        public static uint GetKey(ushort patternId, ushort unitId)
        {
            return ((uint)patternId << 16 | unitId);
        }

        #endregion

        #region Override

        public override ushort FrameId { get { return (ushort)this.Tag; } }

        public override ushort PayloadSize { get { return 2; } }

        /// <summary>
        /// Any set bit makes the frame valid.
        /// </summary>
        public override bool IsValid { get { return (this.Zone != df0053_ZoneFailure.DefZone); } }

        public override uint Key { get { return df0053_ZoneFailure.GetKey(this.PatternID, this.UnitID); } }

        public override void Initialize()
        {
            base.Initialize();

            this.Zone = df0053_ZoneFailure.DefZone;
        }

        public override string ToKeyString()
        {
            return "Tag=" + this.Tag + ", PatternID=" + this.PatternID + ", UnitID=" + this.UnitID;
        }

        /// <summary>
        /// The mask as binary digits, left-padded with zeros to DataConst.MaxZone characters; for
        /// example, Zone 5 gives "101" preceded by zeros.
        /// </summary>
        public override string ToAttrString()
        {
            /// Zone
            return "Zone=" + System.Convert.ToString(this.Zone, 2).PadLeft(DataConst.MaxZone, '0');
        }

        public override bool Copy(DataFrame src, bool init)
        {
            // When the base copy returns true, the method returns early and the mask is not
            // copied. Copying through the Zone property raises a change event only if the value
            // differs.
            if(base.Copy(src, init)) { return true; }

            df0053_ZoneFailure frame = src as df0053_ZoneFailure;
            if(frame == null) { return false; }

            /// Zone
            this.Zone = frame.Zone;

            return true;
        }

        public override byte[] Serialize(AdditionalInfo p)
        {
            byte[] buf = DataFrame.MakeFrame(this.FrameId, this.PayloadSize, this.PatternID, this.UnitID);
            
            int offset = 12;

            /// Zone
            {
                // Writes the 2-byte mask at payload index 12 through DFHelper.SetValue.
                offset = DFHelper.SetValue(buf, offset, this.Zone, 2);
            }

            return buf;
        }

        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            // The check uses the inherited MinPayloadSize. The read below needs two bytes at index
            // 0.
            if(tag.Payload.Length < this.MinPayloadSize) { throw new DataClassException(DMECode.PayloadLength); }

            /// PatternID
            this.PatternID = tag.Signature1;

            /// UnitID
            this.UnitID = tag.Signature2;

            // BitConverter reads in the machine's byte order, which is little-endian on common
            // .NET platforms.
            byte[] pl = tag.Payload;
            int offset = 0;

            /// Zone
            this.Zone_ = System.BitConverter.ToUInt16(pl, offset);
            offset += 2;

            return true;
        }

        public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if(!base.FrameCooperation(frames)) { return false; }

            // Registers this frame under UnitID in the ZoneFailure of the pattern found by
            // PatternID. A missing pattern is skipped and the method still returns true.
            df004D_FailurePattern pattern = frames[(ushort)VxdTag.t004D_FailurePattern]?[df004D_FailurePattern.GetKey(this.PatternID)] as df004D_FailurePattern;
            if(pattern != null)
            {
                pattern.ZoneFailure[this.UnitID] = this;
            }

            return true;
        }

        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // The PatternID and UnitID checks are separate, so both messages can appear for one
            // frame.
            if(this.PatternID >= DataConst.MaxFailurePattern || frames[(ushort)VxdTag.t004D_FailurePattern]?[df004D_FailurePattern.GetKey(this.PatternID)] == null) { yield return string.Format("PatternID:[{0}]", this.PatternID); }
            if(this.UnitID >= DataConst.MaxVxUnit) { yield return string.Format("UnitID:[{0}]", this.UnitID); }
        }

        public override IEnumerable<XElement> ToXml(bool child)
        {
            // Unlike the set-based failure frames, one element carries the whole mask, written as
            // the same padded binary string that ToAttrString uses.
            yield return new XElement(
                "ZoneFailure",
                new XAttribute("VX-UnitID", this.UnitID),
                new XAttribute("Zone", System.Convert.ToString(this.Zone, 2).PadLeft(DataConst.MaxZone, '0'))
            );
        }

        public override bool FromXml(bool child, params XElement[] elements)
        {
            var element = elements.FirstOrDefault();
            // Only the first element is read, and it must be a ZoneFailure under FailureInput. Its
            // grandparent supplies PatternID.
            if(element == null || element.Name != "ZoneFailure" || element.Parent?.Name != "FailureInput") { return false; }

            /// PatternID
            this.PatternID = ushort.Parse(element.Parent.Parent.Attribute("ID").Value);

            /// UnitID
            this.UnitID = ushort.Parse(element.Attribute("VX-UnitID").Value);

            /// Zone
            var zone = element.Attribute("Zone")?.Value;
            // A missing Zone attribute gives DefZone. Otherwise Convert.ToUInt16 with base 2
            // parses the digits and throws on any character other than 0 or 1, or on more than 16
            // significant bits; for example, "0000000000000101" gives 5.
            this.Zone = zone == null ? df0053_ZoneFailure.DefZone : System.Convert.ToUInt16(zone, 2);

            return true;
        }

        #endregion

        #endregion

    }
}
