/*
 * Holds one holiday program: a display name, a start date and an end date each stored as
 * year/month/day parts, and a day-program reference. The date parts can be reached three ways: as
 * individual properties, as a packed uint (StartDay/EndDay), or as a DateTime
 * (StartDateDay/EndDateDay). Setting a part raises notifications for every view of that date.
 * Clearing the day-program reference to NoItem also resets both dates to their default parts.
 * Serialize and Deserialize share a fixed 137-byte payload layout. ValidateFixed repairs
 * unparsable dates and an out-of-range reference.
 */
using System.Collections.Generic;
using System.Text;
using ResourceServiceLib.Properties;

namespace DataClass.vxt
{
    public class df0005_HolidayProgramList : DataFrame
    {
        public static readonly short DefUsedDayProgramID = DataConst.NoItem;
        /// <summary>
        /// The date defaults are ints equal to NoItem. When cast to ushort and byte they are stored
        /// as 0xFFFF and 0xFF, which no valid date contains.
        /// </summary>
        public static readonly int DefYear = DataConst.NoItem;
        public static readonly int DefMonth = DataConst.NoItem;
        public static readonly int DefDay = DataConst.NoItem;

        protected ushort HolidayProgramID_;
        protected string HolidayProgramName_;
        protected ushort StartDayYear_;
        protected byte StartDayMonth_;
        protected byte StartDayDay_;
        protected ushort EndDayYear_;
        protected byte EndDayMonth_;
        protected byte EndDayDay_;
        protected short UsedDayProgramID_;

        protected df0005_HolidayProgramList(SettingsBase owner)
            : base(owner)
        { }

        /// <summary>
        /// Only the ID is set here. Unless init is true, the name, dates and day-program reference
        /// keep their zero or null field defaults.
        /// </summary>
        public df0005_HolidayProgramList(SettingsBase owner, ushort id, bool init = false)
            : base(owner)
        {
            HolidayProgramID = id;

            if (init)
            {
                Initialize();
            }
        }

        /// <summary>
        /// Computed from the current ID, so it changes whenever HolidayProgramID changes. IsSave
        /// compares the name against it.
        /// </summary>
        public string DefName
        {
            get { return GetDefName(HolidayProgramID); }
        }

        public VxtTag Tag
        {
            get { return VxtTag.t0005_HolidayProgramList; }
        }

        public ushort HolidayProgramID
        {
            get { return HolidayProgramID_; }
            set
            {
                if (value != HolidayProgramID_)
                {
                    HolidayProgramID_ = value;
                    OnPropertyChanged("HolidayProgramID");
                }
            }
        }

        public string HolidayProgramName
        {
            get { return HolidayProgramName_; }
            set
            {
                if (value != HolidayProgramName_)
                {
                    HolidayProgramName_ = value;
                    OnPropertyChanged("HolidayProgramName");
                }
            }
        }

        public uint StartDay
        {
            // Packs year into bits 16 to 31, month into bits 8 to 15 and day into bits 0 to 7. For
            // example, year 1, month 2, day 3 gives 0x00010203.
            get { return (uint)(StartDayYear << 16) | (uint)(StartDayMonth << 8) | StartDayDay; }
            set
            {
                // Each part goes through its property setter, so one assignment can raise up to
                // three rounds of change notifications.
                StartDayYear = (ushort)((value >> 16) & 0xffff);
                StartDayMonth = (byte)((value >> 8) & 0xff);
                StartDayDay = (byte)((value >> 0) & 0xff);
            }
        }

        public ushort StartDayYear
        {
            get { return StartDayYear_; }
            set
            {
                if (value != StartDayYear_)
                {
                    StartDayYear_ = value;
                    OnPropertyChanged("StartDayYear");
                    OnPropertyChanged("StartDay");
                    OnPropertyChanged("StartDateDay");
                }
            }
        }

        public byte StartDayMonth
        {
            get { return StartDayMonth_; }
            set
            {
                if (value != StartDayMonth_)
                {
                    StartDayMonth_ = value;
                    OnPropertyChanged("StartDayMonth");
                    OnPropertyChanged("StartDay");
                    OnPropertyChanged("StartDateDay");
                }
            }
        }

        public byte StartDayDay
        {
            get { return StartDayDay_; }
            set
            {
                if (value != StartDayDay_)
                {
                    StartDayDay_ = value;
                    OnPropertyChanged("StartDayDay");
                    OnPropertyChanged("StartDay");
                    OnPropertyChanged("StartDateDay");
                }
            }
        }

