/*
 * Holds one failure pattern's set of failed VX unit numbers and converts it between three forms: a
 * binary frame, a list of XML elements and a one-line text summary. An instance comes from the
 * public constructor or from a Create factory. A factory runs Deserialize or FromXml on a fresh
 * instance and returns null when that call reports false. FrameCooperation takes the frame map,
 * keyed by tag and then by Key, and links this frame into the df004D_FailurePattern with the same
 * ID. ValidateNG reports a bad ID. ValidateFixed drops out-of-range unit numbers once its result
 * is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DataClass.vxd
{
    public class df0050_VXUnitFailure : DataFrame
    {
        /// <summary>
        /// Failed unit numbers. Adding the same number twice keeps one entry, and Serialize, ToXml
        /// and ToAttrString emit the set in ascending order.
        /// </summary>
        public HashSet<byte> VX { get; protected set; } = new HashSet<byte>();

        protected df0050_VXUnitFailure(SettingsBase owner) : base(owner)
        {
        }

        public df0050_VXUnitFailure(SettingsBase owner, ushort id, bool init = false) : base(owner)
        {
            this.ID = id;

            if(init)
            {
                this.Initialize();
            }
        }

        #region Property and Index

        public VxdTag Tag { get { return VxdTag.t0050_VXUnitFailure; } }

        public ushort ID { get; private set; }

        /// <summary>
        /// Reads or toggles one unit number. Numbers at or above DataConst.MaxVxUnit read as false,
        /// and writes to them are ignored with no change event, so this indexer never adds an
        /// out-of-range value.
        /// </summary>
        public bool this[byte id]
        {
            get
            {
                return id < DataConst.MaxVxUnit && this.VX.Contains(id);
            }
            set
            {
                if(id < DataConst.MaxVxUnit)
                {
                    if(value) { this.VX.Add(id); }
                    else { this.VX.Remove(id); }

                    this.OnPropertyChanged("VX");
                }
            }
        }

        #endregion

        #region Method

        #region Public

        public static df0050_VXUnitFailure Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            df0050_VXUnitFailure frame = new df0050_VXUnitFailure(owner);
            if(!frame.Deserialize(tag, p)) { return null; }

            return frame;
        }

        public static df0050_VXUnitFailure Create(SettingsBase owner, XElement[] elements)
        {
            df0050_VXUnitFailure frame = new df0050_VXUnitFailure(owner);
            if(!frame.FromXml(true, elements)) { return null; }

            return frame;
        }

        /// <summary>
        /// The key is the pattern ID widened to uint; for example, ID 12 gives key 12.
        /// </summary>
        public static uint GetKey(ushort id)
        {
            return (uint)id;
        }

        #endregion

        #region Override

        public override ushort FrameId { get { return (ushort)this.Tag; } }

        public override ushort PayloadSize { get { return 128; } }

        public override ushort MinPayloadSize { get { return 32; } }

        /// <summary>
        /// A frame with an empty set is reported as not valid.
        /// </summary>
        public override bool IsValid { get { return (this.VX.Count > 0); } }

        public override uint Key { get { return df0050_VXUnitFailure.GetKey(this.ID); } }

        public override void Initialize()
        {
            base.Initialize();

            this.VX.Clear();

            this.OnPropertyChanged("VX");
        }

        public override string ToKeyString()
        {
            return "Tag=" + this.Tag + ", ID=" + this.ID;
        }

        /// <summary>
        /// The seed "VX=" is followed by each value and a trailing comma. For example, {5, 2} gives
        /// "VX=2,5,", and an empty set gives "VX=" alone.
        /// </summary>
        public override string ToAttrString()
        {
            /// VX
            return this.VX.OrderBy(x => x).Select(x => x.ToString()).Aggregate("VX=", (x, y) => x + y + ",");
        }

        public override bool Copy(DataFrame src, bool init)
        {
            // When the base copy returns true, this method returns at once and VX is left
            // untouched. The type check and the set replacement below run only when the base
            // reports false.
            if(base.Copy(src, init)) { return true; }

            df0050_VXUnitFailure frame = src as df0050_VXUnitFailure;
            if(frame == null) { return false; }

            /// VX
            {
                // Clearing before adding makes this a full replacement of the set, not a merge.
                this.VX.Clear();

                foreach(var item in frame.VX)
                {
                    this.VX.Add(item);
                }

                this.OnPropertyChanged("VX");
            }

            return true;
        }

        public override byte[] Serialize(AdditionalInfo p)
        {
            // Payload bytes are written from index 12 of the buffer that MakeFrame builds for this
            // frame ID, size and ID.
            byte[] buf = DataFrame.MakeFrame(this.FrameId, this.PayloadSize, this.ID);

            int offset = 12;

            // At most 128 units fit. They are written lowest first, and any beyond the 128th are
            // not written.
            var first = this.VX.OrderBy(x => x).Take(128).ToArray();
            foreach(var item in first)
            {
                buf[offset++] = item;
            }
            // Unused slots are filled with 255. For example, VX = {5, 2} writes 2, then 5, then
            // 126 bytes of 255.
            offset = DFHelper.FillValue(buf, offset, 255, 128 - first.Length);

            return buf;
        }

        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            // A short payload fails by exception, not by a false return. This method has no path
            // that returns false, so Create's null branch is never reached from here.
            if(tag.Payload.Length < this.MinPayloadSize) { throw new DataClassException(DMECode.PayloadLength); }

            /// ID
            this.ID = tag.Signature1;

            byte[] pl = tag.Payload;
            int offset = 0;

            /// VX
            int max = (tag.Payload.Length < this.PayloadSize ? System.Math.Min((ushort)32, this.MinPayloadSize) : 128);
            for(int i = 0; i < max; i++)
            {
                byte item = pl[offset++];
                // Slots equal to DataConst.NoItem count as empty and are skipped. Other values are
                // added with no range check and stay in the set until ValidateFixed removes them.
                // The set is added to, not cleared, and a frame from Create starts with it empty.
                if(item != (byte)DataClass.DataConst.NoItem)
                {
                    this.VX.Add(item);
                }
            }

            return true;
        }

        public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if(!base.FrameCooperation(frames)) { return false; }

            // Looks up the pattern whose key matches this ID. The null-conditional covers a
            // missing pattern group, and a result that is not a df004D_FailurePattern leaves
            // nothing linked. The method still returns true in that case.
            df004D_FailurePattern pattern = frames[(ushort)VxdTag.t004D_FailurePattern]?[df004D_FailurePattern.GetKey(this.ID)] as df004D_FailurePattern;
            if(pattern != null)
            {
                pattern.VXUnitFailure = this;
            }

            return true;
        }

        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // Yields the ID when it is at or above DataConst.MaxFailurePattern or has no matching
            // failure pattern frame; otherwise nothing is yielded.
            if(this.ID >= DataConst.MaxFailurePattern || frames[(ushort)VxdTag.t004D_FailurePattern]?[df004D_FailurePattern.GetKey(this.ID)] == null) { yield return string.Format("ID:[{0}]", this.ID); }
        }

        public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // This is an iterator, so the removal below happens only when the caller enumerates
            // the result. Calling the method without enumerating it changes nothing.
            var rm = this.VX.Where(x => x >= DataConst.MaxVxUnit).ToArray();
            if(rm.Length > 0)
            {
                foreach(var item in rm) { this.VX.Remove(item); }

                // rm holds at least one value here, so the seedless Aggregate has an element to
                // start from. It joins the removed numbers in ascending order with commas inside
                // "VX:[...]->!Remove".
                yield return "VX:[" + rm.OrderBy(x => x).Select(x => x.ToString()).Aggregate((x, y) => x + "," + y) + "]->!Remove"; ;
            }
        }

        /// <summary>
        /// Emits one element per unit, lowest first, and an empty set emits none. The pattern ID is
        /// not written on the element; FromXml reads it from the ID attribute of the parent's
        /// parent.
        /// </summary>
        public override IEnumerable<XElement> ToXml(bool child)
        {
            foreach(var item in this.VX.OrderBy(x => x))
            {
                yield return new XElement(
                    "VXUnitFailure",
                    new XAttribute("VX-UnitID", item)
                );
            }
        }

        public override bool FromXml(bool child, params XElement[] elements)
        {
            var element = elements.FirstOrDefault();
            // Only the first element decides whether the input is accepted. It must be a
            // VXUnitFailure directly under a FailureInput element; otherwise the method returns
            // false and Create returns null.
            if(element == null || element.Name != "VXUnitFailure" || element.Parent?.Name != "FailureInput") { return false; }

            /// ID
            this.ID = ushort.Parse(element.Parent.Parent.Attribute("ID").Value);

            /// VX
            this.VX.Clear();

            // Only elements that share the first element's parent are gathered, so VXUnitFailure
            // elements under other FailureInput blocks in the same array are ignored. A missing
            // VX-UnitID attribute, or a value outside 0-255, throws.
            var values = elements.Where(x => x.Parent == element.Parent && x.Name == "VXUnitFailure");
            foreach(var item in values)
            {
                this.VX.Add(byte.Parse(item.Attribute("VX-UnitID").Value));
            }

            this.OnPropertyChanged("VX");

            return true;
        }

        #endregion

        #endregion
    }
}
