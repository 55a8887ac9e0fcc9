/*
 * Holds, for one failure pattern and one VX unit, the set of failed amp channels, and converts it
 * between an 8-byte binary payload, XML elements and a text summary. Its key packs the pattern ID
 * and the unit ID together. FrameCooperation places the frame in the AmpFailure slot for its unit
 * on the matching df004D_FailurePattern. Create runs Deserialize or FromXml on a fresh instance
 * and returns null on a false result. ValidateFixed drops channels at or above DataConst.MaxAmp,
 * but only while its result is being enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DataClass.vxd
{
    public class df0052_AmpFailure : DataFrame
    {
        /// <summary>
        /// Failed amp channel numbers. The set keeps no duplicates, and the channels are emitted in
        /// ascending order.
        /// </summary>
        public HashSet<byte> Amp { get; protected set; } = new HashSet<byte>();

        protected df0052_AmpFailure(SettingsBase owner) : base(owner)
        {
        }

        public df0052_AmpFailure(SettingsBase owner, ushort patternId, ushort unitId, bool init = false) : base(owner)
        {
            this.PatternID = patternId;
            this.UnitID = unitId;

            if(init)
            {
                this.Initialize();
            }
        }

        #region Property and Index

        public VxdTag Tag { get { return VxdTag.t0052_AmpFailure; } }

        public ushort PatternID { get; private set; }

        public ushort UnitID { get; private set; }

        /// <summary>
        /// Reads or sets one channel. Channels at or above DataConst.MaxAmp always read false, and
        /// assigning them does nothing, with no change event.
        /// </summary>
        public bool this[byte id]
        {
            get
            {
                return id < DataClass.DataConst.MaxAmp && this.Amp.Contains(id);
            }
            set
            {
                if(id < DataClass.DataConst.MaxAmp)
                {
                    if(value) { this.Amp.Add(id); }
                    else { this.Amp.Remove(id); }

                    this.OnPropertyChanged("Amp");
                }
            }
        }

        #endregion

        #region Method

        #region Public

        public static df0052_AmpFailure Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            df0052_AmpFailure frame = new df0052_AmpFailure(owner);
            if(!frame.Deserialize(tag, p)) { return null; }

            return frame;
        }

        public static df0052_AmpFailure Create(SettingsBase owner, XElement[] elements)
        {
            df0052_AmpFailure frame = new df0052_AmpFailure(owner);
            if(!frame.FromXml(true, elements)) { return null; }

            return frame;
        }

        /// <summary>
        /// The pattern ID fills the upper 16 bits and the unit ID the lower 16. For example,
        /// pattern 2 with unit 5 gives 0x00020005, which is 131077.
        /// </summary>
        public static uint GetKey(ushort patternId, ushort unitId)
        {
            return ((uint)patternId << 16 | unitId);
        }

        #endregion

        #region Override

        public override ushort FrameId { get { return (ushort)this.Tag; } }

        /// <summary>
        /// Eight channel slots per frame. The inherited MinPayloadSize drives the length check in
        /// Deserialize.
        /// </summary>
        public override ushort PayloadSize { get { return 8; } }

        /// <summary>
        /// An empty channel set marks the frame as not valid.
        /// </summary>
        public override bool IsValid { get { return (this.Amp.Count > 0); } }

        public override uint Key { get { return df0052_AmpFailure.GetKey(this.PatternID, this.UnitID); } }

        public override void Initialize()
        {
            base.Initialize();

            this.Amp.Clear();

            this.OnPropertyChanged("Amp");
        }

        public override string ToKeyString()
        {
            return "Tag=" + this.Tag + ", PatternID=" + this.PatternID + ", UnitID=" + this.UnitID;
        }

        /// <summary>
        /// For example, channels {3, 0} give "Amp=0,3,", with a trailing comma after every entry;
        /// an empty set gives "Amp=".
        /// </summary>
        public override string ToAttrString()
        {
            /// Amp
            return this.Amp.OrderBy(x => x).Select(x => x.ToString()).Aggregate("Amp=", (x, y) => x + y + ",");
        }

        public override bool Copy(DataFrame src, bool init)
        {
            // A true base result returns immediately and leaves Amp as it was. Otherwise the
            // source must be a df0052_AmpFailure, or the method returns false.
            if(base.Copy(src, init)) { return true; }

            df0052_AmpFailure frame = src as df0052_AmpFailure;
            if(frame == null) { return false; }

            /// Amp
            {
                // Clearing first makes the copy replace the set instead of merging into it.
                this.Amp.Clear();

                foreach(var item in frame.Amp)
                {
                    this.Amp.Add(item);
                }

                this.OnPropertyChanged("Amp");
            }

            return true;
        }

        public override byte[] Serialize(AdditionalInfo p)
        {
            // MakeFrame receives both IDs, and channel bytes are written starting at index 12.
            byte[] buf = DataFrame.MakeFrame(this.FrameId, this.PayloadSize, this.PatternID, this.UnitID);

            int offset = 12;

            // Up to 8 channels are written, smallest first; any beyond eight are not serialized.
            // For example, Amp = {1, 4} writes 1, 4 and then six bytes of 255.
            var first = this.Amp.OrderBy(x => x).Take(8).ToArray();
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

            // The IDs come from the tag's two signatures, in the order Serialize gives them to
            // MakeFrame.
            byte[] pl = tag.Payload;
            int offset = 0;

            /// Amp
            for(int i = 0; i < 8; i++)
            {
                // Exactly 8 payload bytes are read from index 0. NoItem bytes are skipped, and any
                // other byte becomes a channel without a bounds check.
                byte item = pl[offset++];
                if(item != (byte)DataClass.DataConst.NoItem)
                {
                    this.Amp.Add(item);
                }
            }

            return true;
        }

        public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if(!base.FrameCooperation(frames)) { return false; }

            // Finds the pattern keyed by PatternID and registers this frame under UnitID in its
            // AmpFailure. A missing pattern is tolerated and still returns true.
            df004D_FailurePattern pattern = frames[(ushort)VxdTag.t004D_FailurePattern]?[df004D_FailurePattern.GetKey(this.PatternID)] as df004D_FailurePattern;
            if(pattern != null)
            {
                pattern.AmpFailure[this.UnitID] = this;
            }

            return true;
        }

        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // Yields a message when PatternID exceeds DataConst.MaxFailurePattern's range or has
            // no pattern frame.
            if(this.PatternID >= DataConst.MaxFailurePattern || frames[(ushort)VxdTag.t004D_FailurePattern]?[df004D_FailurePattern.GetKey(this.PatternID)] == null) { yield return string.Format("PatternID:[{0}]", this.PatternID); }
            // Checked separately, so a frame can produce two messages.
            if(this.UnitID >= DataConst.MaxVxUnit) { yield return string.Format("UnitID:[{0}]", this.UnitID); }
        }

        public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // Out-of-range channels are removed only as the caller enumerates this sequence. The
            // single message lists them in ascending order inside "Amp:[...]->!Remove".
            var rm = this.Amp.Where(x => x >= DataConst.MaxAmp).ToArray();
            if(rm.Length > 0)
            {
                foreach(var item in rm) { this.Amp.Remove(item); }

                yield return "Amp:[" + rm.OrderBy(x => x).Select(x => x.ToString()).Aggregate((x, y) => x + "," + y) + "]->!Remove"; ;
            }
        }

        /// <summary>
        /// One element per channel, each carrying the unit ID so that FromXml can pick out one
        /// unit's channels from a shared FailureInput block.
        /// </summary>
        public override IEnumerable<XElement> ToXml(bool child)
        {
            foreach(var item in this.Amp.OrderBy(x => x))
            {
                yield return new XElement(
                    "AmpFailure",
                    new XAttribute("VX-UnitID", this.UnitID),
                    new XAttribute("AmpChannel", item)
                );
            }
        }

        public override bool FromXml(bool child, params XElement[] elements)
        {
            var element = elements.FirstOrDefault();
            // Returns false unless the first element is an AmpFailure whose parent is
            // FailureInput. PatternID is then taken from the grandparent's ID attribute.
            if(element == null || element.Name != "AmpFailure" || element.Parent?.Name != "FailureInput") { return false; }

            /// PatternID
            this.PatternID = ushort.Parse(element.Parent.Parent.Attribute("ID").Value);

            /// UnitID
            var unitid = element.Attribute("VX-UnitID").Value;
            this.UnitID = ushort.Parse(unitid);

            /// Amp
            this.Amp.Clear();

            // Elements are kept only if they share the parent and have the same VX-UnitID string,
            // compared as text, so "3" and "003" are different units.
            var values = elements.Where(x => x.Parent == element.Parent && x.Name == "AmpFailure" && x.Attribute("VX-UnitID")?.Value == unitid);
            foreach(var item in values)
            {
                // A missing AmpChannel attribute throws at .Value, and a value outside 0-255 makes
                // byte.Parse throw.
                this.Amp.Add(byte.Parse(item.Attribute("AmpChannel").Value));
            }

            this.OnPropertyChanged("Amp");

            return true;
        }

        #endregion

        #endregion

    }
}