        public System.DateTime StartDateDay
        {
            get {
                System.DateTime dt;
                // The parts are formatted as "Y/M/D" and parsed with the current culture. Any part
                // combination that fails to parse, such as the 0xFFFF/0xFF/0xFF defaults, is shown
                // as today's date instead.
                if(!System.DateTime.TryParse(string.Format("{0}/{1}/{2}", StartDayYear, StartDayMonth, StartDayDay), out dt)) {
                    dt = System.DateTime.Today;
                }
                return dt;
            }
            // Truncating casts are lossless here, because DateTime year, month and day always fit
            // a ushort and a byte.
            set {
                StartDayYear = (ushort)value.Year;
                StartDayMonth = (byte)value.Month;
                StartDayDay = (byte)value.Day;
            }
        }

        public uint EndDay
        {
            // Same packing as StartDay: year in the high 16 bits, then month, then day in the low
            // byte.
            get { return (uint)(EndDayYear << 16) | (uint)(EndDayMonth << 8) | EndDayDay; }
            set
            {
                EndDayYear = (ushort)((value >> 16) & 0xffff);
                EndDayMonth = (byte)((value >> 8) & 0xff);
                EndDayDay = (byte)((value >> 0) & 0xff);
            }
        }

        public ushort EndDayYear
        {
            get { return EndDayYear_; }
            set
            {
                if (value != EndDayYear_)
                {
                    EndDayYear_ = value;
                    OnPropertyChanged("EndDayYear");
                    OnPropertyChanged("EndDay");
                    OnPropertyChanged("EndDateDay");
                }
            }
        }

        public byte EndDayMonth
        {
            get { return EndDayMonth_; }
            set
            {
                if (value != EndDayMonth_)
                {
                    EndDayMonth_ = value;
                    OnPropertyChanged("EndDayMonth");
                    OnPropertyChanged("EndDay");
                    OnPropertyChanged("EndDateDay");
                }
            }
        }

        public byte EndDayDay
        {
            get { return EndDayDay_; }
            set
            {
                if (value != EndDayDay_)
                {
                    EndDayDay_ = value;
                    OnPropertyChanged("EndDayDay");
                    OnPropertyChanged("EndDay");
                    OnPropertyChanged("EndDateDay");
                }
            }
        }

        public System.DateTime EndDateDay
        {
            get {
                System.DateTime dt;
                // Falls back to today in the same way as StartDateDay when the parts do not form a
                // parseable date.
                if(!System.DateTime.TryParse(string.Format("{0}/{1}/{2}", EndDayYear, EndDayMonth, EndDayDay), out dt)) {
                    dt = System.DateTime.Today;
                }
                return dt;
            }
            set {
                EndDayYear = (ushort)value.Year;
                EndDayMonth = (byte)value.Month;
                EndDayDay = (byte)value.Day;
            }
        }

        public short UsedDayProgramID
        {
            get { return UsedDayProgramID_; }
            set
            {
                if (value != UsedDayProgramID_)
                {
                    UsedDayProgramID_ = value;
                    // Clearing the reference resets both dates through their backing fields. No
                    // notifications are raised for the date properties, only for UsedDayProgramID.
                    if (value == DataConst.NoItem)
                    {
                        StartDayYear_ = EndDayYear_ = (ushort)DefYear;
                        StartDayMonth_ = EndDayMonth_ = (byte)DefMonth;
                        StartDayDay_ = EndDayDay_ = (byte)DefDay;
                    }
                    OnPropertyChanged("UsedDayProgramID");
                }
            }
        }

        public static string GetDefName(ushort Id)
        {
            // The displayed number is one-based, so ID 0 is named with 1.
            return string.Format("{0} {1}", Resources.UiName_HolidayProgramList, Id + 1);
        }

