/*
 * Holds one zone pattern's settings as a data frame: its ID, a display name and a map of df0036_VX
 * children keyed by unit ID. Instances come either from the public constructor, which can
 * initialize the default name, or from Create, which deserializes a tag's payload. aVX creates
 * children lazily. Validity, the save decision and the frame list each combine the pattern's own
 * state with that of its children.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ResourceServiceLib;

namespace DataClass.vxd
{
    public class df0035_ZonePattern : DataFrame
    {
        public Map<ushort, df0036_VX> VX { get; private set; } = new Map<ushort, df0036_VX>();

        protected string Name_;

        /// <summary>
        /// Leaves ID and Name unset; Create uses it, and Deserialize then fills both.
        /// </summary>
        protected df0035_ZonePattern(SettingsBase owner) : base(owner)
        {
        }

        public df0035_ZonePattern(SettingsBase owner, ushort id, bool init = false) : base(owner)
        {
            ID = id;

            if (init) Initialize();
        }

        public string DefName { get { return GetDefName(ID); } }

        public VxdTag Tag { get { return VxdTag.t0035_ZonePattern; } }

        public ushort ID { get; private set; }

        public string Name
        {
            get { return Name_; }
            set
            {
                if (value != Name_)
                {
                    Name_ = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Returns null when id is at or above DataConst.MaxVxUnit. Otherwise it returns the
        /// existing child, or creates an initialized child and stores it, so a lookup can add an
        /// entry to VX.
        /// </summary>
        public df0036_VX aVX(ushort id)
        {
            if (id >= DataConst.MaxVxUnit) return null;

            df0036_VX vx;
            if (!VX.TryGetValue(id, out vx)) VX.Add(id, vx = new df0036_VX(Owner_, ID, id, true));

            return vx;
        }

        public static string GetDefName(ushort patternId)
        {
            // patternId + 1 is computed as an int, so ID 0 gives the resource text plus "1", and
            // 65535 gives 65536 without wrapping.
            return string.Format("{0} {1}", ResourceServiceLib.Properties.Resources.UiName_Zonepattern, patternId + 1);
        }

        public static df0035_ZonePattern Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            var x = new df0035_ZonePattern(owner);
            if (!x.Deserialize(tag, p)) return null;

            return x;
        }

        public static uint GetKey(ushort id)
        {
            return (uint)id;
        }

        public override ushort FrameId { get { return (ushort)Tag; } }

        public override ushort PayloadSize { get { return 128; } }

        public override bool IsValid
        {
            get
            {
                // Any on an empty VX is false, so a pattern with no children is not valid.
                return VX.Values.Any(x => x.IsValid);
            }
        }

        public override bool IsSave
        {
            get
            {
                if (IsValid) return true;
                // A null Name, as before Initialize, differs from DefName and so counts as worth
                // saving.
                if (Name != DefName) return true;
                if (VX.Values.Any(x => x.IsSave)) return true;

                return false;
            }
        }

        public override uint Key { get { return GetKey(ID); } }

        public override IEnumerable<DataFrame> Frames
        {
            get
            {
                // Children are ordered by Key, so frame output does not depend on the order in
                // which aVX added them.
                return base.Frames.Concat(VX.Values.OrderBy(x => x.Key).SelectMany(x => x.Frames));
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            Name = DefName;
        }

        public override string ToKeyString()
        {
            return string.Format("Tag={0}, ID={1}", Tag, ID);
        }

        public override string ToAttrString()
        {
            return string.Format("Name={0}", Name);
        }

        // Read only: loaded only through VXDsc, which never writes a file.
        public override byte[] Serialize(AdditionalInfo p) => throw new System.NotSupportedException();
        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            // Create does not catch this exception, so a short payload throws instead of giving
            // null.
            if (tag.Payload.Length < MinPayloadSize) throw new DataClassException(DMECode.PayloadLength);

            ID = tag.Signature1;

            var s = tag.Payload;
            int j = 0;
            // Assigns the field directly, so loading raises no PropertyChanged; j starts at offset
            // 0 and is passed by ref.
            Name_ = DFHelper.GetString(s, ref j, 128, Encoding.UTF32);

            return true;
        }

        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // Yields one message naming the ID when the ID is out of range, and nothing otherwise.
            if (ID >= DataConst.MaxZonePattern)
                yield return string.Format("ID:[{0}]", ID);
        }
    }
}
