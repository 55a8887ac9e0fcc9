/*
 * One timed event in a day program: a function code, start and end times as hour, minute and
 * second bytes, an output pattern and four data words. DayProgramID and ContentID together form
 * its key. Serialize and Deserialize share an 18-byte layout: a 2-byte function, six time bytes,
 * then five 2-byte shorts. After loading, FrameCooperation registers the entry in its parent day
 * program's map. ValidateNG reports out-of-range IDs or a missing parent, and ValidateFixed resets
 * an undefined function or invalid times to their defaults and reports each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ResourceServiceLib;

namespace DataClass.vxt
{
	public class df0003_DayProgramContent : DataFrame
	{
		public static readonly EventFunc DefFunction = EventFunc.Unused;
		public static readonly byte      DefStartTimeHour   = 0x00;
		public static readonly byte      DefStartTimeMinute = 0x00;
		public static readonly byte      DefStartTimeSecond = 0x00;
		public static readonly byte      DefEndTimeHour     = 0x00;
		public static readonly byte      DefEndTimeMinute   = 0x00;
		/// <summary>
		/// The default end of 00:00:01 is nonzero, so it passes ValidateFixed, which rejects an
		/// EndTime of 0.
		/// </summary>
		public static readonly byte      DefEndTimeSecond   = 0x01;

		protected EventFunc	Function_;
		protected byte		StartTimeHour_;
		protected byte		StartTimeMinute_;
		protected byte		StartTimeSecond_;
		protected byte		EndTimeHour_;
		protected byte		EndTimeMinute_;
		protected byte		EndTimeSecond_;
		protected short		COutPattern_;
		protected short		Data1_;
		protected short		Data2_;
		protected short		Data3_;
		protected short		Data4_;

		protected df0003_DayProgramContent(SettingsBase owner) : base(owner) { }
		public df0003_DayProgramContent(SettingsBase owner, ushort dayProgramId, ushort contentId, bool init = false) : base(owner)
		{
			DayProgramID = dayProgramId;
			ContentID = contentId;
			if(init) {
				Initialize();
			}
		}

		public VxtTag Tag { get { return VxtTag.t0003_DayProgramContent; } }
		public ushort DayProgramID { get; private set; }
		public ushort ContentID { get; private set; }

		public EventFunc Function
		{
			get { return this.Function_; }
			set { if(value != this.Function_) { this.Function_ = value; OnPropertyChanged(nameof(this.Function)); } }
		}
		public uint StartTime
		{
			// Packs the time as hour<<16 | minute<<8 | second: 12:34:56 gives 0x0C2238.
			get { return (((uint)this.StartTimeHour)<<16) | (((uint)this.StartTimeMinute)<<8) | this.StartTimeSecond; }
			// Splits a packed value through the byte setters, so each changed part raises its own
			// notifications. The byte casts keep 8 bits per part.
			set { this.StartTimeHour = (byte)((value>>16)&0xffff); this.StartTimeMinute = (byte)((value>>8)&0xff); this.StartTimeSecond = (byte)(value&0xff); }
		}
		public byte StartTimeHour
		{
			get { return this.StartTimeHour_; }
			// Also raises StartTime, which is derived from the three bytes; the minute and second
			// setters do the same.
			set { if(value != this.StartTimeHour_) { this.StartTimeHour_ = value; OnPropertyChanged(nameof(this.StartTimeHour)); OnPropertyChanged(nameof(this.StartTime)); } }
		}
		public byte StartTimeMinute
		{
			get { return this.StartTimeMinute_; }
			set { if(value != this.StartTimeMinute_) { this.StartTimeMinute_ = value; OnPropertyChanged(nameof(this.StartTimeMinute)); OnPropertyChanged(nameof(this.StartTime)); } }
		}
		public byte StartTimeSecond
		{
			get { return this.StartTimeSecond_; }
			set { if(value != this.StartTimeSecond_) { this.StartTimeSecond_ = value; OnPropertyChanged(nameof(this.StartTimeSecond)); OnPropertyChanged(nameof(this.StartTime)); } }
		}
		public uint EndTime
		{
			// Same packing as StartTime: 24:00:00 gives 0x180000, and 255:255:255 gives 0xFFFFFF.
			get { return (((uint)this.EndTimeHour)<<16) | (((uint)this.EndTimeMinute)<<8) | this.EndTimeSecond; }
			set { this.EndTimeHour = (byte)((value>>16)&0xff); this.EndTimeMinute = (byte)((value>>8)&0xff); this.EndTimeSecond = (byte)(value&0xff); }
		}
		public byte EndTimeHour
		{
			get { return this.EndTimeHour_; }
			// Also raises EndTime; the minute and second setters do the same.
			set { if(value != this.EndTimeHour_) { this.EndTimeHour_ = value; OnPropertyChanged(nameof(this.EndTimeHour)); OnPropertyChanged(nameof(this.EndTime)); } }
		}
		public byte EndTimeMinute
		{
			get { return this.EndTimeMinute_; }
			set { if(value != this.EndTimeMinute_) { this.EndTimeMinute_ = value; OnPropertyChanged(nameof(this.EndTimeMinute)); OnPropertyChanged(nameof(this.EndTime)); } }
		}
		public byte EndTimeSecond
		{
			get { return this.EndTimeSecond_; }
			set { if(value != this.EndTimeSecond_) { this.EndTimeSecond_ = value; OnPropertyChanged(nameof(this.EndTimeSecond)); OnPropertyChanged(nameof(this.EndTime)); } }
		}
		public short COutPattern
		{
			get { return this.COutPattern_; }
			set { if(value != this.COutPattern_) { this.COutPattern_ = value; OnPropertyChanged(nameof(this.COutPattern)); } }
		}
		public short Data1
		{
			get { return this.Data1_; }
			set { if(value != this.Data1_) { this.Data1_ = value; OnPropertyChanged(nameof(this.Data1)); } }
		}
		public short Data2
		{
			get { return this.Data2_; }
			set { if(value != this.Data2_) { this.Data2_ = value; OnPropertyChanged(nameof(this.Data2)); } }
		}
		public short Data3
		{
			get { return this.Data3_; }
			set { if(value != this.Data3_) { this.Data3_ = value; OnPropertyChanged(nameof(this.Data3)); } }
		}
		public short Data4
		{
			get { return this.Data4_; }
			set { if(value != this.Data4_) { this.Data4_ = value; OnPropertyChanged(nameof(this.Data4)); } }
		}

		public static df0003_DayProgramContent Create(SettingsBase owner, Tag tag, AdditionalInfo p)
		{
			var dp = new df0003_DayProgramContent(owner);
			if(!dp.Deserialize(tag, p)) { return null; }
			return dp;
		}
		/// <summary>
		/// Day ID in the high 16 bits, content ID in the low 16: day 2, content 5 gives 0x00020005
		/// = 131077.
		/// </summary>
		public static uint GetKey(ushort dayId, ushort contentId) { return ((uint)dayId<<16) | contentId; }

		public override ushort FrameId { get { return (ushort)Tag; } }
		public override ushort PayloadSize { get { return 18; } }
		/// <summary>
		/// Valid means any function other than the enum's zero value.
		/// </summary>
		public override bool IsValid { get { return this.Function != default(EventFunc); } }
		public override uint Key { get { return GetKey(this.DayProgramID, this.ContentID); } }
		public override void Initialize()
		{
			base.Initialize();

			this.Function = DefFunction;
			this.StartTimeHour = DefStartTimeHour;
			this.StartTimeMinute = DefStartTimeMinute;
			this.StartTimeSecond = DefStartTimeSecond;
			this.EndTimeHour = DefEndTimeHour;
			this.EndTimeMinute = DefEndTimeMinute;
			this.EndTimeSecond = DefEndTimeSecond;
			// The output pattern and data words start as DataConst.NoItem.
			this.COutPattern = DataConst.NoItem;
			this.Data1 = DataConst.NoItem;
			this.Data2 = DataConst.NoItem;
			this.Data3 = DataConst.NoItem;
			this.Data4 = DataConst.NoItem;
		}
		public override string ToKeyString()
		{
			return $"Tag={this.Tag}, DayProgramID={this.DayProgramID}, ContentID={this.ContentID}";
		}
		public override string ToAttrString()
		{
			return $"Function={this.Function}, StartTime={$"{this.StartTimeHour:D2}:{this.StartTimeMinute:D2}:{this.StartTimeSecond:D2}"}, EndTime={$"{this.EndTimeHour:D2}:{this.EndTimeMinute:D2}:{this.EndTimeSecond:D2}"}, COutPattern={this.COutPattern}, Data1={this.Data1}, Data2={this.Data2}, Data3={this.Data3}, Data4={this.Data4}";
		}
		/// <summary>
		/// If base.Copy returns true, this returns true without copying the fields. A source of
		/// another type returns false. The IDs are not copied, and the values go through the
		/// setters, so notifications fire.
		/// </summary>
		public override bool Copy(DataFrame src, bool init)
		{
			if(base.Copy(src, init)) { return true; }

			var d = src as df0003_DayProgramContent;
			if(d == null) { return false; }

			this.Function = d.Function;
			this.StartTimeHour = d.StartTimeHour;
			this.StartTimeMinute = d.StartTimeMinute;
			this.StartTimeSecond = d.StartTimeSecond;
			this.EndTimeHour = d.EndTimeHour;
			this.EndTimeMinute = d.EndTimeMinute;
			this.EndTimeSecond = d.EndTimeSecond;
			this.COutPattern = d.COutPattern;
			this.Data1 = d.Data1;
			this.Data2 = d.Data2;
			this.Data3 = d.Data3;
			this.Data4 = d.Data4;

			return true;
		}
		public override byte[] Serialize(AdditionalInfo p)
		{
			// Both IDs go into the frame header, where Deserialize reads them back as Signature1
			// and Signature2.
			var f = DataFrame.MakeFrame(this.FrameId, this.PayloadSize, this.DayProgramID, this.ContentID);
			var l = 12;
			// The function is written as a byte value into a 2-byte field.
			l = DFHelper.SetValue(f, l, (byte)this.Function, 2);
			l = DFHelper.SetValue(f, l, this.StartTimeHour, 1);
			l = DFHelper.SetValue(f, l, this.StartTimeMinute, 1);
			l = DFHelper.SetValue(f, l, this.StartTimeSecond, 1);
			l = DFHelper.SetValue(f, l, this.EndTimeHour, 1);
			l = DFHelper.SetValue(f, l, this.EndTimeMinute, 1);
			l = DFHelper.SetValue(f, l, this.EndTimeSecond, 1);
			l = DFHelper.SetValue(f, l, this.COutPattern, 2);
			l = DFHelper.SetValue(f, l, this.Data1, 2);
			l = DFHelper.SetValue(f, l, this.Data2, 2);
			l = DFHelper.SetValue(f, l, this.Data3, 2);
			l = DFHelper.SetValue(f, l, this.Data4, 2);

			return f;
		}
		public override bool Deserialize(Tag tag, AdditionalInfo p)
		{
			if(tag.Payload.Length<this.MinPayloadSize) { throw new DataClassException(DMECode.PayloadLength); }

			// The IDs come from the tag signatures, not from the payload.
			this.DayProgramID = tag.Signature1;
			this.ContentID = tag.Signature2;

			var p_ = tag.Payload;
			var l = 0;
			// Reads the 2-byte field and keeps its low byte, matching what Serialize writes.
			// Undefined values are left for ValidateFixed.
			this.Function_ = (EventFunc)(byte)BitConverter.ToInt16(p_, l); l += 2;
			this.StartTimeHour_ = p_[l++];
			this.StartTimeMinute_ = p_[l++];
			this.StartTimeSecond_ = p_[l++];
			this.EndTimeHour_ = p_[l++];
			this.EndTimeMinute_ = p_[l++];
			this.EndTimeSecond_ = p_[l++];
			// The read order must match Serialize: 2 + 6 + 5×2 = 18 bytes, equal to PayloadSize.
			this.COutPattern_ = BitConverter.ToInt16(p_, l); l += 2;
			this.Data1_ = BitConverter.ToInt16(p_, l); l += 2;
			this.Data2_ = BitConverter.ToInt16(p_, l); l += 2;
			this.Data3_ = BitConverter.ToInt16(p_, l); l += 2;
			this.Data4_ = BitConverter.ToInt16(p_, l); l += 2;

			return true;
		}
		public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
		{
			if(!base.FrameCooperation(frames)) { return false; }

			// Looks up the parent in the tag-2 table. Storing by ContentID replaces any entry
			// already there, including one made by aDayProgramContent.
			var day = frames[2]?[df0002_DayProgramList.GetKey(this.DayProgramID)] as df0002_DayProgramList;
			if(day != null) {
				day.DayProgramContent[this.ContentID] = this;
			}
			return true;
		}

		public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
		{
			// An entry is reported when its day ID is out of range or when no day program list
			// with that ID exists.
			if(this.DayProgramID >= DataConst.MaxDayProgram || frames[2]?[df0002_DayProgramList.GetKey(this.DayProgramID)] == null) { yield return $"PatternID:[{this.DayProgramID}]"; }
			if(this.ContentID >= DataConst.MaxDayProgramContents) { yield return $"ContentID:[{this.ContentID}]"; }
		}
		public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
		{
			// The default is assigned inside the interpolation, so it takes effect when the
			// message is built during enumeration.
			if(!Enum.IsDefined(typeof(EventFunc), this.Function)) { yield return $"Function:[{this.Function}]->[{this.Function = DefFunction}]"; }
			// The start time must fall within 0-23 hours, 0-59 minutes and 0-59 seconds.
			if(this.StartTimeHour>23 || this.StartTimeMinute>59 || this.StartTimeSecond>59) {
				// The message is built before the reset so that it still shows the old values.
				var msg = $"StartTime:[{this.StartTimeHour:D2}:{this.StartTimeMinute:D2}:{this.StartTimeSecond:D2}]->[{DefStartTimeHour:D2}:{DefStartTimeMinute:D2}:{DefStartTimeSecond:D2}]";
				this.StartTimeHour = DefStartTimeHour; this.StartTimeMinute = DefStartTimeMinute; this.StartTimeSecond = DefStartTimeSecond;
				yield return msg;
			}
			// Rejects an end time of zero, and any out-of-range end time other than exactly
			// 24:00:00 or 255:255:255. For example, 24:00:01 is reset to 00:00:01, while 24:00:00
			// is kept.
			if(this.EndTime==0 || ((this.EndTimeHour>23 || this.EndTimeMinute>59 || this.EndTimeSecond>59) && !(this.EndTimeHour==24 && this.EndTimeMinute==0 && this.EndTimeSecond==0) && !(this.EndTimeHour==255 && this.EndTimeMinute==255 && this.EndTimeSecond==255))) {
				var msg = $"EndTime:[{this.EndTimeHour:D2}:{this.EndTimeMinute:D2}:{this.EndTimeSecond:D2}]->[{DefEndTimeHour:D2}:{DefEndTimeMinute:D2}:{DefEndTimeSecond:D2}]";
				// The resets run only when the caller enumerates this far; stopping the
				// enumeration early leaves later fields unchecked.
				this.EndTimeHour = DefEndTimeHour; this.EndTimeMinute = DefEndTimeMinute; this.EndTimeSecond = DefEndTimeSecond;
				yield return msg;
			}
		}
	}
}
