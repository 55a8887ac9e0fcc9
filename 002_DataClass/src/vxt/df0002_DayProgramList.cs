/*
 * A named day program, identified by DayProgramID, that owns its content entries in a map keyed by
 * content ID. Entries are added on demand by aDayProgramContent, or by each content frame's
 * FrameCooperation after loading. The list counts as valid when any entry is valid. It is saved if
 * valid, if renamed from its default, or if any entry needs saving. The name occupies a 128-byte
 * UTF-32 field, so it holds at most 32 characters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ResourceServiceLib;
using ResourceServiceLib.Properties;

namespace DataClass.vxt
{
	public class df0002_DayProgramList : DataFrame
	{
		protected string DayProgramName_;
		public Map<ushort, df0003_DayProgramContent> DayProgramContent { get; private set; } = new Map<ushort, df0003_DayProgramContent>();

		protected df0002_DayProgramList(SettingsBase owner) : base(owner) { }
		/// <summary>
		/// The ID is set before Initialize because Initialize builds the default name from it.
		/// </summary>
		public df0002_DayProgramList(SettingsBase owner, ushort id, bool init = false) : base(owner)
		{
			DayProgramID = id;
			if(init) {
				Initialize();
			}
		}

		public string DefName { get { return GetDefName(DayProgramID); } }

		public VxtTag Tag { get { return VxtTag.t0002_DayProgramList; } }
		public ushort DayProgramID { get; private set; }
		public string DayProgramName
		{
			get { return this.DayProgramName_; }
			set { if(value != this.DayProgramName_) { this.DayProgramName_ = value; OnPropertyChanged(nameof(this.DayProgramName)); } }
		}

		public df0003_DayProgramContent aDayProgramContent(ushort contentId)
		{
			// Returns null when DayProgramID exceeds MaxDayProgram or contentId exceeds
			// MaxDayProgramContents. Otherwise it returns the existing entry, or creates,
			// initializes and stores a new one.
			if(DayProgramID>DataConst.MaxDayProgram || contentId>DataConst.MaxDayProgramContents) { return null; }

			if(!this.DayProgramContent.TryGetValue(contentId, out var dp)) {
				this.DayProgramContent.Add(contentId, dp = new df0003_DayProgramContent(this.Owner_, this.DayProgramID, contentId, true));
			}
			return dp;
		}

		/// <summary>
		/// Shown one-based: ID 0 gives the resource text followed by " 1".
		/// </summary>
		public static string GetDefName(ushort Id) { return string.Format("{0} {1}", Resources.UiName_DayProgramList, Id+1); }
		public static df0002_DayProgramList Create(SettingsBase owner, Tag tag, AdditionalInfo p)
		{
			var dp = new df0002_DayProgramList(owner);
			if (!dp.Deserialize(tag, p)) { return null; }

			return dp;
		}
		public static uint GetKey(ushort id) { return id; }

		public override ushort FrameId { get { return (ushort)Tag; } }
		public override ushort PayloadSize { get { return 128; } }
		public override bool IsValid { get { return this.DayProgramContent.Any(x => x.Value.IsValid); } }
		/// <summary>
		/// An invalid list is still kept when its name differs from the default or any entry wants
		/// saving.
		/// </summary>
		public override bool IsSave { get { return this.IsValid ? true : (this.DayProgramName != this.DefName || this.DayProgramContent.Any(x => x.Value.IsSave)); } }
		public override uint Key { get { return GetKey(this.DayProgramID); } }
		/// <summary>
		/// Entries are yielded in Key order. Their keys share the day ID in the high bits, so the
		/// order is by content ID.
		/// </summary>
		public override IEnumerable<DataFrame> Frames { get { return base.Frames.Concat(this.DayProgramContent.Values.OrderBy(x => x.Key).SelectMany(x => x.Frames)); } }

		public override void Initialize()
		{
			base.Initialize();

			// Resets the name to its default and drops every content entry.
			this.DayProgramName = this.DefName;
			this.DayProgramContent.Clear();
		}
		public override string ToKeyString()
		{
			return $"Tag={this.Tag}, DayProgramID={this.DayProgramID}";
		}
		public override string ToAttrString()
		{
			return $"DayProgramName={this.DayProgramName}";
		}
		public override byte[] Serialize(AdditionalInfo p)
		{
			var f = DataFrame.MakeFrame(this.FrameId, this.PayloadSize, this.DayProgramID);
			var l = 12;
			l = DFHelper.CopyString(f, l, this.DayProgramName_, Encoding.UTF32, 128);
			return f;
		}
		public override bool Deserialize(Tag tag, AdditionalInfo p)
		{
			if(tag.Payload.Length<this.MinPayloadSize) { throw new DataClassException(DMECode.PayloadLength); }

			// The ID comes from the tag's first signature, matching the ID that Serialize passes
			// to MakeFrame.
			this.DayProgramID = tag.Signature1;

			var p_ = tag.Payload;
			var l = 0;
			this.DayProgramName_ = DFHelper.GetString(p_, ref l, 128, Encoding.UTF32);
			return true;
		}
		public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
		{
			// IDs at or above MaxDayProgram are reported as errors.
			if(this.DayProgramID >= DataConst.MaxDayProgram) { yield return $"DayProgramID:[{this.DayProgramID}]"; }
		}
	}
}