        public static df0005_HolidayProgramList Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            var o = new df0005_HolidayProgramList(owner);
            if (!o.Deserialize(tag, p))
            {
                return null;
            }
            return o;
        }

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
            // 128 bytes of name, then year (2), month (1) and day (1) for each of the two dates,
            // then 1 byte of reference: 137 bytes in total. In UTF-32, the 128-byte name area
            // holds 32 characters.
            get { return 128 + sizeof(ushort) + 2 * sizeof(byte) + sizeof(ushort) + 2 * sizeof(byte) + sizeof(byte); }
        }

        public override bool IsValid
        {
            get { return UsedDayProgramID != DataConst.NoItem; }
        }

        public override bool IsSave
        {
            // A renamed entry is still saved even if no day program is assigned.
            get { return IsValid || HolidayProgramName != DefName; }
        }

        public override uint Key
        {
            get { return GetKey(HolidayProgramID); }
        }

        public override void Initialize()
        {
            base.Initialize();
            HolidayProgramName = DefName;
            // The start parts are reset through their properties, which raises notifications. The
            // end parts are written straight to the backing fields without any.
            StartDayYear = (ushort)DefYear;
            StartDayMonth = (byte)DefMonth;
            StartDayDay = (byte)DefDay;
            EndDayYear_ = (ushort)DefYear;
            EndDayMonth_ = (byte)DefMonth;
            EndDayDay_ = (byte)DefDay;
            // If this changes the reference to NoItem, the setter resets both dates to the same
            // defaults again.
            UsedDayProgramID = DefUsedDayProgramID;
        }

        public override string ToKeyString()
        {
            return string.Format("Tag={0}, HolidayProgramID={1}", Tag, HolidayProgramID);
        }

        public override string ToAttrString()
        {
            return string.Format("HolidayProgramName={0}, StartDay={1}/{2}/{3}, EndDay={4}/{5}/{6}, UsedDayProgramID={7}", HolidayProgramName, StartDayYear, StartDayMonth, StartDayDay, EndDayYear, EndDayMonth, EndDayDay, UsedDayProgramID);
        }

        public override byte[] Serialize(AdditionalInfo p)
        {
            var buf = MakeFrame(FrameId, PayloadSize, new ushort[] { HolidayProgramID });
            var n = 12;

            // The write order here must match the read order in Deserialize: name, start Y/M/D,
            // end Y/M/D, reference.
            n = DFHelper.CopyString(buf, n, HolidayProgramName_, Encoding.UTF32, 128);
            n = DFHelper.SetValue(buf, n, StartDayYear, sizeof(ushort));
            n = DFHelper.SetValue(buf, n, StartDayMonth, sizeof(byte));
            n = DFHelper.SetValue(buf, n, StartDayDay, sizeof(byte));
            n = DFHelper.SetValue(buf, n, EndDayYear, sizeof(ushort));
            n = DFHelper.SetValue(buf, n, EndDayMonth, sizeof(byte));
            n = DFHelper.SetValue(buf, n, EndDayDay, sizeof(byte));
            n = DFHelper.SetValue(buf, n, UsedDayProgramID, sizeof(byte));
            return buf;
        }

        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            // An undersized payload throws. Otherwise, parsing always reports success.
            if (tag.Payload.Length < MinPayloadSize) { throw new DataClassException(DMECode.PayloadLength); }

            // Assigned through the property, so this is the only field whose change raises a
            // notification during Deserialize. The others are written to backing fields.
            HolidayProgramID = tag.Signature1;

            var buf = tag.Payload;
            var offset = 0;

            // Passing the offset by ref moves it past the full 128-byte name area, so the date
            // fields that follow start at offset 128.
            HolidayProgramName_ = DFHelper.GetString(buf, ref offset, 128, Encoding.UTF32);
            StartDayYear_ = System.BitConverter.ToUInt16(buf, offset); offset += sizeof(ushort);
            StartDayMonth_ = buf[offset++];
            StartDayDay_ = buf[offset++];
            EndDayYear_ = System.BitConverter.ToUInt16(buf, offset); offset += sizeof(ushort);
            EndDayMonth_ = buf[offset++];
            EndDayDay_ = buf[offset++];
            // Read signed, so the stored NoItem (0xFF) comes back as -1.
            UsedDayProgramID_ = (sbyte)buf[offset++];
            return true;
        }

        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if (HolidayProgramID >= DataConst.MaxHolidayProgram)
            {
                yield return string.Format("HolidayProgramID:[{0}]", HolidayProgramID);
            }
        }

        public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            var dt = System.DateTime.Today;
            System.DateTime dt2;

            if(!System.DateTime.TryParse(string.Format("{0}/{1}/{2}", StartDayYear, StartDayMonth, StartDayDay), out dt2)) {
                // Assigning StartDateDay goes through the part setters and stores today's year,
                // month and day. As an iterator, this repair runs only when enumeration reaches
                // this point.
                yield return string.Format("StartDay:[{0}]->[{1}]", StartDateDay.ToString("yyyy/MM/dd"), (StartDateDay = dt).ToString("yyyy/MM/dd"));
            }

            if(!System.DateTime.TryParse(string.Format("{0}/{1}/{2}", EndDayYear, EndDayMonth, EndDayDay), out dt2)) {
                yield return string.Format("EndDay:[{0}]->[{1}]", EndDateDay.ToString("yyyy/MM/dd"), (EndDateDay = dt).ToString("yyyy/MM/dd"));
            }

            // This check runs after the date repairs. If the reference is reset to NoItem here,
            // the setter also resets both dates back to their default parts.
            if (UsedDayProgramID >= DataConst.MaxDayProgram)
            {
                yield return string.Format("UsedDayProgramID:[{0}]->[{1}]", UsedDayProgramID, UsedDayProgramID = DefUsedDayProgramID);
            }
        }
    }
}
