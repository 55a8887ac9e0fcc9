/*
 * Holds one detection-enable setting, read from the first payload byte, and links itself into the
 * system preset after loading. FrameCooperation looks up the preset in the tag-4 table at key 0
 * and sets that preset's Failure, so the preset's Frames include this frame. ValidateFixed resets
 * an undefined enum value to the default and reports the change.
 */
using System;
using System.Collections.Generic;

namespace DataClass.vxd
{
	public class df0005_Failure : DataFrame
	{
		/// <summary>
		/// Has no initializer, so the default is default(Use).
		/// </summary>
		public static readonly Use DefDetectEnable;

		protected Use DetectEnable_;

		protected df0005_Failure(SettingsBase owner) : base(owner) { }
		public df0005_Failure(SettingsBase owner, bool init = false) : base(owner)
		{
			if(init) {
				Initialize();
			}
		}

		public VxdTag Tag { get { return VxdTag.t0005_Failure; } }
		public Use DetectEnable
		{
			get { return this.DetectEnable_; }
			set { if(value != this.DetectEnable_) { this.DetectEnable_ = value; OnPropertyChanged(nameof(this.DetectEnable)); } }
		}

		public static df0005_Failure Create(SettingsBase owner, Tag tag, AdditionalInfo p)
		{
			var dp = new df0005_Failure(owner);
			if (!dp.Deserialize(tag, p)) { return null; }

			return dp;
		}
		public static uint GetKey() { return 0; }

		public override ushort FrameId { get { return (ushort)Tag; } }
		public override uint Key { get { return GetKey(); } }
		public override void Initialize()
		{
			base.Initialize();
			this.DetectEnable = DefDetectEnable;
		}
		public override string ToKeyString()
		{
			return "Tag="+this.Tag;
		}
		public override string ToAttrString()
		{
			return "DetectEnable="+this.DetectEnable;
		}
		public override ushort PayloadSize { get { return 2; } }
		public override ushort MinPayloadSize { get { return 1; } }

		// Read only: loaded only through VXDsc, which never writes a file.
		public override byte[] Serialize(AdditionalInfo p) => throw new NotSupportedException();
		public override bool Deserialize(Tag tag, AdditionalInfo p)
		{
			if(tag.Payload.Length<this.MinPayloadSize) { throw new DataClassException(DMECode.PayloadLength); }

			var p_ = tag.Payload;
			var l = 0;
			// Only the first of the two payload bytes is read. Any byte is cast to Use, even one
			// with no defined member; ValidateFixed handles that later.
			this.DetectEnable_ = (Use)p_[l++];

			return true;
		}
		public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
		{
			if(!base.FrameCooperation(frames)) { return false; }

			// The `as` cast gives null for a frame of another type, and then nothing is linked;
			// the method still returns true.
			var sys = frames[4]?[df0004_SystemPreset.GetKey()] as df0004_SystemPreset;
			if(sys != null) {
				sys.Failure = this;
			}
			return true;
		}
		public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
		{
			// The default is assigned inside the interpolation, so the reset happens while the
			// message is built, and only when the caller enumerates this far. The message shows
			// the old value and then the new one.
			if(!Enum.IsDefined(typeof(Use), this.DetectEnable)) { yield return $"DetectEnable:[{this.DetectEnable}]->[{this.DetectEnable = DefDetectEnable}]"; }
		}
	}
}
