/*
 * Holds, for one failure pattern and one VX unit, the set of failed RM numbers, and converts it
 * between an 8-byte binary payload, XML elements and a text summary. The frame is addressed by two
 * IDs packed into one key. FrameCooperation stores the frame in the RMUnitFailure slot for its
 * unit on the matching df004D_FailurePattern. Create runs Deserialize or FromXml on a new
 * instance. ValidateNG checks both IDs, and ValidateFixed drops RM numbers at or above
 * DataConst.MaxRm when its result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DataClass.vxd
{
    public class df0051_RMUnitFailure : DataFrame
    {
        /// <summary>
        /// Failed RM numbers. Duplicates collapse, and every output form lists them in ascending
        /// order.
        /// </summary>
        public HashSet<byte> RM { get; protected set; } = new HashSet<byte>();

        protected df0051_RMUnitFailure(SettingsBase owner) : base(owner)
        {
        }

        public df0051_RMUnitFailure(SettingsBase owner, ushort patternId, ushort unitId, bool init = false) : base(owner)
        {
            this.PatternID = patternId;
            this.UnitID = unitId;

            if(init)
            {
                this.Initialize();
            }
        }

        #region Property and Index

        public VxdTag Tag { get { return VxdTag.t0051_RMUnitFailure; } }

        public ushort PatternID { get; private set; }

        public ushort UnitID { get; private set; }

        /// <summary>
        /// Reads or sets one RM number. Numbers at or above DataConst.MaxRm read as false, and
        /// writes to them are ignored without a change event.
        /// </summary>
        public bool this[byte id]
        {
            get
            {
                return id < DataClass.DataConst.MaxRm && this.RM.Contains(id);
            }
            set
            {
                if(id < DataClass.DataConst.MaxRm)
                {
                    if(value) { this.RM.Add(id); }
                    else { this.RM.Remove(id); }

                    this.OnPropertyChanged("RM");
                }
            }
        }

        #endregion

        #region Method

        #region Public

        public static df0051_RMUnitFailure Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            df0051_RMUnitFailure frame = new df0051_RMUnitFailure(owner);
            if(!frame.Deserialize(tag, p)) { return null; }

            return frame;
        }

        public static df0051_RMUnitFailure Create(SettingsBase owner, XElement[] elements)
        {
            df0051_RMUnitFailure frame = new df0051_RMUnitFailure(owner);
            if(!frame.FromXml(true, elements)) { return null; }

            return frame;
        }

        /// <summary>
        /// The pattern ID goes in the high 16 bits and the unit ID in the low 16, so each pair
        /// gives a distinct key. For example, pattern 3 with unit 7 gives 0x00030007, which is
        /// 196615.
        /// </summary>
        public static uint GetKey(ushort patternId, ushort unitId)
        {
            return ((uint)patternId << 16 | unitId);
        }

        #endregion

        #region Override

        public override ushort FrameId { get { return (ushort)this.Tag; } }

        /// <summary>
        /// Eight RM slots per frame. MinPayloadSize is not overridden in this class, so the length
        /// check in Deserialize uses the inherited value.
        /// </summary>
        public override ushort PayloadSize { get { return 8; } }

        public override bool IsValid { get { return (this.RM.Count > 0); } }

        public override uint Key { get { return df0051_RMUnitFailure.GetKey(this.PatternID, this.UnitID); } }

        public override void Initialize()
        {
            base.Initialize();

            this.RM.Clear();

            this.OnPropertyChanged("RM");
        }

        public override string ToKeyString()
        {
            return "Tag=" + this.Tag + ", PatternID=" + this.PatternID + ", UnitID=" + this.UnitID;
        }

        /// <summary>
        /// Each number is followed by a comma after the "RM=" seed. For example, {4, 1} gives
        /// "RM=1,4,", and an empty set gives "RM=".
        /// </summary>
        public override string ToAttrString()
        {
            /// RM
            return this.RM.OrderBy(x => x).Select(x => x.ToString()).Aggregate("RM=", (x, y) => x + y + ",");
        }

        public override bool Copy(DataFrame src, bool init)
        {
            // When the base copy returns true, the method returns without replacing RM. The set is
            // copied only when the base returns false and the source is a df0051_RMUnitFailure.
            if(base.Copy(src, init)) { return true; }

            df0051_RMUnitFailure frame = src as df0051_RMUnitFailure;
            if(frame == null) { return false; }

            /// RM
            {
                this.RM.Clear();

                foreach(var item in frame.RM)
                {
                    this.RM.Add(item);
                }

                this.OnPropertyChanged("RM");
            }

            return true;
        }

        public override byte[] Serialize(AdditionalInfo p)
        {
            // Both IDs go into the frame that MakeFrame builds, and the RM payload starts at index
            // 12.
            byte[] buf = DataFrame.MakeFrame(this.FrameId, this.PayloadSize, this.PatternID, this.UnitID);

            int offset = 12;

            // Up to 8 numbers are written, lowest first, and extra ones are dropped. Free slots
            // get 255; for example, RM = {9, 3, 6} writes 3, 6, 9 and then five bytes of 255.
            var first = this.RM.OrderBy(x => x).Take(8).ToArray();
            foreach(var item in first)
            {
                buf[offset++] = item;
            }
            offset = DFHelper.FillValue(buf, offset, 255, 8 - first.Length);

            return buf;
        }

        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            if(tag.Payload.Length < this.MinPayloadSize) { throw new DataClassException(DMECode.PayloadLength); }

            /// PatternID
            this.PatternID = tag.Signature1;

            /// UnitID
            this.UnitID = tag.Signature2;

            // Signature1 and Signature2 carry PatternID and UnitID, the same pair that Serialize
            // passes to MakeFrame.
            byte[] pl = tag.Payload;
            int offset = 0;

            /// RM
            for(int i = 0; i < 8; i++)
            {
                // The loop always reads 8 slots from index 0. Slots equal to DataConst.NoItem are
                // skipped, and other values enter the set with no range check.
                byte item = pl[offset++];
                if(item != (byte)DataClass.DataConst.NoItem)
                {
                    this.RM.Add(item);
                }
            }

            return true;
        }

        public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if(!base.FrameCooperation(frames)) { return false; }

            // Links this frame under its unit ID in the pattern found by PatternID. When no
            // pattern is found, nothing is linked and the method still returns true.
            df004D_FailurePattern pattern = frames[(ushort)VxdTag.t004D_FailurePattern]?[df004D_FailurePattern.GetKey(this.PatternID)] as df004D_FailurePattern;
            if(pattern != null)
            {
                pattern.RMUnitFailure[this.UnitID] = this;
            }

            return true;
        }

        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // The two checks are independent, so one frame can yield both a PatternID message and
            // a UnitID message.
            if(this.PatternID >= DataConst.MaxFailurePattern || frames[(ushort)VxdTag.t004D_FailurePattern]?[df004D_FailurePattern.GetKey(this.PatternID)] == null) { yield return string.Format("PatternID:[{0}]", this.PatternID); }
            // UnitID is bounded by DataConst.MaxVxUnit, the same limit df0050 applies to its unit
            // numbers.
            if(this.UnitID >= DataConst.MaxVxUnit) { yield return string.Format("UnitID:[{0}]", this.UnitID); }
        }

        public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // The removal runs only when the returned sequence is enumerated. The message lists
            // the removed numbers in ascending order, separated by commas.
            var rm = this.RM.Where(x => x >= DataConst.MaxRm).ToArray();
            if(rm.Length > 0)
            {
                foreach(var item in rm) { this.RM.Remove(item); }

                yield return "RM:[" + rm.OrderBy(x => x).Select(x => x.ToString()).Aggregate((x, y) => x + "," + y) + "]->!Remove"; ;
            }
        }

        /// <summary>
        /// Each element repeats the unit ID next to one RM number. This lets frames for several
        /// units share one FailureInput parent and still be told apart by FromXml.
        /// </summary>
        public override IEnumerable<XElement> ToXml(bool child)
        {
            foreach(var item in this.RM.OrderBy(x => x))
            {
                yield return new XElement(
                    "RMUnitFailure",
                    new XAttribute("VX-UnitID", this.UnitID),
                    new XAttribute("RM-UnitID", item)
                );
            }
        }

        public override bool FromXml(bool child, params XElement[] elements)
        {
            var element = elements.FirstOrDefault();
            // The first element must be an RMUnitFailure under FailureInput. Its grandparent's ID
            // attribute gives PatternID, and its own VX-UnitID attribute gives UnitID.
            if(element == null || element.Name != "RMUnitFailure" || element.Parent?.Name != "FailureInput") { return false; }

            /// PatternID
            this.PatternID = ushort.Parse(element.Parent.Parent.Attribute("ID").Value);

            /// UnitID
            var unitid = element.Attribute("VX-UnitID").Value;
            this.UnitID = ushort.Parse(unitid);

            /// RM
            this.RM.Clear();

            // Siblings are matched on the exact VX-UnitID text, not its numeric value, so "7" and
            // "07" count as different units. Elements without the attribute give null through the
            // null-conditional and are left out.
            var values = elements.Where(x => x.Parent == element.Parent && x.Name == "RMUnitFailure" && x.Attribute("VX-UnitID")?.Value == unitid);
            foreach(var item in values)
            {
                // A missing RM-UnitID attribute throws when .Value is read, and a value outside
                // 0-255 makes byte.Parse throw.
                this.RM.Add(byte.Parse(item.Attribute("RM-UnitID").Value));
            }

            this.OnPropertyChanged("RM");

            return true;
        }

        #endregion

        #endregion

    }
}
