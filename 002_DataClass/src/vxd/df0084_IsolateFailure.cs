/*
 * Records which isolator (IM) IDs are marked failed for one VX unit within one failure pattern.
 * Instances come from a binary tag or from XML, both through Create, and are keyed by pattern and
 * unit packed into one uint. After loading, FrameCooperation attaches the instance to its
 * df004D_FailurePattern under the unit ID, and ValidateNG checks that such a pattern exists. The
 * binary form holds at most two isolator IDs, while the XML form writes one element per isolator.
 */
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DataClass.vxd
{
    public class df0084_IsolateFailure : DataFrame
    {
        /// <summary>
        /// The indexer limits writes to the range starting at BeginIm with MaxIm entries, but
        /// Deserialize and FromXml add values without that check.
        /// </summary>
        public HashSet<byte> IM { get; protected set; } = new HashSet<byte>();

        protected df0084_IsolateFailure(SettingsBase owner) : base(owner)
        { }

        public df0084_IsolateFailure(SettingsBase owner, ushort patternId, ushort unitId, bool init = false) : base(owner)
        {
            this.PatternID = patternId;
            this.UnitID = unitId;
            if (init) this.Initialize();
        }

        public VxdTag Tag { get { return VxdTag.t0084_IsolateFailure; } }

        public ushort PatternID { get; private set; }
        public ushort UnitID { get; private set; }

        public bool this[byte id]
        {
            get
            {
                // Out-of-range IDs read as false and are ignored on write, with no change
                // notification.
                if (id >= DataConst.BeginIm && id < DataConst.BeginIm + DataConst.MaxIm)
                    return this.IM.Contains(id);
                return false;
            }
            set
            {
                if (id >= DataConst.BeginIm && id < DataConst.BeginIm + DataConst.MaxIm)
                {
                    if (value)
                        this.IM.Add(id);
                    else
                        this.IM.Remove(id);

                    this.OnPropertyChanged("IM");
                }
            }
        }

        public static df0084_IsolateFailure Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            var o = new df0084_IsolateFailure(owner);
            if (!o.Deserialize(tag, p))
                return null;

            return o;
        }

        public static df0084_IsolateFailure Create(SettingsBase owner, XElement[] elements)
        {
            var o = new df0084_IsolateFailure(owner);
            if (!o.FromXml(true, elements))
                return null;

            return o;
        }

        public static uint GetKey(ushort patternId, ushort unitId)
        {
            // Pattern goes in the high 16 bits and unit in the low 16: pattern 3, unit 5 gives
            // 0x00030005, which is 196613.
            return ((uint)patternId << 16) | unitId;
        }

        public override ushort FrameId { get { return (ushort)this.Tag; } }
        public override ushort PayloadSize { get { return 2; } }
        public override bool IsValid { get { return this.IM.Count > 0; } }
        public override uint Key { get { return GetKey(this.PatternID, this.UnitID); } }

        public override void Initialize()
        {
            base.Initialize();
            this.IM.Clear();
            this.OnPropertyChanged("IM");
        }

        public override string ToKeyString()
        {
            return "Tag=" + this.Tag + ", PatternID=" + this.PatternID + ", UnitID=" + this.UnitID;
        }

        public override string ToAttrString()
        {
            // Values come out ascending with a trailing comma: IM {5, 3} gives "IM=3,5,".
            return this.IM.OrderBy(x => x).Select(x => x.ToString()).Aggregate("IM=", (x, y) => x + y + ",");
        }

        public override bool Copy(DataFrame src, bool init)
        {
            // When the base copy reports true, the set is left untouched.
            if (base.Copy(src, init))
                return true;

            var o = src as df0084_IsolateFailure;
            if (o == null)
                return false;

            this.IM.Clear();
            foreach (var v in o.IM)
                this.IM.Add(v);
            
            this.OnPropertyChanged("IM");
            return true;
        }

        public override byte[] Serialize(AdditionalInfo p)
        {
            var bytes = DataFrame.MakeFrame(this.FrameId, this.PayloadSize, this.PatternID, this.UnitID);

            // Payload bytes start at offset 12 of the frame built by MakeFrame.
            var s = 12;
            // Only the two smallest IDs fit the two-byte payload, and unused slots are filled with
            // 255. IM {9, 4, 7} writes 4, 9; IM {4} writes 4, 255.
            var im = this.IM.OrderBy(x => x).Take(2).ToArray();
            foreach (var v in im)
                bytes[s++] = v;
            s = DFHelper.FillValue(bytes, s, 255, 2 - im.Length);

            return bytes;
        }

        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            if (tag.Payload.Length < MinPayloadSize)
                throw new DataClassException(DMECode.PayloadLength);

            this.PatternID = tag.Signature1;
            this.UnitID = tag.Signature2;

            var payload = tag.Payload;
            var s = 0;
            // Reads two fixed slots and skips any equal to NoItem. The set is not cleared first,
            // so existing entries stay.
            for (var i = 0; i < 2; i++)
            {
                var im = payload[s++];
                if (im != (byte)DataConst.NoItem)
                    this.IM.Add(im);
            }

            return true;
        }

        public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if (!base.FrameCooperation(frames))
                return false;

            // If the lookup yields no df004D_FailurePattern, this frame is simply not attached and
            // the method still returns true.
            var o = frames[(ushort)VxdTag.t004D_FailurePattern]?[df004D_FailurePattern.GetKey(this.PatternID)] as df004D_FailurePattern;
            if (o != null)
                o.IsolateFailure[this.UnitID] = this;

            return true;
        }

        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // Fails when the pattern ID is out of range or when no failure pattern frame exists
            // with that key.
            if (this.PatternID >= DataConst.MaxFailurePattern || frames[(ushort)VxdTag.t004D_FailurePattern]?[df004D_FailurePattern.GetKey(this.PatternID)] == null)
                yield return string.Format("PatternID:[{0}]", this.PatternID);
            if (this.UnitID >= DataConst.MaxVxUnit)
                yield return string.Format("UnitID:[{0}]", this.UnitID);
        }

        public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // This is an iterator, so removal happens only when the caller enumerates the result.
            // It drops IDs outside the indexer's range and reports them sorted and comma-joined.
            var remove = this.IM.Where(x => x < DataConst.BeginIm || x >= DataConst.BeginIm + DataConst.MaxIm).ToArray();
            if (remove.Length > 0)
            {
                foreach (var v in remove)
                    this.IM.Remove(v);
                yield return "IM:[" + remove.OrderBy(x => x).Select(x => x.ToString()).Aggregate((x, y) => x + "," + y) + "]->!Remove";
            }
        }

        public override IEnumerable<XElement> ToXml(bool child)
        {
            // An empty set yields no elements, so a unit without isolators does not appear in the
            // XML at all.
            foreach (var v in this.IM.OrderBy(x => x))
                yield return new XElement("IsolateFailure",
                    new XAttribute("VX-UnitID", this.UnitID),
                    new XAttribute("IsolatorID", v));
        }

        public override bool FromXml(bool child, params XElement[] elements)
        {
            var e = elements.FirstOrDefault();
            // The element must sit under FailureInput, whose parent must carry an ID attribute. If
            // that attribute is missing, reading Value throws rather than returning false.
            if (e == null || e.Name != "IsolateFailure" || e.Parent?.Name != "FailureInput")
                return false;

            this.PatternID = ushort.Parse(e.Parent.Parent.Attribute("ID").Value);
            var unitid = e.Attribute("VX-UnitID").Value;
            this.UnitID = ushort.Parse(unitid);

            this.IM.Clear();
            // Every passed element sharing the first one's parent and VX-UnitID is merged into
            // this instance, and others are ignored. Callers can therefore pass a whole sibling
            // group.
            foreach (var v in elements.Where(x => x.Parent == e.Parent && x.Name == "IsolateFailure" &&
                x.Attribute("VX-UnitID")?.Value == unitid))
                this.IM.Add(byte.Parse(v.Attribute("IsolatorID").Value));
            this.OnPropertyChanged("IM");

            return true;
        }
    }
}
