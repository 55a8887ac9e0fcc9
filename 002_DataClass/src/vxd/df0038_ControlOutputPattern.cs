/*
 * Models one control output pattern as a data frame that carries a name and owns per-unit VX child
 * frames. Children are created on demand through aVX. Frames emits this frame and then every
 * child's frames, so a pattern and its units travel together. Loading goes through Create, which
 * fills an empty instance from a tag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DataClass.vxd
{
    public class df0038_ControlOutputPattern : DataFrame
    {
        protected string Name_;

        /// <summary>
        /// Keyed by VX unit ID. aVX adds entries lazily, so a key here means the unit was
        /// requested, not that it holds data.
        /// </summary>
        public Map<ushort, df0039_VX> VX { get; private set; } = new Map<ushort, df0039_VX>();

        protected df0038_ControlOutputPattern(SettingsBase owner) : base(owner)
        { }

        public df0038_ControlOutputPattern(SettingsBase owner, ushort id, bool init = false) : base(owner)
        {
            this.ID = id;
            if (init) this.Initialize();
        }

        public string DefName { get { return GetDefName(this.ID); } }

        public VxdTag Tag { get { return VxdTag.t0038_ControlOutputPattern; } }

        public ushort ID { get; private set; }

        public string Name
        {
            get { return this.Name_; }
            set
            {
                if (value != this.Name_)
                {
                    this.Name_ = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Returns null for IDs at or beyond MaxVxUnit. Otherwise it returns the existing child or
        /// creates, initializes and stores one, so even a read adds an entry to VX.
        /// </summary>
        public df0039_VX aVX(ushort id)
        {
            if (id >= DataConst.MaxVxUnit)
                return null;

            df0039_VX o;
            if (!this.VX.TryGetValue(id, out o))
                this.VX.Add(id, o = new df0039_VX(this.Owner_, this.ID, id, true));
            return o;
        }

        public static string GetDefName(ushort patternId)
        {
            // The shown number is one-based: pattern ID 0 yields the resource text followed by "
            // 1". The addition happens in int, so ID 65535 gives 65536.
            return string.Format("{0} {1}", ResourceServiceLib.Properties.Resources.UiName_Controloutputpattern, patternId + 1);
        }

        public static df0038_ControlOutputPattern Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            var o = new df0038_ControlOutputPattern(owner);
            if (!o.Deserialize(tag, p))
                return null;

            return o;
        }

        public static uint GetKey(ushort id)
        {
            return id;
        }

        public override ushort FrameId { get { return (ushort)this.Tag; } }
        public override ushort PayloadSize { get { return 128; } }
        public override bool IsValid { get { return this.VX.Values.Any(x => x.IsValid); } }
        /// <summary>
        /// A pattern with no valid unit is still saved if its name differs from the default or any
        /// child reports IsSave.
        /// </summary>
        public override bool IsSave
        {
            get
            {
                if (this.IsValid)
                    return true;
                if (this.Name != this.DefName)
                    return true;
                if (this.VX.Values.Any(x => x.IsSave))
                    return true;

                return false;
            }
        }
        public override uint Key { get { return GetKey(this.ID); } }
        public override IEnumerable<DataFrame> Frames { get { return base.Frames.Concat(this.VX.Values.OrderBy(x => x.Key).SelectMany(x => x.Frames)); } }

        public override void Initialize()
        {
            base.Initialize();
            this.Name = this.DefName;
        }

        public override string ToKeyString()
        {
            return "Tag=" + this.Tag + ", ID=" + this.ID;
        }

        public override string ToAttrString()
        {
            return "Name=" + this.Name;
        }

        // Read only: loaded only through VXDsc, which never writes a file.
        public override byte[] Serialize(AdditionalInfo p) => throw new System.NotSupportedException();
        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            // A short payload throws instead of returning false, so Create surfaces it as an
            // exception rather than a null result.
            if (tag.Payload.Length < MinPayloadSize)
                throw new DataClassException(DMECode.PayloadLength);

            this.ID = tag.Signature1;

            var payload = tag.Payload;
            var s = 0;
            // Sets the backing field directly, so loading raises no Name notification. The field
            // spans 128 bytes decoded as UTF-32.
            this.Name_ = DFHelper.GetString(payload, ref s, 128, Encoding.UTF32);

            return true;
        }

        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if (this.ID >= DataConst.MaxCoutPattern)
                yield return string.Format("ID:[{0}]", this.ID);
        }
    }
}
