/*
 * Holds one week program entry: an ID taken from the tag signature and a single day-program
 * reference stored in one payload byte. Serialize and Deserialize mirror that one-byte layout.
 * IsValid treats NoItem as "no day program assigned". Validation rejects an out-of-range week ID
 * and resets an out-of-range day-program reference to NoItem when its sequence is enumerated.
 */
using System.Collections.Generic;

namespace DataClass.vxt
{
    public class df0004_WeekProgramList : DataFrame
    {
        /// <summary>
        /// Doubles as the "unassigned" marker that IsValid tests against.
        /// </summary>
        public static readonly short DefUsedDayProgramID = DataConst.NoItem;

        protected short UsedDayProgramID_;

        protected df0004_WeekProgramList(SettingsBase owner)
            : base(owner)
        { }

        /// <summary>
        /// The default is assigned even without init, so a new entry starts out invalid. Initialize
        /// re-applies the same default after the base reset.
        /// </summary>
        public df0004_WeekProgramList(SettingsBase owner, ushort id, bool init = false)
            : base(owner)
        {
            WeekProgramID = id;
            UsedDayProgramID = DefUsedDayProgramID;
            if (init)
            {
                Initialize();
            }
        }

        public VxtTag Tag
        {
            get { return VxtTag.t0004_WeekProgramList; }
        }

        public ushort WeekProgramID { get; private set; }

        public short UsedDayProgramID
		{
            get { return UsedDayProgramID_; }
			set
			{
				if (value != UsedDayProgramID_)
				{
					UsedDayProgramID_ = value;
					OnPropertyChanged("UsedDayProgramID");
				}
			}
		}

        public static df0004_WeekProgramList Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            var o = new df0004_WeekProgramList(owner);
            if (!o.Deserialize(tag, p))
            {
                return null;
            }
            return o;
        }

        /// <summary>
        /// The key is the ID itself, so IDs must be unique within this frame type.
        /// </summary>
        public static uint GetKey(ushort id)
        {
            return id;
        }

        public override ushort FrameId
        {
            get { return (ushort)Tag; }
        }

        public override ushort PayloadSize
        {
            // One byte, which holds only the day-program reference.
            get { return 1 * sizeof(byte); }
        }

        public override bool IsValid
        {
            get { return UsedDayProgramID != DataConst.NoItem; }
        }

        public override uint Key
        {
            get { return GetKey(WeekProgramID); }
        }

        public override void Initialize()
        {
            base.Initialize();
            UsedDayProgramID = DefUsedDayProgramID;
        }

        public override string ToKeyString()
        {
            return string.Format("Tag={0}, WeekProgramID={1}", Tag, WeekProgramID);
        }

        public override string ToAttrString()
        {
            return string.Format("UsedDayProgramID={0}", UsedDayProgramID);
        }

        public override byte[] Serialize(AdditionalInfo p)
        {
            var buf = MakeFrame(FrameId, PayloadSize, new ushort[] { WeekProgramID });
            // The first 12 bytes of the buffer precede the payload. Deserialize reads the payload
            // from offset 0 of tag.Payload.
            var n = 12;

            // Only the low byte of the ID is written; it is read back signed, so NoItem (-1)
            // survives the write and read-back.
            n = DFHelper.SetValue(buf, n, UsedDayProgramID, sizeof(byte));
            return buf;
        }

        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            // A short payload throws rather than returning false. Past that check this method
            // always returns true.
            if (tag.Payload.Length < MinPayloadSize) { throw new DataClassException(DMECode.PayloadLength); }

            // The ID comes from the frame's signature, not from the payload.
            WeekProgramID = tag.Signature1;

            var buf = tag.Payload;
            var offset = 0;

            // Read signed, so the stored NoItem (0xFF) comes back as -1.
            UsedDayProgramID_ = (sbyte)buf[offset++];
            return true;
        }

        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if (WeekProgramID >= DataConst.MaxWeekProgram)
            {
                yield return string.Format("WeekProgramID:[{0}]", WeekProgramID);
            }
        }

        public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // NoItem is below MaxDayProgram, so an unassigned entry is left alone. Only positive
            // out-of-range references are reset, and only when this iterator is enumerated.
            if (UsedDayProgramID >= DataConst.MaxDayProgram)
            {
                yield return string.Format("UsedDayProgramID:[{0}]->[{1}]", UsedDayProgramID, UsedDayProgramID = DefUsedDayProgramID);
            }
        }
    }
}
